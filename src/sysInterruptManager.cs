/*
 * Runs named coroutine jobs on a persistent singleton and tracks each until its coroutine marks it
 * finished. AddJob lists a Job and starts the coroutine with it; Update drops ended jobs and
 * caches the remaining count, which GetJobCount and OnSceneChange read, so that count can lag by a
 * frame.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

[AddComponentMenu( "Scripts/System/File/sysInterruptManager" )]
public class sysInterruptManager : sysMonoSingleton<sysInterruptManager>
{
	public class Job
	{
		/// <summary>
		/// The job's coroutine sets this; Update removes the job on its next run.
		/// </summary>
		public bool isEnd;
		public string error = string.Empty;
		public object work;

		public string name = string.Empty;

		public Job( string _name, object _work )
		{
			name = _name;
			isEnd = false;
			work = _work;
		}
	}
	
	public delegate IEnumerator InterruptFunc( Job job );
	private int m_JobCount = 0;

	public static bool HasInstance()
	{
		return m_Instance != null;
	}
	
	void OnApplicationQuit()
	{
	}
	
	public bool OnSceneChange()
	{
		// Uses the cached count, so jobs added this frame are not yet counted.
		if( m_JobCount > 0 ) {
			CancelAll();
			return false;
		}
		return true;
	}
	
	public override void Initialize()
	{
		if( isInitialized ) {
			return;
		}
		base.Initialize();

		DontDestroyOnLoad( this );
	}
	
	protected override void Update()
	{
		if( m_JobList.Count > 0 ){
			m_JobList.RemoveAll( o => o.isEnd );
		}
		m_JobCount = m_JobList.Count;
	}
	
	public void CancelAll()
	{
	}

	public Job AddJob( string name, InterruptFunc coroutineFunc, object work )
	{
		// A null coroutineFunc lists nothing and returns null.
		if( coroutineFunc == null ) {
			return null;
		}

		Job job = new Job( name, work );
		m_JobList.Add( job );
		StartCoroutine( coroutineFunc( job ) );
		
		return job;
	}
	
	private List<Job> m_JobList = new List<Job>();
	public Job[] ToArray()
	{
		if( m_JobList.Count > 0 ){
			return m_JobList.ToArray();
		}
		// Callers get null, not an empty array, when no job is listed.
		return null;
	}

	public int GetJobCount() 
	{
		return m_JobCount;
	}
}
