/*
 * Spawns and tracks collectible items, maps configured screen-space move and create ranges to
 * world rectangles that follow the camera, and turns touches into short-lived hit spheres.
 * Initialize reads game parameters, scales the screen ranges to the current resolution, builds the
 * world rects, registers a hit controller and creates two touch slots, so it must run before
 * Update does any work. Each frame Update destroys items that report isEnd and binds current
 * touches to the slots, whose spheres stay on for two seconds after the last refresh. Release
 * tears down the slots, the hit controller and the items, then clears the static instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Item/appItemController")]
public class appItemController : sysMonoBehaviour
{
	private Transform m_CacheTrans;
	[SerializeField]
	private GameObject m_Prefab;
	private const float TOUCH_ELAPSE = 2f;
	private sysHitController m_HitController;
	/// <summary>
	/// Two fixed slots from CreateHitTouch, so at most two touches have live hit spheres at once.
	/// </summary>
	private appItemController.TouchData[] m_TouchDatas;
	private List<appItem> m_ItemList = new List<appItem>();
	/// <summary>
	/// CheckTouch stops asking items once this many have reported a hit.
	/// </summary>
	public int m_CheckCountMax = 2;
	/// <summary>
	/// Overwritten from the itm_hit_num parameter in Initialize and exposed as hitCheckNumMax.
	/// </summary>
	public int m_CheckItemHitMax = 3;
	private float m_ItemHitRadius = 1f;
	private float m_TouchRadius = 1f;
	[SerializeField]
	private GameObject m_UiPrefab;
	private UIPanel m_UiPanel;
	private Transform m_CacheUiTrans;
	/// <summary>
	/// Screen-pixel corners, scaled in Initialize from the base design resolution to the current
	/// screen.
	/// </summary>
	private Vector2 m_MoveRange2DTL = Vector2.zero;
	private Vector2 m_MoveRange2DRB = Vector2.zero;
	private Vector2 m_CreateRange2DTL = Vector2.zero;
	private Vector2 m_CreateRange2DRB = Vector2.zero;
	/// <summary>
	/// World-space rects built from the screen corners while the camera sat at m_BaseCamPos.
	/// </summary>
	private Rect m_MoveRange3DRect;
	private Rect m_CreateRange3DRect;
	/// <summary>
	/// Camera Z at the last rebuild; the start value makes the first query rebuild unless the
	/// camera is exactly at that Z.
	/// </summary>
	private float m_RegCamPosZ = -10000f;
	/// <summary>
	/// Area index recorded at the last rebuild; a different current area forces a rebuild.
	/// </summary>
	private int m_RegAreaIndex = -1;
	private Vector3 m_BaseCamPos = Vector3.zero;
	protected static appItemController m_Instance;
	/// <summary>
	/// Item ids that CreateItem replaces through ConvWeaponItem before spawning.
	/// </summary>
	private static int AUTO_WEAPON_LV1 = 43119901;
	private static int AUTO_WEAPON_LV2 = 43119902;
	private static int AUTO_WEAPON_LV3 = 43119903;
	/// <summary>
	/// Fetched lazily in UpdateTouchHit and kept once found.
	/// </summary>
	private sysCameraBase cacheCam;
	public int count
	{
		get
		{
			return this.m_ItemList.Count;
		}
	}
	public sysHitController hitController
	{
		get
		{
			return this.m_HitController;
		}
	}
	public int hitCheckNumMax
	{
		get
		{
			return this.m_CheckItemHitMax;
		}
	}
	public float itemHitRadius
	{
		get
		{
			return this.m_ItemHitRadius;
		}
	}
	protected Transform cacheTrans
	{
		get
		{
			return this.m_CacheTrans;
		}
	}
	protected Transform cacheUiTrans
	{
		get
		{
			return this.m_CacheUiTrans;
		}
	}
	public static bool HasInstance()
	{
		return appItemController.m_Instance != null;
	}
	public static appItemController instance
	{
		get
		{
			return appItemController.m_Instance;
		}
	}
	/// <summary>
	/// Draws the move range (dark) and create range (cyan) shifted by the camera's drift since the
	/// last rebuild, the same offset the getters apply, but without rebuilding the rects.
	/// </summary>
	protected virtual void OnDrawGizmos()
	{
		Vector3 position = Camera.main.transform.position;
		Rect moveRange3DRect = default(Rect);
		moveRange3DRect.Set(this.m_MoveRange3DRect.xMin + position.x - this.m_BaseCamPos.x, this.m_MoveRange3DRect.yMin + position.y - this.m_BaseCamPos.y, this.m_MoveRange3DRect.width, this.m_MoveRange3DRect.height);
		Gizmos.color = Color.black * 0.5f;
		Gizmos.DrawCube(moveRange3DRect.center, moveRange3DRect.size);
		moveRange3DRect.Set(this.m_CreateRange3DRect.xMin + position.x - this.m_BaseCamPos.x, this.m_CreateRange3DRect.yMin + position.y - this.m_BaseCamPos.y, this.m_CreateRange3DRect.width, this.m_CreateRange3DRect.height);
		Gizmos.color = Color.cyan * 0.5f;
		Gizmos.DrawCube(moveRange3DRect.center, moveRange3DRect.size);
	}
	private void Awake()
	{
		// Set in Awake, before Initialize, so other components can reach the controller early.
		appItemController.m_Instance = this;
		this.m_CacheTrans = base.transform;
		this.m_UiPanel = base.GetComponentInChildren<UIPanel>();
		if (this.m_UiPanel != null)
		{
			// The panel is switched on and then off again only when no UI prefab is assigned.
			this.m_UiPanel.enabled = true;
			if (this.m_UiPrefab == null)
			{
				this.m_UiPanel.enabled = false;
			}
			// Without a UIPanel child this stays null, and powerup items created later get no
			// parent.
			this.m_CacheUiTrans = this.m_UiPanel.gameObject.transform;
		}
	}
	/// <summary>
	/// Each screen coordinate is scaled by current/base screen size; Y is also shifted by
	/// cutVerticalHalf. Example: base width 640 on a 1280-pixel screen turns a configured x of 100
	/// into 200 pixels.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		this.m_CheckItemHitMax = appCommonParam.GetConstInt(appCommonParam.Category.GAME, "itm_hit_num");
		this.m_ItemHitRadius = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "itm_hit_radius");
		this.m_TouchRadius = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "itm_touch_radius");
		Vector2 baseScreenSize = UIScreenSizeAdjust.baseScreenSize;
		this.m_MoveRange2DTL.x = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "itm_mv_range_lx") * (float)Screen.width / baseScreenSize.x;
		this.m_MoveRange2DTL.y = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "itm_mv_range_ly") * (float)Screen.height / baseScreenSize.y - UIScreenSizeAdjust.cutVerticalHalf;
		this.m_MoveRange2DRB.x = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "itm_mv_range_rx") * (float)Screen.width / baseScreenSize.x;
		this.m_MoveRange2DRB.y = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "itm_mv_range_ry") * (float)Screen.height / baseScreenSize.y - UIScreenSizeAdjust.cutVerticalHalf;
		this.m_CreateRange2DTL.x = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "itm_range_lx") * (float)Screen.width / baseScreenSize.x;
		this.m_CreateRange2DTL.y = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "itm_range_ly") * (float)Screen.height / baseScreenSize.y - UIScreenSizeAdjust.cutVerticalHalf;
		this.m_CreateRange2DRB.x = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "itm_range_rx") * (float)Screen.width / baseScreenSize.x;
		this.m_CreateRange2DRB.y = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "itm_range_ry") * (float)Screen.height / baseScreenSize.y - UIScreenSizeAdjust.cutVerticalHalf;
		// Called for its side effect of building both world rects; the returned Rect is discarded.
		this.GetHitRangeRect();
		// The controller must exist before CreateHitTouch hands it to each touch slot.
		this.m_HitController = sysHitController.AddController();
		this.CreateHitTouch();
	}
	private void CreateHitTouch()
	{
		this.m_TouchDatas = new appItemController.TouchData[2];
		for (int i = 0; i < this.m_TouchDatas.Length; i++)
		{
			this.m_TouchDatas[i] = new appItemController.TouchData(i, this.m_TouchRadius, this.m_HitController);
		}
	}
	/// <summary>
	/// Returns the move range in world units. Both world rects are rebuilt when camera Z or the
	/// stage area changed, then the result is shifted by the camera's XY drift since that rebuild.
	/// Example: built with the camera at x=0 and xMin=-5, a camera at x=3 yields xMin=-2 with the
	/// same size. Without Camera.main the stored rect is returned unshifted.
	/// </summary>
	public Rect GetHitRangeRect()
	{
		if (Camera.main != null)
		{
			Vector3 position = Camera.main.transform.position;
			if (this.CheckUpdateRect(position))
			{
				// Stored first so the next CheckUpdateRect compares against this Z.
				this.m_RegCamPosZ = position.z;
				if (appTeamManager.localTeam != null)
				{
					appStageSetting stageSetting = appTeamManager.localTeam.stageSetting;
					if (stageSetting != null)
					{
						appStageSetting.AreaInfo currentArea = stageSetting.GetCurrentArea();
						if (currentArea != null)
						{
							this.m_RegAreaIndex = currentArea.index;
						}
					}
				}
				this.m_BaseCamPos = position;
				// The depth passed is minus the camera Z, which is the distance to the z=0 plane
				// for a camera on the negative Z side looking along +Z.
				Vector3 topLeft = Camera.main.ScreenToWorldPoint(new Vector3(this.m_MoveRange2DTL.x, this.m_MoveRange2DTL.y, -this.m_RegCamPosZ));
				Vector3 bottomRight = Camera.main.ScreenToWorldPoint(new Vector3(this.m_MoveRange2DRB.x, this.m_MoveRange2DRB.y, -this.m_RegCamPosZ));
				// No corner order is enforced, so width or height take the sign of the corner
				// difference from the configured values.
				this.m_MoveRange3DRect.Set(topLeft.x, topLeft.y, bottomRight.x - topLeft.x, bottomRight.y - topLeft.y);
				topLeft = Camera.main.ScreenToWorldPoint(new Vector3(this.m_CreateRange2DTL.x, this.m_CreateRange2DTL.y, -this.m_RegCamPosZ));
				bottomRight = Camera.main.ScreenToWorldPoint(new Vector3(this.m_CreateRange2DRB.x, this.m_CreateRange2DRB.y, -this.m_RegCamPosZ));
				this.m_CreateRange3DRect.Set(topLeft.x, topLeft.y, bottomRight.x - topLeft.x, bottomRight.y - topLeft.y);
			}
			Vector3 camDrift = position - this.m_BaseCamPos;
			Rect result = default(Rect);
			result.Set(this.m_MoveRange3DRect.xMin + camDrift.x, this.m_MoveRange3DRect.yMin + camDrift.y, this.m_MoveRange3DRect.width, this.m_MoveRange3DRect.height);
			return result;
		}
		return this.m_MoveRange3DRect;
	}
	/// <summary>
	/// Same rebuild logic as GetHitRangeRect but returns the create range; calling either getter
	/// refreshes both rects.
	/// </summary>
	public Rect GetCreateRangeRect()
	{
		if (Camera.main != null)
		{
			Vector3 position = Camera.main.transform.position;
			if (this.CheckUpdateRect(position))
			{
				this.m_RegCamPosZ = position.z;
				if (appTeamManager.localTeam != null)
				{
					appStageSetting stageSetting = appTeamManager.localTeam.stageSetting;
					if (stageSetting != null)
					{
						appStageSetting.AreaInfo currentArea = stageSetting.GetCurrentArea();
						if (currentArea != null)
						{
							this.m_RegAreaIndex = currentArea.index;
						}
					}
				}
				this.m_BaseCamPos = position;
				Vector3 topLeft = Camera.main.ScreenToWorldPoint(new Vector3(this.m_MoveRange2DTL.x, this.m_MoveRange2DTL.y, -this.m_RegCamPosZ));
				Vector3 bottomRight = Camera.main.ScreenToWorldPoint(new Vector3(this.m_MoveRange2DRB.x, this.m_MoveRange2DRB.y, -this.m_RegCamPosZ));
				this.m_MoveRange3DRect.Set(topLeft.x, topLeft.y, bottomRight.x - topLeft.x, bottomRight.y - topLeft.y);
				topLeft = Camera.main.ScreenToWorldPoint(new Vector3(this.m_CreateRange2DTL.x, this.m_CreateRange2DTL.y, -this.m_RegCamPosZ));
				bottomRight = Camera.main.ScreenToWorldPoint(new Vector3(this.m_CreateRange2DRB.x, this.m_CreateRange2DRB.y, -this.m_RegCamPosZ));
				this.m_CreateRange3DRect.Set(topLeft.x, topLeft.y, bottomRight.x - topLeft.x, bottomRight.y - topLeft.y);
			}
			Vector3 camDrift = position - this.m_BaseCamPos;
			Rect result = default(Rect);
			result.Set(this.m_CreateRange3DRect.xMin + camDrift.x, this.m_CreateRange3DRect.yMin + camDrift.y, this.m_CreateRange3DRect.width, this.m_CreateRange3DRect.height);
			return result;
		}
		return this.m_CreateRange3DRect;
	}
	/// <summary>
	/// True when camera Z differs from the stored one or the current area index differs; a missing
	/// team, stage setting or area counts as unchanged.
	/// </summary>
	private bool CheckUpdateRect(Vector3 camPos)
	{
		if (camPos.z != this.m_RegCamPosZ)
		{
			return true;
		}
		if (appTeamManager.localTeam != null)
		{
			appStageSetting stageSetting = appTeamManager.localTeam.stageSetting;
			if (stageSetting != null)
			{
				appStageSetting.AreaInfo currentArea = stageSetting.GetCurrentArea();
				if (currentArea != null && this.m_RegAreaIndex != currentArea.index)
				{
					return true;
				}
			}
		}
		return false;
	}
	public override void Reset()
	{
		base.Reset();
	}
	/// <summary>
	/// Releases each item but leaves its GameObject in place, unlike the ended-item path in Update.
	/// </summary>
	public void Clear()
	{
		this.m_ItemList.ForEach(delegate(appItem o)
		{
			o.Release();
		});
		this.m_ItemList.Clear();
	}
	/// <summary>
	/// Touch spheres are released before their hit controller is removed; items are cleared after
	/// that.
	/// </summary>
	public override void Release()
	{
		if (this.m_TouchDatas != null)
		{
			appItemController.TouchData[] touchDatas = this.m_TouchDatas;
			for (int i = 0; i < touchDatas.Length; i++)
			{
				appItemController.TouchData touchData = touchDatas[i];
				if (touchData != null)
				{
					touchData.Release();
				}
			}
			this.m_TouchDatas = null;
		}
		if (this.m_HitController != null)
		{
			sysHitController.RemoveController(this.m_HitController);
			this.m_HitController = null;
		}
		this.Clear();
		base.Release();
		// From here HasInstance reports false.
		appItemController.m_Instance = null;
	}
	/// <summary>
	/// Does nothing before Initialize or while paused. Ended items are gathered with FindAll first
	/// so the list is not changed while being searched; each is then removed, released and its
	/// GameObject destroyed.
	/// </summary>
	public virtual void Update()
	{
		if (!base.isInitialized)
		{
			return;
		}
		if (base.isPaused)
		{
			return;
		}
		List<appItem> endedItems = this.m_ItemList.FindAll((appItem o) => o.isEnd);
		if (endedItems != null && endedItems.Count > 0)
		{
			int i = 0;
			int count = endedItems.Count;
			while (i < count)
			{
				this.m_ItemList.Remove(endedItems[i]);
				endedItems[i].Release();
				UnityEngine.Object.Destroy(endedItems[i].gameObject);
				i++;
			}
		}
		this.UpdateTouchHit();
	}
	/// <summary>
	/// Converts the screen point to world space at depth minus the camera Z and asks items in list
	/// order; true if any hit. Example: with m_CheckCountMax 2 and three items under the point, the
	/// third is never asked. An empty list returns false without using Camera.main.
	/// </summary>
	public bool CheckTouch(Vector2 pos)
	{
		int count = this.m_ItemList.Count;
		if (count <= 0)
		{
			return false;
		}
		int hitCount = 0;
		bool result = false;
		Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, -Camera.main.transform.position.z));
		for (int i = 0; i < count; i++)
		{
			if (this.m_ItemList[i].CheckTouch(worldPos))
			{
				result = true;
				hitCount++;
				if (hitCount >= this.m_CheckCountMax)
				{
					break;
				}
			}
		}
		return result;
	}
	/// <summary>
	/// itemType must parse as an integer, otherwise null is returned. The three auto-weapon ids are
	/// first converted, and a failed conversion returns null. The powerup test runs on the
	/// converted id: powerups become appItemUi under the UI panel with m_UiPrefab, others appItem
	/// under this transform with m_Prefab. Each new item joins m_ItemList so Update can reap it.
	/// </summary>
	public appItem CreateItem(string itemType, Vector3 pos, Vector3 dstOffset)
	{
		if (string.IsNullOrEmpty(itemType))
		{
			return null;
		}
		int itemId;
		if (!int.TryParse(itemType, out itemId))
		{
			return null;
		}
		if (itemId == appItemController.AUTO_WEAPON_LV1 || itemId == appItemController.AUTO_WEAPON_LV2 || itemId == appItemController.AUTO_WEAPON_LV3)
		{
			itemType = this.ConvWeaponItem(itemType);
			if (string.IsNullOrEmpty(itemType))
			{
				return null;
			}
		}
		GameObject gameObject = new GameObject();
		gameObject.name = "Item" + itemType;
		appItem result;
		if (this.IsPowerupItem(itemType))
		{
			gameObject.transform.parent = this.cacheUiTrans;
			appItemUi appItemUi = gameObject.AddComponent<appItemUi>();
			if (appItemUi != null)
			{
				appItemUi.SetAttachObj(this.m_UiPrefab);
				appItemUi.Initialize(itemType, pos, dstOffset);
				this.m_ItemList.Add(appItemUi);
			}
			result = appItemUi;
		}
		else
		{
			gameObject.transform.parent = this.cacheTrans;
			appItem appItem = gameObject.AddComponent<appItem>();
			if (appItem != null)
			{
				appItem.SetAttachObj(this.m_Prefab);
				appItem.Initialize(itemType, pos, dstOffset);
				this.m_ItemList.Add(appItem);
			}
			result = appItem;
		}
		return result;
	}
	/// <summary>
	/// Weighted draw: each of the local player's element weapon types gets weight 1000, and each
	/// effect with changeTime below 1 adds its changeDst id with weight 1000 × changeTime (0.25
	/// gives 250). A pick from 1 to 7 is read as a weapon type and mapped to the effect whose
	/// changeTime has that integer part, returning its changeDst; other positive picks are returned
	/// as the item id.
	/// </summary>
	private string ConvWeaponItem(string itemType)
	{
		appItemParam.QuestData questData = appItemParam.GetQuestData(itemType);
		if (questData == null)
		{
			return null;
		}
		appItemParam.QuestData.EffectInfo[] effectDatas = questData.GetEffectDatas();
		if (effectDatas == null)
		{
			return null;
		}
		List<appItemParam.QuestData.EffectInfo> lotteryEffects = new List<appItemParam.QuestData.EffectInfo>();
		for (int i = 0; i < effectDatas.Length; i++)
		{
			float changeTime = effectDatas[i].changeTime;
			// changeTime below 1 marks a direct candidate weighted by that fraction; 1 or more
			// carries a weapon type in its integer part, read further down.
			if (changeTime < 1f)
			{
				lotteryEffects.Add(effectDatas[i]);
			}
		}
		int pick = -1;
		sysProbSelector<int> sysProbSelector = new sysProbSelector<int>((int p1, int p2) => p1 == p2);
		sysProbSelector.Initialize();
		appTeamManager.localPlayer.CallElement(delegate(appCharaElement element)
		{
			appCommonParam.WeaponType weaponType = element.GetWeaponType();
			sysProbSelector.Add((int)weaponType, 1000f);
		});
		for (int j = 0; j < lotteryEffects.Count; j++)
		{
			int dstId = 0;
			if (int.TryParse(lotteryEffects[j].changeDst, out dstId))
			{
				sysProbSelector.Add(dstId, 1000f * lotteryEffects[j].changeTime);
			}
		}
		pick = sysProbSelector.Select();
		// Zero or negative picks produce null, as does a weapon type with no matching effect.
		if (pick > 0)
		{
			if (pick < 1 || pick >= 8)
			{
				return pick.ToString();
			}
			for (int k = 0; k < effectDatas.Length; k++)
			{
				float changeTime2 = effectDatas[k].changeTime;
				if (changeTime2 >= 1f)
				{
					// Truncation maps changeTime 3.0 and 3.7 both to weapon type 3.
					int effectPick = (int)changeTime2;
					if (effectPick == pick)
					{
						return effectDatas[k].changeDst;
					}
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Touches owning a slot (matching uniqid) refresh its position and reset its timer to 2;
	/// leftover touches claim slots whose timer is below 2 in slot order; then every slot counts
	/// down and turns its sphere off when it runs out.
	/// </summary>
	private void UpdateTouchHit()
	{
		if (this.cacheCam == null)
		{
			// With no camera the method returns before anything, so slot timers also stop counting
			// down this frame.
			this.cacheCam = appCameraOperator.instance.GetCamera();
			if (this.cacheCam == null)
			{
				return;
			}
		}
		sysInputManager.TouchInfo[] touchInfo = sysInputManager.touchInfo;
		if (touchInfo != null && touchInfo.Length > 0)
		{
			List<sysInputManager.TouchInfo> unboundTouches = new List<sysInputManager.TouchInfo>();
			for (int i = 0; i < touchInfo.Length; i++)
			{
				sysInputManager.TouchInfo touchInfo2 = touchInfo[i];
				if (touchInfo2 != null)
				{
					bool bound = false;
					for (int j = 0; j < this.m_TouchDatas.Length; j++)
					{
						appItemController.TouchData touchData = this.m_TouchDatas[j];
						if (touchData != null)
						{
							if (touchData.touchID == touchInfo2.uniqid)
							{
								touchData.SetEnable(this.cacheCam.GetWorldPointFromScreen(touchInfo2.pos.x, touchInfo2.pos.y, base.transform.position.z), 2f, touchInfo2.uniqid);
								bound = true;
								break;
							}
						}
					}
					if (!bound)
					{
						unboundTouches.Add(touchInfo2);
					}
				}
			}
			if (unboundTouches.Count > 0)
			{
				for (int k = 0; k < this.m_TouchDatas.Length; k++)
				{
					appItemController.TouchData touchData2 = this.m_TouchDatas[k];
					if (touchData2 != null)
					{
						// A slot refreshed earlier this frame holds exactly 2 and is skipped, so
						// only slots whose touch was not seen this frame can be taken over.
						if (touchData2.hitTouchTime < 2f)
						{
							sysInputManager.TouchInfo touchInfo3 = unboundTouches[0];
							touchData2.SetEnable(this.cacheCam.GetWorldPointFromScreen(touchInfo3.pos.x, touchInfo3.pos.y, base.transform.position.z), 2f, touchInfo3.uniqid);
							// Each bound touch leaves the queue so the next free slot takes the
							// next touch; touches beyond the free slots get no sphere this frame.
							unboundTouches.RemoveAt(0);
							if (unboundTouches.Count == 0)
							{
								break;
							}
						}
					}
				}
				// No-op for further work; the list is local to this call.
				unboundTouches.Clear();
			}
		}
		if (this.m_TouchDatas != null && this.m_TouchDatas.Length > 0)
		{
			// Timers run on sysTimerManager.DeltaTime.
			float deltaTime = sysTimerManager.DeltaTime;
			appItemController.TouchData[] touchDatas = this.m_TouchDatas;
			for (int l = 0; l < touchDatas.Length; l++)
			{
				appItemController.TouchData touchData3 = touchDatas[l];
				if (touchData3 != null)
				{
					touchData3.Update(deltaTime);
				}
			}
		}
	}
	/// <summary>
	/// True when the string starts with "4311"; strings shorter than four characters are false
	/// before Substring could throw.
	/// </summary>
	private bool IsPowerupItem(string itemType)
	{
		return itemType.Length >= 4 && itemType.Substring(0, 4) == "4311";
	}
	/// <summary>
	/// One touch slot: a 2D sphere in the ITEM category masked against ITEM, registered with the
	/// controller. touchID holds the owning input's uniqid, -1 while unbound, and is kept after
	/// expiry so the same touch can reclaim the slot.
	/// </summary>
	private class TouchData
	{
		public int id = -1;
		public int touchID = -1;
		public sysHitObjectSphere2D hitTouch;
		public float hitTouchTime;
		public TouchData(int id, float radius, sysHitController hitController)
		{
			this.id = id;
			this.touchID = -1;
			this.hitTouchTime = 0f;
			this.hitTouch = new sysHitObjectSphere2D();
			// Format "00" names the slots touch00 and touch01.
			this.hitTouch.SetName("touch" + id.ToString("00"));
			this.hitTouch.SetCategory(sysHitObject.Category.ITEM);
			this.hitTouch.AddMask(sysHitObject.Category.ITEM);
			this.hitTouch.SetRadius(radius);
			this.hitTouch.Initialize(hitController, null);
		}
		/// <summary>
		/// After this, SetEnable does nothing and IsHitEnable returns false.
		/// </summary>
		public void Release()
		{
			this.id = -1;
			this.touchID = -1;
			if (this.hitTouch != null)
			{
				this.hitTouch.Release();
				this.hitTouch = null;
			}
		}
		/// <summary>
		/// Turns the sphere on at worldPos, restarts the countdown and records the owning touch;
		/// ignored after Release.
		/// </summary>
		public void SetEnable(Vector3 worldPos, float touchTime, int touch)
		{
			if (this.hitTouch != null)
			{
				this.hitTouch.SetEnable(true);
				this.hitTouch.Update(worldPos);
				this.hitTouchTime = touchTime;
				this.touchID = touch;
			}
		}
		public bool IsHitEnable()
		{
			return this.hitTouch != null && this.hitTouch.IsHitEnable();
		}
		/// <summary>
		/// Non-positive elapse returns false and changes nothing. Once the timer drops below zero
		/// the sphere is disabled and the timer set to 0. Example: timer 0.01, elapse 0.016 gives
		/// -0.006, so it returns true; on later frames 0 minus elapse is below zero again, so it
		/// keeps returning true.
		/// </summary>
		public bool Update(float elapse)
		{
			if (elapse <= 0f)
			{
				return false;
			}
			this.hitTouchTime -= elapse;
			if (this.hitTouchTime < 0f)
			{
				if (this.hitTouch != null)
				{
					this.hitTouch.SetEnable(false);
					this.hitTouchTime = 0f;
				}
				return true;
			}
			return false;
		}
	}
}
