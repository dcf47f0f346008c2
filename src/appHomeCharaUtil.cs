/*
 * Helpers that create, destroy, search and iterate home characters. Each Create method makes a new
 * GameObject, adds the character component, calls Initialize so that loading starts, and names the
 * object after the component's ToString. DestroyImmediate releases the character before destroying
 * its object, and Find and Call skip null entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
/// <summary>
/// ホームキャラクタクラスを便利に取り扱うためのライブラリ.
/// </summary>
public static class appHomeCharaUtil
{
	/// <summary>
	/// 作成(プレイヤー).
	/// </summary>
	public static appHomeChara Create(Transform parent, int lv, string id)
	{
		GameObject obj = new GameObject();
		if (obj == null)
		{
			return null;
		}
		if (parent != null)
		{
			// This overload parents before Initialize and zeroes the local position. The kobun
			// overload parents afterwards, when the parent setter keeps the world position
			// instead.
			obj.transform.parent = parent;
			obj.transform.localPosition = Vector3.zero;
		}
		appHomeChara com = obj.AddComponent<appHomeCharaPlayer>();
		if (com != null)
		{
			com.Initialize(lv, id);
		}
		obj.name = com.ToString();
		return com;
	}

	/// <summary>
	/// 作成(プレイヤー).
	/// </summary>
	public static appHomeChara Create(Transform parent, int lv, string id, int kobunNum)
	{
		GameObject obj = new GameObject();
		if (obj == null)
		{
			return null;
		}
		appHomeCharaPlayer com = obj.AddComponent<appHomeCharaPlayer>();
		if (com != null)
		{
			com.Initialize(lv, id, kobunNum);
		}
		if (parent != null)
		{
			obj.transform.parent = parent;
		}
		obj.name = com.ToString();
		return com;
	}

	/// <summary>
	/// 作成(汎用).
	/// </summary>
	public static T Create<T>(Transform parent, int lv, string id, Vector3 pos) where T : appHomeChara
	{
		GameObject obj = new GameObject();
		if (obj == null)
		{
			return null;
		}
		T com = obj.AddComponent<T>();
		if (com != null)
		{
			com.Initialize(lv, id);
			// The position is stored in m_Pos and is only written to the transform once the
			// character becomes valid.
			com.SetPos(pos);
		}
		// Parent is assigned even when null, which leaves the object at the scene root.
		obj.transform.parent = parent;
		obj.name = com.ToString();
		return com;
	}

	/// <summary>
	/// 即時破棄.
	/// </summary>
	public static void DestroyImmediate(appHomeChara obj)
	{
		if (obj != null)
		{
			// Release runs first so the character's asset request is unloaded before its
			// GameObject goes away.
			obj.Release();
			UnityEngine.Object.DestroyImmediate(obj.gameObject);
		}
	}
	/// <summary>
	/// 検索.
	/// </summary>
	public static appHomeChara Find(List<appHomeChara> list, Func<appHomeChara, bool> action)
	{
		for (int i = 0; i < list.Count; i++)
		{
			appHomeChara com = list[i];
			// Under Unity's equality, destroyed characters compare equal to null, so they are
			// skipped as well.
			if (com == null)
			{
				continue;
			}
			if (action(com) == true)
			{
				return com;
			}
		}
		return null;
	}
	/// <summary>
	/// コール.
	/// </summary>
	public static void Call(List<appHomeChara> list, Action<appHomeChara> action, Func<appHomeChara, bool> comparison)
	{
		for (int i = 0; i < list.Count; i++)
		{
			appHomeChara com = list[i];
			if (com == null)
			{
				continue;
			}
			// A null comparison applies the action to every non-null character.
			if (comparison == null || comparison(com) == true)
			{
				action(com);
			}
		}
	}
}
