/*
 * Runs a queue of routines one at a time. Each Update call advances the routine at the head and
 * moves on to the next one when it finishes. A named object store sits alongside, so routines can
 * share values. A routine is either a plain IEnumerator or a Routine<T> whose Process delegate is
 * called on each step with an owner object. The Add overloads append and return the task so calls
 * can be chained, while BeforeAdd puts a routine at the head. When a routine ends its callback
 * runs, and when the queue empties the completion callback runs and both lists are cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 汎用処理
/// </summary>
public class sysTask
{
	public delegate void Callback( sysTask t );
	public delegate void RoutineCallback( Routine routine );

	public class Routine
	{
		public sysTask task = null;
		public string name = null;
		public IEnumerator enumrator = null;
		public RoutineCallback callback = null;

		public Routine() {}
		public Routine(
			sysTask _task,
			string _name,
			IEnumerator _enumrator,
			RoutineCallback _callback
		)
		{
			task = _task;
			name = _name;
			enumrator = _enumrator;
			callback = _callback;
		}


		/// <summary>
		/// Returns false when no enumerator is set, so such a routine counts as finished on its
		/// first step.
		/// </summary>
		public virtual bool MoveNext()
		{
			if( enumrator != null )
			{
				return enumrator.MoveNext();
			}
			return false;
		}
	}

	public class Routine<T> : Routine
	{
		public delegate bool Process( Routine<T> routine );
		public T obj = default(T);
		public Routine<T>.Process process = null;

		public Routine(
			sysTask _task,
			T _obj,
			string _name,
			Routine<T>.Process _process,
			RoutineCallback _callback
		) : base( _task, _name, null, _callback )
		{
			obj = _obj;
			process = _process;
		}

		/// <summary>
		/// A Process delegate takes precedence; the base enumerator is always null for this type,
		/// so without a process the routine ends on its first step.
		/// </summary>
		public override bool MoveNext()
		{
			if( process != null )
			{
				return process( this );
			}
			return base.MoveNext();
		}
	}

	public class ObjectParam
	{
		public string name = null;
		public int hashCode = 0;
		public object obj = null;
		public ObjectParam(
			string _name,
			object _obj
		)
		{
			name = _name;
			// The hash is cached so lookups can compare integers before strings; a null name
			// throws here.
			hashCode = _name.GetHashCode();
			obj = _obj;
		}
	}


	/// <summary>
	/// コンストラクタ
	/// </summary>
	public sysTask()
	{
		m_Routines = new List<Routine>();
		m_Objects = new List<ObjectParam>();
	}


	bool m_Break = false;
	List<Routine> m_Routines = null;
	List<ObjectParam> m_Objects = null;

	/// <summary>
	/// Neither Reset nor Initialize clears this, so the completion callback stays until
	/// CompleteCallback replaces it.
	/// </summary>
	Callback m_OnComplete = null;


	public bool isBusy
	{
		get { return m_Routines.Count > 0; }
	}


	/// <summary>
	/// 初期化
	/// </summary>
	/// <returns>The initialize.</returns>
	public void Initialize()
	{
		m_Routines.Clear();
		m_Objects.Clear();
		m_Break = false;
	}


	/// <summary>
	/// リセット
	/// </summary>
	/// <returns>The reset.</returns>
	public void Reset()
	{
		m_Routines.Clear();
		m_Objects.Clear();
		m_Break = false;
	}


	/// <summary>
	/// Release this instance.
	/// </summary>
	public virtual void Release()
	{
	}


	/// <summary>
	/// 更新
	/// 先頭のルーチンを進め、終了したルーチンは取り除いて次のルーチンへ進みます
	/// </summary>
	/// <returns>処理するルーチンが無い場合、または中断された場合は<c>false</c></returns>
	public bool Update()
	{
		if( m_Routines.Count == 0 )
		{
			return false;
		}
		// Break is acted on only while routines remain; with an empty queue the flag stays set, so
		// routines added later are discarded on their next Update.
		if( m_Break )
		{
			Reset();
			return false;
		}

		bool loop = true;
		// Finished routines are dropped and the next one is stepped in the same call, so a run of
		// routines that end immediately all complete in one Update. Example: with queue [A
		// finished, B running], A is removed, B is stepped once and the loop stops because B
		// returned true.
		while( loop )
		{
			loop = false;
			Routine routine = m_Routines[ 0 ];
			if( !routine.MoveNext() )
			{
				if( routine.callback != null )
				{
					// The callback runs before removal, so IsRoutine still sees this routine's
					// name inside it.
					routine.callback( routine );
				}
				m_Routines.RemoveAt( 0 );
				if( m_Routines.Count == 0 )
				{
					if( m_OnComplete != null )
					{
						// Runs before Reset, so objects pushed by routines can still be read here;
						// routines or objects added from this callback are then cleared.
						m_OnComplete( this );
					}
					Reset();
				}
				else
				{
					loop = true;
				}
			}
		}
		// Returns true even when this call emptied the queue; isBusy then reports false.
		return true;
	}


	/// <summary>
	/// 処理を中断します。
	/// 次の Update() で登録されているルーチンとオブジェクトを全て破棄します。
	/// </summary>
	/// <returns>The break.</returns>
	public void Break()
	{
		m_Break = true;
	}

	public sysTask CompleteCallback( Callback callback )
	{
		m_OnComplete = callback;
		return this;
	}

	/// <summary>
	/// 先頭に追加
	/// </summary>
	/// <returns>The add.</returns>
	/// <param name="t">T.</param>
	public sysTask BeforeAdd( IEnumerator t )
	{
		// Grows the list by one and shifts every entry up a slot before writing index 0, so the
		// new routine is stepped before the previous head, which resumes where it stopped once the
		// new one finishes.
		m_Routines.Add( null );
		for( int i = m_Routines.Count - 1; i > 0; i-- )
		{
			m_Routines[ i ] = m_Routines[ i - 1 ];
		}
		m_Routines[ 0 ] = new Routine( this, string.Empty, t, null );
		return this;
	}

	public sysTask Add( IEnumerator t )
	{
		m_Routines.Add( new Routine( this, string.Empty, t, null ) );
		return this;
	}

	public sysTask Add( IEnumerator t, RoutineCallback callback )
	{
		m_Routines.Add( new Routine( this, string.Empty, t, callback ) );
		return this;
	}

	public sysTask Add( string name, IEnumerator t )
	{
		m_Routines.Add( new Routine( this, name, t, null ) );
		return this;
	}

	public sysTask Add( string name, IEnumerator t, RoutineCallback callback )
	{
		m_Routines.Add( new Routine( this, name, t, callback ) );
		return this;
	}

	/// <summary>
	/// Routine<T>.Process を処理として追加します。
	/// Process が false を返すまで毎回の Update() で呼び出されます。
	/// </summary>
	/// <returns>The task.</returns>
	public sysTask Add<T>( Routine<T>.Process process )
	{
		m_Routines.Add( new Routine<T>( this, default(T), string.Empty, process, null ) );
		return this;
	}

	public sysTask Add<T>( Routine<T>.Process process, RoutineCallback callback )
	{
		m_Routines.Add( new Routine<T>( this, default(T), string.Empty, process, callback ) );
		return this;
	}

	public sysTask Add<T>( T owner, Routine<T>.Process process )
	{
		m_Routines.Add( new Routine<T>( this, owner, string.Empty, process, null ) );
		return this;
	}

	public sysTask Add<T>( T owner, Routine<T>.Process process, RoutineCallback callback )
	{
		m_Routines.Add( new Routine<T>( this, owner, string.Empty, process, callback ) );
		return this;
	}

	public sysTask Add<T>( string name, Routine<T>.Process process )
	{
		m_Routines.Add( new Routine<T>( this, default(T), name, process, null ) );
		return this;
	}

	public sysTask Add<T>( string name, Routine<T>.Process process, RoutineCallback callback )
	{
		m_Routines.Add( new Routine<T>( this, default(T), name, process, callback ) );
		return this;
	}

	public sysTask Add<T>( string name, T owner, Routine<T>.Process process )
	{
		m_Routines.Add( new Routine<T>( this, owner, name, process, null ) );
		return this;
	}

	public sysTask Add<T>( string name, T owner, Routine<T>.Process process, RoutineCallback callback )
	{
		m_Routines.Add( new Routine<T>( this, owner, name, process, callback ) );
		return this;
	}

	/// <summary>
	/// Compares names with ==, so routines added without a name match string.Empty.
	/// </summary>
	public bool IsRoutine( string name )
	{
		foreach( Routine routine in m_Routines )
		{
			if( routine.name == name )
			{
				return true;
			}
		}
		return false;
	}

	public void PushObject( string name, object obj )
	{
		m_Objects.Add( new ObjectParam( name, obj ) );
	}

	/// <summary>
	/// Removes and returns the first entry with this name; with duplicates, later ones remain. A
	/// missing name returns null, the same as a stored null. The Remove inside the foreach is
	/// followed at once by a return, so enumeration does not continue.
	/// </summary>
	public object PopObject( string name )
	{
		int hashCode = name.GetHashCode();
		foreach( ObjectParam param in m_Objects )
		{
			if( param.hashCode == hashCode
				&& param.name == name
			)
			{
				m_Objects.Remove( param );
				return param.obj;
			}
		}
		return null;
	}

	/// <summary>
	/// Changes only the first matching entry and adds nothing when the name is absent.
	/// </summary>
	public void UpdateObject( string name, object obj )
	{
		int hashCode = name.GetHashCode();
		foreach( ObjectParam param in m_Objects )
		{
			if( param.hashCode == hashCode
				&& param.name == name
			)
			{
				param.obj = obj;
				return;
			}
		}
	}

	/// <summary>
	/// Same search as PopObject but leaves the entry in place.
	/// </summary>
	public object FindObject( string name )
	{
		int hashCode = name.GetHashCode();
		foreach( ObjectParam param in m_Objects )
		{
			if( param.hashCode == hashCode
				&& param.name == name
			)
			{
				return param.obj;
			}
		}
		return null;
	}
}
