/*
 * Item variant drawn on the UI panel from a prefab: two copies of the prefab's ItemIcon child act
 * as main and sub layers that swap roles on an effect change, so the outgoing icon plays ItemOut
 * while the new one shows. Effect names containing "flash" make the main sprite blink by cosine
 * alpha on each main-state step, and the delete state fades the main sprite over half a second
 * before setting the end flag the controller polls.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Item/appItemUi")]
public class appItemUi : appItem
{
	private UISprite m_MainSprite;
	private UISprite m_SubSprite;
	/// <summary>
	/// Phase advance in radians per main-state step; a full cosine cycle of 2π takes about 20
	/// steps.
	/// </summary>
	private float m_BlinkInterval = 0.31830987f;
	private bool m_BlinkOn;
	private float m_BlinkElapse;
	private UISprite m_TapSprite;
	private GameObject m_RootObj;
	protected override void Awake()
	{
		base.Awake();
	}
	/// <summary>
	/// Instantiates the prefab as "root" under this item, then clones root's ItemIcon child as
	/// "main" and reuses the original child as "sub", both parented to root. A null prefab logs a
	/// warning and leaves every reference null.
	/// </summary>
	public override void SetAttachObj(GameObject prefab)
	{
		if (prefab == null)
		{
			UnityEngine.Debug.LogWarning("Item ui Attach >> prefab がnullです");
			return;
		}
		this.m_RootObj = UnityEngine.Object.Instantiate(prefab);
		this.m_RootObj.name = "root";
		Vector3 position = this.m_RootObj.transform.position;
		this.m_RootObj.transform.parent = base.trans;
		// After parenting, the final localPosition equals the instantiated position, so the
		// prefab's offset is kept relative to the item.
		this.m_RootObj.transform.position = position;
		this.m_RootObj.transform.localPosition = position;
		// The parameter is reused to hold the found ItemIcon child.
		prefab = NGUIUtil.FindChildAll(this.m_RootObj, "ItemIcon");
		this.m_TapSprite = NGUIUtil.FindChildComponentAll<UISprite>(this.m_RootObj, "tapSprite");
		if (prefab != null)
		{
			this.m_MainObject = UnityEngine.Object.Instantiate(prefab);
			this.m_MainObject.name = "main";
			this.m_MainTrans = this.m_MainObject.transform;
			this.m_MainTrans.parent = this.m_RootObj.transform;
			this.m_MainAnim = new sysAnimation(this.m_MainObject.GetComponent<Animation>());
			this.m_MainSprite = this.m_MainObject.GetComponentInChildren<UISprite>();
			this.m_SubObject = prefab;
			this.m_SubObject.name = "sub";
			this.m_SubTrans = this.m_SubObject.transform;
			this.m_SubTrans.parent = this.m_RootObj.transform;
			this.m_SubAnim = new sysAnimation(this.m_SubObject.GetComponent<Animation>());
			this.m_SubSprite = this.m_SubObject.GetComponentInChildren<UISprite>();
		}
	}
	/// <summary>
	/// Left empty so the base setup doesn't run here; only the three-argument overload sets the
	/// item up.
	/// </summary>
	public override void Initialize()
	{
	}
	public override void Initialize(string itemType, Vector3 pos, Vector3 dstOffset)
	{
		base.Initialize(itemType, pos, dstOffset);
	}
	public override void Reset()
	{
		base.Reset();
		if (this.m_MainSprite != null)
		{
			this.m_MainSprite = null;
		}
		if (this.m_SubSprite != null)
		{
			this.m_SubSprite = null;
		}
	}
	/// <summary>
	/// References are dropped before base.Release; the GameObjects themselves are not destroyed
	/// here.
	/// </summary>
	public override void Release()
	{
		if (this.m_MainSprite != null)
		{
			this.m_MainSprite = null;
		}
		if (this.m_SubSprite != null)
		{
			this.m_SubSprite = null;
		}
		this.m_RootObj = null;
		this.m_MainObject = null;
		this.m_SubObject = null;
		base.Release();
	}
	/// <summary>
	/// A null effect or empty changeDst ends the item. When changeDst has effect data and a main
	/// sprite exists, the layers swap: the new main draws at depth 2, the old one at depth 1 with
	/// its sprite hidden while ItemOut plays. Both sprites then take the effect name, and
	/// m_ChangeTime takes the effect's changeTime. Unknown changeDst leaves the item unchanged.
	/// </summary>
	protected override void SetupItemType(appItemParam.QuestData.EffectInfo effectInfo)
	{
		if (effectInfo == null)
		{
			base.RequestEnd();
			return;
		}
		string changeDst = effectInfo.changeDst;
		if (string.IsNullOrEmpty(changeDst))
		{
			base.RequestEnd();
			return;
		}
		appItemParam.QuestEffectData questEffectData = appItemParam.GetQuestEffectData(changeDst);
		if (questEffectData != null)
		{
			this.m_IsEnableChange = true;
			if (this.m_MainSprite != null)
			{
				GameObject mainObject = this.m_MainObject;
				sysAnimation mainAnim = this.m_MainAnim;
				UISprite mainSprite = this.m_MainSprite;
				this.m_MainObject = this.m_SubObject;
				this.m_MainAnim = this.m_SubAnim;
				this.m_MainSprite = this.m_SubSprite;
				this.m_SubObject = mainObject;
				this.m_SubAnim = mainAnim;
				this.m_SubSprite = mainSprite;
				this.m_MainTrans = this.m_MainObject.transform;
				this.m_SubTrans = this.m_SubObject.transform;
				if (this.m_MainSprite != null)
				{
					this.m_MainSprite.depth = 2;
					this.m_MainSprite.enabled = true;
				}
				if (this.m_SubSprite != null)
				{
					this.m_SubSprite.depth = 1;
					this.m_SubSprite.enabled = false;
				}
				this.m_SubAnim.SetAnim("ItemOut");
				this.m_SubAnim.Play();
			}
			appItemParam.QuestEffectData questEffectData2 = appItemParam.GetQuestEffectData(changeDst);
			if (questEffectData2 != null)
			{
				this.m_HitOffset = questEffectData2.GetOffset();
				string text = questEffectData2.GetEffectName();
				this.m_BlinkOn = false;
				// "flash" anywhere starts blinking, but only "_flash" is stripped: "icon_flash"
				// blinks with sprite "icon".
				if (text.Contains("flash"))
				{
					this.m_BlinkOn = true;
					this.m_BlinkElapse = 0f;
				}
				text = text.Replace("_flash", string.Empty);
				if (this.m_MainSprite != null)
				{
					this.m_MainSprite.spriteName = text;
					this.m_MainSprite.MarkAsChanged();
				}
				if (this.m_SubSprite != null)
				{
					this.m_SubSprite.spriteName = text;
					this.m_SubSprite.MarkAsChanged();
				}
				if (this.m_BlinkOn)
				{
					if (this.m_MainAnim != null)
					{
						// While blinking, ItemIn is set reversed, evaluated once and stopped
						// rather than played.
						this.m_MainAnim.SetAnimReverse("ItemIn");
						this.m_MainAnim.Update();
						this.m_MainAnim.Stop();
					}
				}
				else if (this.m_MainAnim != null)
				{
					this.m_MainAnim.SetAnim("ItemIn");
					this.m_MainAnim.Play();
				}
				this.m_ChangeTime = effectInfo.changeTime;
			}
		}
	}
	protected override void SubDrawDisable()
	{
		if (this.m_SubSprite != null)
		{
			this.m_SubSprite.enabled = false;
		}
	}
	/// <summary>
	/// Alpha is cos(phase)·0.5+0.5, so it stays within 0 to 1; the phase grows per call, so blink
	/// speed follows how often this runs.
	/// </summary>
	protected override void StateMain_Main(sysStateMachine state)
	{
		base.StateMain_Main(state);
		if (this.m_BlinkOn)
		{
			this.m_BlinkElapse += this.m_BlinkInterval;
			if (this.m_MainSprite != null)
			{
				float alpha = Mathf.Cos(this.m_BlinkElapse) * 0.5f + 0.5f;
				this.m_MainSprite.alpha = alpha;
			}
		}
	}
	/// <summary>
	/// Stops blinking and hides the tap sprite without calling the base version.
	/// </summary>
	protected override void StateDelete_Begin(sysStateMachine state)
	{
		this.m_BlinkOn = false;
		if (this.m_TapSprite != null)
		{
			this.m_TapSprite.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Fades main alpha linearly over 0.5 s: state.time 0.25 gives alpha 0.5; at 0.5 or later the
	/// end flag is set and later calls return at once.
	/// </summary>
	protected override void StateDelete_Main(sysStateMachine state)
	{
		if (this.m_IsEnd)
		{
			return;
		}
		float num = 0.5f;
		float t = Mathf.Clamp01(state.time / num);
		if (this.m_MainSprite != null)
		{
			this.m_MainSprite.alpha = 1f - t;
		}
		if (state.time >= num)
		{
			this.m_IsEnd = true;
		}
	}
}
