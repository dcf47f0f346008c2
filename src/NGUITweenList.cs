using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// GameObject以下のTweenを tweenGroup 毎にまとめて扱います.
/// </summary>
public class NGUITweenList
{
	/// <summary>
	/// 同じ tweenGroup のTween.
	/// </summary>
	public class Group
	{
		/// <summary>
		/// Starts empty so loops never meet a null array, and AddTweener can grow it one slot at a
		/// time.
		/// </summary>
		public UITweener[] tweens = new UITweener[0];

		/// <summary>
		/// 全てのTweenを最初から再生します.
		/// </summary>
		public void Play( bool forward )
		{
			for( int i = 0; i < tweens.Length; i++ )
			{
				if( tweens[i] != null )
				{
					// Resetting first makes every Play start from the beginning rather than from
					// where the tween stopped.
					tweens[i].ResetToBeginning();
					tweens[i].Play( forward );
				}
			}
		}

		/// <summary>
		/// 再生中のTweenがあるか.
		/// </summary>
		public bool IsEnable()
		{
			for( int i = 0; i < tweens.Length; i++ )
			{
				// Enabled is taken to mean still running. Null entries are skipped.
				if( tweens[i] != null && tweens[i].enabled ) return true;
			}
			return false;
		}

		/// <summary>
		/// 全てのTweenが止まっているか.
		/// </summary>
		public bool IsDisable()
		{
			return !IsEnable();
		}
	}

	private Dictionary<int, Group> m_Groups = new Dictionary<int, Group>();
	/// <summary>
	/// Tweens that TweenPause switched off. It is null while not paused, so a second pause call
	/// cannot replace the list.
	/// </summary>
	private List<UITweener> m_Paused = null;

	/// <summary>
	/// グループがあるか.
	/// </summary>
	public bool HasGroup { get { return m_Groups.Count > 0; } }

	public void Initialize( GameObject root )
	{
		Initialize( root, false );
	}

	/// <summary>
	/// root以下のTweenを集めます.
	/// </summary>
	public void Initialize( GameObject root, bool includeInactive )
	{
		// Clears first, so calling Initialize again does not add the same tweens twice.
		Release();
		if( root == null ) return;

		UITweener[] tweens = root.GetComponentsInChildren<UITweener>( includeInactive );
		for( int i = 0; i < tweens.Length; i++ )
		{
			AddTweener( tweens[i] );
		}
	}

	public void Release()
	{
		m_Groups.Clear();
		m_Paused = null;
	}

	/// <summary>
	/// Tweenを tweenGroup のグループへ追加します.
	/// </summary>
	public void AddTweener( UITweener tween )
	{
		if( tween == null ) return;

		Group group = null;
		if( !m_Groups.TryGetValue( tween.tweenGroup, out group ) )
		{
			group = new Group();
			m_Groups.Add( tween.tweenGroup, group );
		}
		// The array grows by one slot per call, so tweens keep the order they were added in.
		System.Array.Resize( ref group.tweens, group.tweens.Length + 1 );
		group.tweens[group.tweens.Length - 1] = tween;
	}

	/// <summary>
	/// グループを取得します. 無ければnull.
	/// </summary>
	public Group GetGroup( int groupId )
	{
		Group group = null;
		m_Groups.TryGetValue( groupId, out group );
		return group;
	}

	/// <summary>
	/// 全てのTweenを取得します.
	/// </summary>
	public UITweener[] GetTweens()
	{
		List<UITweener> list = new List<UITweener>();
		foreach( Group group in m_Groups.Values )
		{
			list.AddRange( group.tweens );
		}
		return list.ToArray();
	}

	/// <summary>
	/// 再生中のTweenを止めたり再開したりします. ポーズ中ならtrueを返します.
	/// </summary>
	public bool TweenPause( bool isPaused )
	{
		// Only tweens running at pause time are recorded, so resuming does not restart ones that
		// had finished. Repeated pause calls are ignored while a list is held.
		if( isPaused && m_Paused == null )
		{
			m_Paused = new List<UITweener>();
			foreach( UITweener tween in GetTweens() )
			{
				if( tween != null && tween.enabled )
				{
					tween.enabled = false;
					m_Paused.Add( tween );
				}
			}
		}
		else if( !isPaused && m_Paused != null )
		{
			foreach( UITweener tween in m_Paused )
			{
				if( tween != null ) tween.enabled = true;
			}
			m_Paused = null;
		}
		return isPaused;
	}
}
