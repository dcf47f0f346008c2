/*
 * Runs named jobs on up to three worker threads, or on the main thread when no thread array
 * exists. AddJob queues a job, and each Update starts at most one waiting job in a free thread
 * slot, moving it to the active list. The worker removes the job from that list under m_SyncObj
 * after its callback returns. If starting a thread throws, m_Threads becomes null and later jobs
 * run synchronously inside Update. CancelAll drops waiting jobs and flags active ones;
 * OnApplicationQuit aborts live threads.
 */
using UnityEngine;
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;


/// <summary>
/// 汎用スレッドマネージャクラス
/// </summary>
[AddComponentMenu("Scripts/System/File/sysThreadManager")]
public class sysThreadManager : sysMonoSingleton<sysThreadManager>
{
	public class Job
	{
		/// <summary>
		/// Checked only before the callback starts; a callback already running sees it only if it
		/// reads the flag itself.
		/// </summary>
		public bool isCancel;
		public bool isEnd;
		/// <summary>
		/// In threaded mode this runs on a worker thread, not Unity's main thread.
		/// </summary>
		public Action<Job> callback;
		public object work;
		public string error = string.Empty;
		public string name = string.Empty;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="_name">ジョブ名</param>
		/// <param name="_callback">ジョブの処理</param>
		/// <param name="_work">コールバックへのユーザーデータ</param>
		public Job(
			string _name,
			Action<Job> _callback,
			object _work
		)
		{
			name = _name;
			isCancel = false;
			isEnd = false;
			callback = _callback;
			work = _work;
		}
	}

	const int THREAD_MAX = 3;
	/// <summary>
	/// Null means synchronous mode; a non-null slot may hold a thread that has already finished.
	/// </summary>
	Thread[] m_Threads = null;
	/// <summary>
	/// Refreshed only at the end of Update, so it lags jobs added or finished since then.
	/// </summary>
	int m_JobCount = 0;

	List<Job> m_JobList = new List<Job>();
	List<Job> m_ActiveJobList = new List<Job>();
	System.Object m_SyncObj = new System.Object();

	public static bool HasInstance()
	{
		return m_Instance != null;
	}

	// 終了時にスレッドを中断
	void OnApplicationQuit()
	{
		if( m_Threads == null )
		{
			return;
		}
		for( int i = 0; i < THREAD_MAX; i++ )
		{
			if( m_Threads[ i ] != null && m_Threads[ i ].IsAlive )
			{
				m_Threads[ i ].Abort();
				m_Threads[ i ] = null;
			}
		}
	}

	/// <summary>
	/// Returns false and cancels while jobs are counted as pending, so a caller can retry on later
	/// frames until it returns true.
	/// </summary>
	public bool OnSceneChange()
	{
		if( m_JobCount > 0 )
		{
			CancelAll();
			return false;
		}
		return true;
	}


	public override void Initialize()
	{
		if( isInitialized )
		{
			return;
		}
		base.Initialize();

		bool threading = true;

		DontDestroyOnLoad( this );
		if( threading )
		{
			m_Threads = new Thread[ THREAD_MAX ];
		}
		else
		{
			m_Threads = null;
		}
	}


	protected override void Update()
	{
		// ジョブ追加
		if( m_JobList.Count > 0 )
		{
			// Synchronous mode: the head job runs in this frame unless already ended, then is
			// removed.
			if( m_Threads == null )
			{
				Job job = m_JobList[ 0 ];
				if( !job.isEnd )
				{
					if( job.callback != null )
					{
						job.callback( job );
					}
					job.isEnd = true;
				}
				m_JobList.Remove( job );
			}
			else
			{
				Job job = m_JobList[ 0 ];
				int index = -1;
				for( int i = 0; i < THREAD_MAX; i++ )
				{
					// A slot is free when empty or when its thread has finished; if none is free
					// the job waits in m_JobList for a later frame.
					if( m_Threads[ i ] == null || m_Threads[ i ] != null && !m_Threads[ i ].IsAlive )
					{
						index = i;
						break;
					}
				}

				// スレッド開始
				if( index != -1 )
				{
					m_Threads[ index ] = null;
					try
					{
						m_Threads[ index ] = new Thread( new ParameterizedThreadStart( _ThreadWork ) );
						// Added to the active list before Start so the worker's Remove after
						// completion finds it.
						lock( m_SyncObj )
						{
							m_ActiveJobList.Add( job );
						}
						m_Threads[ index ].Start( job );
					}
					catch( Exception e )
					{
						appDebugMenu.LogError( e.ToString() + ", count > " + index  );
						lock( m_SyncObj )
						{
							m_ActiveJobList.Remove( job );
						}
						// Threading is switched off from here on; threads already started keep
						// running, and the job stays at the head of m_JobList to run synchronously
						// on the next frame.
						m_Threads = null;
						return;
					}
					m_JobList.RemoveAt( 0 );
				}
			}
		}
		m_JobCount = m_JobList.Count + m_ActiveJobList.Count;
	}



	void _ThreadWork( System.Object obj )
	{
		if( obj != null )
		{
			Job job = (Job)obj;

			if( !job.isCancel )
			{
				if( job.callback != null )
				{
					job.callback( job );
				}
			}
			// Set even for a cancelled job, so anything polling isEnd sees it as done.
			job.isEnd = true;

			lock( m_SyncObj )
			{
				m_ActiveJobList.Remove( job );
				job = null;
			}
		}
	}


	//-----------------------------------------------------------------------------------------
	// ジョブを全てキャンセルする
	//-----------------------------------------------------------------------------------------
	public void CancelAll()
	{
		if( m_Threads != null )
		{
			lock( m_SyncObj )
			{
				for( int i = 0; i < m_ActiveJobList.Count; i++ )
				{
					if( m_ActiveJobList[ i ] != null )
					{
						m_ActiveJobList[ i ].isCancel = true;
					}
				}
			}
		}
		// Waiting jobs are discarded without their callbacks running, and their isEnd stays false.
		m_JobList.Clear();
	}


	//-----------------------------------------------------------------------------------------
	// ジョブを追加する
	//-----------------------------------------------------------------------------------------
	public Job AddJob(
		string name,
		Action<Job> callback,
		object work
	)
	{
		Job job = null;
		if( m_Threads != null )
		{
			lock( m_SyncObj )
			{
				job = new Job( name, callback, work );
				m_JobList.Add( job );
			}
		}
		else
		{
			job = new Job( name, callback, work );
			m_JobList.Add( job );
		}
		return job;
	}


	//-----------------------------------------------------------------------------------------
	// 登録されているジョブリストを配列化して返す
	//-----------------------------------------------------------------------------------------
	public Job[] ToArray()
	{
		// Waiting jobs come first, followed by active ones copied under the lock.
		List<Job> list = new List<Job>( m_JobList );
		if( m_Threads != null )
		{
			lock( m_SyncObj )
			{
				list.AddRange( m_ActiveJobList );
			}
		}
		return list.ToArray();
	}


	//-----------------------------------------------------------------------------------------
	// 登録されているジョブリストを配列化して返す
	//-----------------------------------------------------------------------------------------
	public Job[] ToJobArray()
	{
		// Waiting jobs only; jobs already handed to a thread are excluded.
		return m_JobList.ToArray();
	}


	public Job[] ToActiveJobArray()
	{
		List<Job> list = new List<Job>();
		if( m_Threads != null )
		{
			lock( m_SyncObj )
			{
				list.AddRange( m_ActiveJobList );
			}
		}
		return list.ToArray();
	}


	public int GetJobCount()
	{
		return m_JobCount;
	}
}
