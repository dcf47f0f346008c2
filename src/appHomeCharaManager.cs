/*
 * Keeps the home-screen characters and the rotating stand they are attached to. Awake publishes
 * the instance, and each character reads it in its own Awake. Initialize finds the "home_cha_roll"
 * object, wraps its Animation, and collects the four slot transforms F, R, B and L from the
 * current scene. The Create methods build player characters under the stand or a slot and track
 * them in m_Charas. Destroy hands a character to m_Removes so that it is destroyed on the next
 * Update. rotId follows the stand's position from 0 to 3 across the rotate calls.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// ホームキャラマネージャークラス.
/// </summary>
[AddComponentMenu("Scripts/Ui/Home/Chara/appHomeCharaManager")]
public class appHomeCharaManager : sysMonoBehaviour
{
	// カットイン種別.
	public static class CutInType { public const int MAX = 0; }

	/// <summary>
	/// Rotation speed. RotateLeft uses its negative to play clips backward.
	/// </summary>
	private const float ROTATE_ANM_SPEED = 1.5f;	// アニメ速度.


	private static appHomeCharaManager m_Instance = null;


	/// <summary>
	/// データ.
	/// </summary>
	[SerializeField] private sysValueList m_ValueList = new sysValueList();

	// ルート.
	private GameObject m_Root = null;
	private Transform m_AttachTrans = null;
	private Transform[] m_AttachTransLine = null;

	private sysAnimation m_Animation = null;


	private List<appHomeChara> m_Charas = new List<appHomeChara>();
	/// <summary>
	/// Characters handed to Destroy wait here until the next Update destroys them.
	/// </summary>
	private List<appHomeChara> m_Removes = new List<appHomeChara>();

	public static bool HasInstance
	{
		get { return m_Instance != null; }
	}

	/// <summary>
	/// データ.
	/// </summary>
	public sysValueList valueList
	{
		get { return m_ValueList; }
	}
	/// <summary>
	/// ルート.
	/// </summary>
	public GameObject root
	{
		get { return m_Root; }
	}
	/// <summary>
	/// アタッチ先.
	/// </summary>
	public Transform attachTrans
	{
		get { return m_AttachTrans; }
	}

	/// <summary>
	/// 有効評価.
	/// </summary>
	public bool isValid
	{
		get
		{
			// True only when every tracked character has finished loading. An empty list counts as
			// valid.
			for (int i = 0; i < m_Charas.Count; i++)
			{
				if (m_Charas[i].isValid == false)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// インスタンス取得.
	/// </summary>
	public static appHomeCharaManager instance
	{
		get
		{
			return m_Instance;
		}
	}

	private void Awake()
	{
		// The most recent Awake wins, so only one manager should exist at a time.
		m_Instance = this;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public bool Initialize()
	{
		base.Initialize();

		m_Root = gameObject;

		// "home_cha_roll" must exist in the scene, or this line throws.
		m_AttachTrans = GameObject.Find("home_cha_roll").transform;

		m_Animation = new sysAnimation();
		m_Animation.Initialize(m_AttachTrans.gameObject.GetComponent<Animation>());
		// Starts from home_cha_roll01 played backward at speed -1, the same pattern PositionReset
		// uses with a much larger speed.
		m_Animation.SetAnimReverse("home_cha_roll01");
		m_Animation.SetSpeed(-1.0f);
		m_Animation.Play();

		{
			int CHAR_MAX = 4;
			// Slot indices 0 to 3 map to the child names F, R, B and L. A name that is not found
			// leaves its slot null.
			string[] lineParam = { "F", "R", "B", "L" };
			m_AttachTransLine = new Transform[CHAR_MAX];
			GameObject charNode = sysSceneManager.instance.current.gameObject;
			if (charNode != null)
			{
				for (int i = 0; i < CHAR_MAX; i++)
				{
					GameObject rote = NGUIUtil.FindChildAll(charNode, lineParam[i]);
					if (rote != null)
					{
						m_AttachTransLine[i] = rote.transform;
					}
				}
			}

		}

		return true;
	}
	/// <summary>
	/// 解放.
	/// </summary>
	public override void Release()
	{
		for (int i = 0; i < m_Charas.Count; i++)
		{
			// Characters are released and destroyed, including those still waiting for deferred
			// removal.
			appHomeCharaUtil.DestroyImmediate(m_Charas[i]);
		}
		for (int i = 0; i < m_Removes.Count; i++)
		{
			appHomeCharaUtil.DestroyImmediate(m_Removes[i]);
		}
		m_Charas.Clear();
		m_Removes.Clear();
		m_AttachTransLine = null;
		base.Release();
	}

	/// <summary>
	/// Same teardown as Release, except that the slot transforms are kept and the base release is
	/// not called.
	/// </summary>
	public override void Reset()
	{
		for (int i = 0; i < m_Charas.Count; i++)
		{
			appHomeCharaUtil.DestroyImmediate(m_Charas[i]);
		}
		for (int i = 0; i < m_Removes.Count; i++)
		{
			appHomeCharaUtil.DestroyImmediate(m_Removes[i]);
		}
		m_Charas.Clear();
		m_Removes.Clear();
	}

	public void Update()
	{
		if (isInitialized == false)
		{
			return;
		}

		// 要求分削除.
		if (m_Removes.Count > 0)
		{
			// Deferred destruction runs before the stand animation updates.
			for (int i = 0; i < m_Removes.Count; i++)
			{
				appHomeCharaUtil.DestroyImmediate(m_Removes[i]);
			}
			m_Removes.Clear();
		}

		if (m_Animation != null)
		{
			m_Animation.Update();
		}
	}

	/// <summary>
	/// プレイヤーだけだよ☆.
	/// </summary>
	public appHomeChara CreateHomeTop(int idx, appPlayerPrefs.UserDeckParam.MemberParam param, sysViewBase view)
	{
		// Null is returned before Initialize, for an index outside 0 to 3, and when no saved
		// character data matches param.id.
		if (m_AttachTransLine == null)
		{
			return null;
		}
		if (0 <= idx && idx < m_AttachTransLine.Length)
		{
			Transform attach = m_AttachTransLine[idx];
			appNetworkElement.DataChara dataChara;
			if (appPlayerPrefs.TryGetCharaData(param.id, out dataChara) == true)
			{
				// The level and character id come from the saved data rather than from param. A
				// slot that was not found passes a null parent.
				appHomeChara chara = appHomeCharaUtil.Create(attach, (int)dataChara.level, dataChara.char_id.ToString());
				if (chara != null)
				{
					chara.SetCreatedView(view);
					m_Charas.Add(chara);
				}
				return chara;
			}
		}
		return null;
	}

	/// <summary>
	/// 作成.
	/// </summary>
	public appHomeChara Create(appTeamPlayer.Desc.Param descParam, sysViewBase view)
	{
		return Create(descParam.lv, descParam.id, view);
	}

	public appHomeChara Create(int lv, string id, sysViewBase view)
	{
		appHomeChara obj = appHomeCharaUtil.Create(attachTrans, lv, id);
		if (obj != null)
		{
			obj.SetCreatedView(view);
			m_Charas.Add(obj);
		}
		return obj;
	}

	/// <summary>
	/// 作成.
	/// </summary>
	public appHomeChara Create(appTeamPlayer.Desc.Param descParam, sysViewBase view, int kobunNum)
	{
		return Create(descParam.lv, descParam.id, view, kobunNum);
	}

	public appHomeChara Create(int lv, string id, sysViewBase view, int kobunNum)
	{
		appHomeChara obj = appHomeCharaUtil.Create(attachTrans, lv, id, kobunNum);
		if (obj != null)
		{
			obj.SetCreatedView(view);
			m_Charas.Add(obj);
		}
		return obj;
	}
	/// <summary>
	/// 破棄.
	/// </summary>
	public void Destroy(appHomeChara obj)
	{
		// The character leaves GetList at once, but its destruction waits for the next Update.
		m_Charas.Remove(obj);
		m_Removes.Add(obj);
	}
	/// <summary>
	/// 即時破棄.
	/// </summary>
	public void DestroyImmediate(appHomeChara obj)
	{
		m_Charas.Remove(obj);
		appHomeCharaUtil.DestroyImmediate(obj);
	}
	/// <summary>
	/// リスト取得.
	/// </summary>
	public List<appHomeChara> GetList()
	{
		// Returns the live list, so callers see later additions and removals.
		return m_Charas;
	}

	private int rotId = 0;
	public int rotateId { get { return rotId; } }

	/// <summary>
	/// 右回転.(仮)
	/// </summary>
	public void RotateRight()
	{
		if(m_Animation != null)
		{
			// A rotation request is ignored while the stand is still animating.
			if(m_Animation.IsPlay())
			{
				return;
			}

			appSoundManager.instance.PlaySE( "screenFlick" );

			// Pre-increments rotId before building the clip name. For example, rotId 0 plays
			// home_cha_roll01 and becomes 1, and rotId 3 plays home_cha_roll04, becomes 4, and
			// wraps to 0 below.
			m_Animation.SetAnim( "home_cha_roll" + (++rotId).ToString("00") );
			m_Animation.SetSpeed( ROTATE_ANM_SPEED );
			m_Animation.Play();

			rotId %= 4;
		}
	}

	/// <summary>
	/// 左回転.(仮)
	/// </summary>
	public void RotateLeft()
	{
		if(m_Animation != null)
		{
			if(m_Animation.IsPlay())
			{
				return;
			}

			appSoundManager.instance.PlaySE( "screenFlick" );

			// Steps back first and then plays the clip of the step being undone in reverse. For
			// example, rotId 0 becomes 3 and plays home_cha_roll04 backward.
			rotId = rotId == 0 ? 3 : rotId - 1;
			m_Animation.SetAnimReverse( "home_cha_roll" + (rotId+1).ToString("00") );
			m_Animation.SetSpeed(-ROTATE_ANM_SPEED);
			m_Animation.Play();
		}
	}

	public void PositionReset()
	{
		if(m_Animation != null)
		{
			m_Animation.SetAnimReverse( "home_cha_roll01" );
			// The very high reverse speed snaps the stand back almost at once. Unlike the rotate
			// methods, this runs even while a clip is playing.
			m_Animation.SetSpeed( -100.0f );
			m_Animation.Play();

			rotId = 0;
		}

		return;
	}
}
