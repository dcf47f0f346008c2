/*
 * Runs the home-screen mission panel on NGUI. It shows either missions not yet received (ACTIVE)
 * or missions whose reward has been received (RECIEVED), with a detail pane for the selected one.
 * GetDispDatas joins the player's achievement records with the achievement master table into Data
 * objects, which fill in their localized title and description. ListUpdate places that list on a
 * fixed pool of row objects: as the scroll view moves, rows pass between UIMission's active and
 * disabled lists and m_VisibleList records which mission ids currently own a row. The view's state
 * machine plays the open and close tweens for the panel, the detail body, the list and the mode
 * switch. OnSelect and OnRecieveSuccess hand over to those states through m_NewOpenId and
 * m_IsRefreshWithList, while receive and achieve requests go through appNetwork and rebuild the
 * data when they succeed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class appHomeMissionView : sysViewBase {
	// Tweenグループ(appUiOpenCloseController.OPEN_TWEEN_GROUP_ID と同じ)
	private enum AnimeState { OPEN = 0 }
	/// <summary>
	/// Each value is a slot in the touchEvent table that Initialize fills. MAX is only the table
	/// size and has no handler.
	/// </summary>
	private enum TouchEvent {
		RETURN,
		SELECT,
		RECIEVE,
		MODE_CHANGE,
		MAX
	}

	/// <summary>
	/// Pairs one achievement master entry with the player's server record for it and caches the
	/// localized title and description after placeholder substitution. The title and description
	/// stay empty unless SetMessageParam runs and finds a message set.
	/// </summary>
	private class Data {
		private appAchievementParam.Data m_Master = null;
		/// <summary>
		/// GetDispDatas replaces this default with the record it finds for the master id, so it
		/// only stays a fresh instance for Data built elsewhere.
		/// </summary>
		public appNetworkElement.DataAchievement status = new appNetworkElement.DataAchievement();
		private string m_Title = string.Empty;
		private string m_Desc = string.Empty;

		public Data(appAchievementParam.Data achieveParam) { m_Master = achieveParam; }

		/// <summary>
		/// Gives 0 when there is no master. Elsewhere in the view 0 means no selection or no
		/// mission to open.
		/// </summary>
		public int Id { get { return m_Master != null? m_Master.id : 0; } }

		public appAchievementParam.Data master { get { return m_Master; } }
		public string title { get { return m_Title; } }
		public string desc { get { return m_Desc; } }

		/// <summary>
		/// Looks up the message set named by the master's messageKey, reads its "Title" and "Desc"
		/// strings, then substitutes tags. Null input is logged and leaves both strings empty. A
		/// master that is not a mission also keeps empty strings, without a log.
		/// </summary>
		public void SetMessageParam(appMessageParam.MessageArray messageArray) {
			if (messageArray == null) {
				appDebugMenu.LogError("messageArray がnull @ " + GetType().ToString());
				return;
			}

			if (master == null) {
				appDebugMenu.LogError("master がnull @ " + GetType().ToString());
				return;
			}

			if (!master.isMission) { return; }

			string messageKey = master.messageKey;

			appMessageParam.MessageSet messageSet = messageArray.GetMessageSet(messageKey);
			if (messageSet == null) {
				appDebugMenu.LogError("MessageSet がnull @ " + messageKey);
				return;
			}

			m_Title = messageSet.GetString("Title");
			m_Desc = messageSet.GetString("Desc");

			ConvertAchievementTag();
		}

		/// <summary>
		/// Substitutes condition values first, then reward text. The reward template m_RewardMsgTmp
		/// is static and is set in Initialize, so Data built before Initialize gets an empty
		/// template for "&lt;rewards&gt;".
		/// </summary>
		private void ConvertAchievementTag() {
			if(master == null) {
				appDebugMenu.LogError("masterデータがない @ " + GetType().ToString());
				return;
			}

			bool titleValid = !string.IsNullOrEmpty(m_Title);
			bool descValid = !string.IsNullOrEmpty(m_Desc);

			if (master.conditionValues != null) {
				// The tags are 1-based while the array is 0-based. With conditionValues {3, 10},
				// "Clear <n1> quests <n2> times" becomes "Clear 3 quests 10 times".
				for(int i = 1, end = master.conditionValues.Length; i <= end; i++) {
					if (titleValid) { m_Title = m_Title.Replace("<n" + i.ToString() + ">", master.conditionValues[i - 1].ToString()); }
					if (descValid) { m_Desc = m_Desc.Replace("<n" + i.ToString() + ">", master.conditionValues[i - 1].ToString()); }
				}
			}

			if (descValid && master.rewards != null && master.rewards.Length > 0) {
				appNetworkElement.DataItem[] rewards = master.rewards;
				// "<rewards>" wins: if a description has both forms, the per-index "<itemN>" tags
				// are left as they are.
				if (desc.Contains("<rewards>")) { // item<>の記号がどこのに使われているかわからない
					string tmpReward = string.Empty;
					for (int i = 0; rewards != null && i < rewards.Length; i++) {
						string rewardMsg = m_RewardMsgTmp;
						string itemName = GetItemName(rewards[i], true);
						string itemSuff = appMessageParam.GetString(appMessageParam.Category.UI, "Common", "Suffix", ((appCommonParam.ItemType)rewards[i].item_type).ToString());

						rewardMsg = rewardMsg.Replace("<item>", itemName);
						rewardMsg = rewardMsg.Replace("<item_n>", rewards[i].cnt.ToString());
						rewardMsg = rewardMsg.Replace("<suffix>", itemSuff);
						// Every reward line ends in "\n", so two rewards give "A\nB\n", including
						// a trailing newline, in place of "<rewards>".
						tmpReward += (rewardMsg + "\n");
					}

					m_Desc = m_Desc.Replace("<rewards>", tmpReward);
				} else if (desc.Contains("<item")) {
					for (int i = 0; rewards != null && i < rewards.Length; i++) {
						string itemName = GetItemName(rewards[i], true);
						string itemSuff = appMessageParam.GetString(appMessageParam.Category.UI, "Common", "Suffix", ((appCommonParam.ItemType)rewards[i].item_type).ToString());

						m_Desc = m_Desc.Replace("<item" + (i + 1).ToString() + ">", itemName);
						m_Desc = m_Desc.Replace("<item" + (i + 1).ToString() + "_n>", rewards[i].cnt.ToString());
						m_Desc = m_Desc.Replace("<suffix" + (i + 1).ToString() + ">", itemSuff);
					}
				}
			}
		}
	}

	/// <summary>
	/// Owns the list side of the panel: the pooled row objects, the scroll view and grid, and the
	/// empty-list label and its tweens. Every row starts in m_DisableItems. ActivateItem and
	/// DisableItem move rows between the two lists, and the two lists together always hold the
	/// whole pool.
	/// </summary>
	private class UIMission {
		private List<UIItem> m_ActiveItems = new List<UIItem>();
		private List<UIItem> m_DisableItems = new List<UIItem>();

		private UIBody m_Body = null;
		private UILabel m_ModeChangeLabel = null;

		private UIScrollViewExt m_ListScrollView = null;
		private UIScrollBar m_ListScrollBar = null;
		private UIWidget m_BackWidget = null;
		private appUIScrollLoopView m_ScrollLoop = null;
		private UIGrid m_ScrollGrid = null;

		private UILabel m_Empty = null;

		private appUiOpenCloseController m_EmptyOpenClose = null;
		private appUiOpenCloseController m_ListOpenClose = null;

		/// <summary>
		/// Tween group ids for the empty-list label's controller. Group 31 is the loop that
		/// EmptyOpen starts and EmptyClose rewinds.
		/// </summary>
		private const int TWEEN_EMPTY_OPEN = 30;
		private const int TWEEN_EMPTY_LOOP = 31;
		private const int TWEEN_EMPTY_CLOSE = 32;

		private const int TWEEN_LIST_OPEN = 40;
		private const int TWEEN_LIST_CLOSE = 41;

		/// <summary>
		/// The quick variants are used when the list is closed and rebuilt after a reward is
		/// received.
		/// </summary>
		private const int TWEEN_LIST_OPEN_QUICK = 45;
		private const int TWEEN_LIST_CLOSE_QUICK = 46;

		/// <summary>
		/// Collects rows named Mission01 up to itemMax under "MissonSelect" and resets each one to
		/// hidden and unselected. Rows that cannot be found are simply left out of the pool. The
		/// list starts open only when datas already holds entries.
		/// </summary>
		public UIMission(GameObject root, List<Data> datas, int itemMax) {
			if (root == null) { return; }

			GameObject selectRoot = NGUIUtil.FindChildAll(root, "MissonSelect", true);

			List<UIItem> items = new List<UIItem>();
			if (selectRoot != null) {
				for (int i = 0; i < itemMax; i++) {
					GameObject itemObj = NGUIUtil.FindChildAll(selectRoot, "Mission" + (i + 1).ToString("00"), true);
					if (itemObj != null) {
						UIItem item = new UIItem(itemObj, i);
						if (item != null) {
							item.SetItemData(null);
							item.SetSelectActive(false);
							item.SetActive(false);
							items.Add(item);
						}
					}
				}
			}
			m_DisableItems = items;

			m_Body = new UIBody(NGUIUtil.FindChildAll(root, "MissonDetail", true));

			GameObject modeChange = NGUIUtil.FindChildAll(root, "Btn_ToCompletion", true);
			if (modeChange != null) { m_ModeChangeLabel = NGUIUtil.FindChildComponentAll<UILabel>(modeChange, "Label", true); }

			GameObject listParent = NGUIUtil.FindChildAll(root, "MissonSelect", true);
			if (listParent != null) {
				m_ListScrollView = NGUIUtil.FindChildComponentAll<UIScrollViewExt>(listParent, "ScrollView", true);
				m_ListScrollBar = NGUIUtil.FindChildComponentAll<UIScrollBar>(listParent, "ScrollBar", true);

				if (m_ListScrollView != null) {
					m_ScrollLoop = m_ListScrollView.gameObject.GetComponent<appUIScrollLoopView>();
					m_ScrollGrid = NGUIUtil.FindChildComponentAll<UIGrid>(m_ListScrollView.gameObject, "Grid", true);
					// The grid component is switched off. Only its cell size and arrangement are
					// read, and ListUpdate places each row with SetPos.
					if (m_ScrollGrid != null) { m_ScrollGrid.enabled = false; }
				}
			}

			m_Empty = NGUIUtil.FindChildComponentAll<UILabel>(root, "LabelNone", true);
			if (m_Empty != null) {
				m_EmptyOpenClose = new appUiOpenCloseController();
				m_EmptyOpenClose.Initialize(m_Empty.gameObject);
			}
			// The empty label stays inactive until EmptyOpen turns it on again.
			SetEmptyActiveForce(false);

			if (listParent != null) {
				m_ListOpenClose = new appUiOpenCloseController();
				m_ListOpenClose.Initialize(listParent);

				if (datas != null && datas.Count > 0) {
					m_ListOpenClose.Open(TWEEN_LIST_OPEN);
				} else {
					m_ListOpenClose.Close(TWEEN_LIST_CLOSE);
				}
			}
		}

		public List<UIItem> AcitiveItems { get { return m_ActiveItems; } }
		public List<UIItem> DisableItems { get { return m_DisableItems; } }
		public UIBody Body { get { return m_Body; } }
		public UIWidget BackWidget { get { return m_BackWidget; } }
		public UIScrollViewExt ScrollView { get { return m_ListScrollView; } }
		public appUIScrollLoopView ScrollLoop { get { return m_ScrollLoop; } }
		public UIGrid ScrollGrid { get { return m_ScrollGrid; } }

		/// <summary>
		/// Only rows whose root is active are ticked, which scrolls their reward text. The body
		/// ticks its character icons.
		/// </summary>
		public void Update(float deltaTime) {
			if (m_ActiveItems != null) {
				for (int i = 0; m_ActiveItems != null && i < m_ActiveItems.Count; i++) {
					if (m_ActiveItems[i] != null && m_ActiveItems[i].isActive) {
						m_ActiveItems[i].Update(deltaTime);
					}
				}
			}

			if (m_Body != null) {
				m_Body.Update();
			}
		}

		/// <summary>
		/// Highlights the active row showing mission id and clears every other highlight. It
		/// returns that row's pool index, or 0 when no active row shows the mission, for example
		/// when it is scrolled out of view. In that case ListUpdate applies the highlight later
		/// from m_SelectedId.
		/// </summary>
		public int SelectFromId(int id) {
			int selectedItemId = 0;
			for (int i = 0; m_ActiveItems != null && i < m_ActiveItems.Count; i++) {
				if (m_ActiveItems[i] != null) {
					if (m_ActiveItems[i].MissionId == id) {
						m_ActiveItems[i].SetSelectActive(true);
						selectedItemId = m_ActiveItems[i].ItemId;
					} else {
						m_ActiveItems[i].SetSelectActive(false);
					}
				}
			}

			return selectedItemId;
		}

		/// <summary>
		/// Reverse of SelectFromId. itemId is the pool index that BindEvent stored on the row's
		/// button, and the return value is the mission shown by that row, or 0 if none matches.
		/// </summary>
		public int SelectFromItemId(int itemId) {
			int selectedMissionId = 0;
			for (int i = 0; m_ActiveItems != null && i < m_ActiveItems.Count; i++) {
				if (m_ActiveItems[i] != null) {
					if (m_ActiveItems[i].ItemId == itemId) {
						m_ActiveItems[i].SetSelectActive(true);
						selectedMissionId = m_ActiveItems[i].MissionId;
					} else {
						m_ActiveItems[i].SetSelectActive(false);
					}
				}
			}

			return selectedMissionId;
		}

		/// <summary>
		/// The button label names the other mode, the one a press switches to: in ACTIVE it shows
		/// the "toRecieved" text.
		/// </summary>
		public void SetMode(ViewMode mode) {
			if (m_ModeChangeLabel != null) {
				switch (mode) {
					case ViewMode.ACTIVE: m_ModeChangeLabel.text = appMessageParam.GetString(appMessageParam.Category.UI, "HomeTop", "Mission", "toRecieved"); break;
					case ViewMode.RECIEVED: m_ModeChangeLabel.text = appMessageParam.GetString(appMessageParam.Category.UI, "HomeTop", "Mission", "toActive"); break;
				}
			}
		}

		public void ScrollReset() { if (m_ScrollLoop != null) { m_ScrollLoop.ScrollReset(); } }

		public void RestrictWithinBounds() { if (m_ScrollLoop != null) { m_ScrollLoop.ScrollView.RestrictWithinBounds(true); } }

		/// <summary>
		/// Returns at once if the label is already open. Otherwise it sets the text for the current
		/// mode, plays the open tween and starts the loop group.
		/// </summary>
		public void EmptyOpen(ViewMode mode) {
			if (m_EmptyOpenClose.IsOpen) { return; }

			if (m_Empty != null) {
				SetEmptyActiveForce(true);
				string key = mode == ViewMode.ACTIVE? "noneActive" : "noneRecieved";
				m_Empty.text = appMessageParam.GetString(appMessageParam.Category.UI, "HomeTop", "Mission", key);
			}
			if (m_EmptyOpenClose != null) {
				m_EmptyOpenClose.Open(TWEEN_EMPTY_OPEN);
				NGUITweenList.Group group = m_EmptyOpenClose.TweenList.GetGroup(TWEEN_EMPTY_LOOP);
				if (group != null) {
					group.Play(true);
				}
			}
		}

		/// <summary>
		/// The looping tweens are rewound to their first frame and disabled before the close tween,
		/// so the loop does not keep running on a closed label.
		/// </summary>
		public void EmptyClose() {
			if (m_EmptyOpenClose.IsClose) { return; }

			if (m_EmptyOpenClose != null) {
				NGUITweenList.Group group = m_EmptyOpenClose.TweenList.GetGroup(TWEEN_EMPTY_LOOP);
				if (group != null && group.tweens.Length > 0) {
					foreach (UITweener tween in group.tweens) {
						tween.ResetToBeginning();
						tween.Sample(0f, false);
						tween.enabled = false;
					}
				}

				m_EmptyOpenClose.Close(TWEEN_EMPTY_CLOSE);
			}
		}

		/// <summary>
		/// Acts only from the closed state and ListClose only from the open state, so a tween
		/// already finished is not played again.
		/// </summary>
		public void ListOpen(bool isQuick) {
			if (m_ListOpenClose != null && m_ListOpenClose.IsClose) {
				int state = isQuick ? TWEEN_LIST_OPEN_QUICK : TWEEN_LIST_OPEN;
				m_ListOpenClose.Open(state);
			}
		}

		public void ListClose(bool isQuick) {
			if (m_ListOpenClose != null && m_ListOpenClose.IsOpen) {
				int state = isQuick ? TWEEN_LIST_CLOSE_QUICK : TWEEN_LIST_CLOSE;
				m_ListOpenClose.Close(state);
			}
		}

		/// <summary>
		/// Gives false when there is no controller, so StateBodyOpen_Begin then skips its list
		/// rebuild.
		/// </summary>
		public bool IsListClosed() {
			if (m_ListOpenClose != null) {
				return m_ListOpenClose.IsClosed;
			} else {
				return false;
			}
		}

		public void SetEmptyActiveForce(bool isActive) { if (m_Empty != null) { m_Empty.gameObject.SetActive(isActive); } }

		/// <summary>
		/// Moves the row to the active list and keeps that list sorted by MissionId. Rows showing
		/// missions 12 and 5 end up in the order 5, 12, whatever order they were activated in.
		/// </summary>
		public void ActivateItem(UIItem item) {
			if (item == null) { return; }

			if (m_DisableItems != null && m_DisableItems.Contains(item)) { m_DisableItems.Remove(item); }
			if (m_ActiveItems != null && !m_ActiveItems.Contains(item)) {
				m_ActiveItems.Add(item);
				m_ActiveItems.Sort(delegate(UIItem a, UIItem b) {
					return a.MissionId.CompareTo(b.MissionId);
				});
			}
		}

		public void DisableItem(UIItem item) {
			if (item == null) { return; }

			if (m_ActiveItems != null && m_ActiveItems.Contains(item)) { m_ActiveItems.Remove(item); }
			if (m_DisableItems != null && !m_DisableItems.Contains(item)) { m_DisableItems.Add(item); }
		}

		/// <summary>
		/// Repeatedly takes the first active row, hides it through SetItemData(null) and moves it
		/// to the disabled list until none are left. Callers clear m_VisibleList alongside, so the
		/// next ListUpdate treats every mission as newly visible.
		/// </summary>
		public void DisableAllItem() {
			UIItem item = null;
			while (m_ActiveItems != null && m_ActiveItems.Count > 0) {
				item = m_ActiveItems[0];
				if (item == null) { continue; }
				item.SetItemData(null);
				DisableItem(item);
			}
			m_ActiveItems.Clear();
		}

		/// <summary>
		/// Gives null when no active row shows the mission.
		/// </summary>
		public UIItem GetItemInActive(int id) {
			if (m_ActiveItems == null) { return null; }
			return m_ActiveItems.Find(o=>o.MissionId == id);
		}
	}

	/// <summary>
	/// One pooled list row. ItemId is fixed at its pool index, while MissionId changes on each
	/// SetItemData with a master.
	/// </summary>
	private class UIItem {
		/// <summary>
		/// Units per second that the reward text moves left. A 0.02-second frame moves it 1.2
		/// units.
		/// </summary>
		private const float ACHIEVEMENT_SCROLL_SPEED = 60f;

		private GameObject m_Root = null;
		private Transform m_Trans = null;
		private UILabelExt m_Title = null;
		private GameObject m_Select = null;
		private UIWidget m_Widget = null;

		private UIPanel m_AchievementPanel = null;
		private UILabel m_Achievement = null;

		private GameObject m_ProgressRoot = null;
		private UILabel m_ProgressNow = null;
		private UILabel m_ProgressEnd = null;

		private GameObject m_Achieved = null;
		private GameObject m_NotAchieved = null;
		private GameObject m_Completion = null;
		private GameObject m_New = null;

		private GameObject m_RemainTimeRoot = null;
		private UILabel m_RemainTime = null;

		private int m_ItemId = 0;
		private int m_MissionId = 0;

		public UIItem(GameObject root, int itemId) {
			m_Root = root;
			m_Trans = root.transform;
			m_Title = NGUIUtil.FindChildComponentAll<UILabelExt>(root, "Title", true);
			m_Select = NGUIUtil.FindChildAll(root, "Select", true);
			m_Widget = root.GetComponent<UIWidget>();
			m_Achieved = NGUIUtil.FindChildAll(root, "Achieved", true);
			m_NotAchieved = NGUIUtil.FindChildAll(root, "NotAchieved", true);
			m_Completion = NGUIUtil.FindChildAll(root, "Completion", true);
			m_New = NGUIUtil.FindChildAll(root, "NewMission", true);

			GameObject achivementRoot = NGUIUtil.FindChildAll(root, "RewardContent", true);
			if (achivementRoot != null) {
				m_AchievementPanel = NGUIUtil.FindChildComponentAll<UIPanel>(achivementRoot, "ContentPanel", true);
				m_Achievement = NGUIUtil.FindChildComponentAll<UILabel>(achivementRoot, "Label", true);
				m_ProgressRoot = NGUIUtil.FindChildAll(achivementRoot, "ProgressStatus", true);
				m_ProgressNow = NGUIUtil.FindChildComponentAll<UILabel>(achivementRoot, "Now", true);
				m_ProgressEnd = NGUIUtil.FindChildComponentAll<UILabel>(achivementRoot, "Max", true);
			}

			GameObject remainTimeRoot = NGUIUtil.FindChildAll(root, "ExpirationDate", true);
			if (remainTimeRoot != null) {
				m_RemainTimeRoot = remainTimeRoot;
				m_RemainTime = NGUIUtil.FindChildComponentAll<UILabel>(remainTimeRoot, "ExpirationDateLabel", true);
			}

			m_ItemId = itemId;
		}

		public bool isActive { get { return m_Root != null ? m_Root.activeSelf : false; } }

		public bool isSelect { get { return m_Select != null ? m_Select.activeSelf : false; } }

		public GameObject Root { get { return m_Root; } }
		public UIWidget Widget { get { return m_Widget; } }
		public int ItemId { get { return m_ItemId; } }
		public int MissionId { get { return m_MissionId; } }

		/// <summary>
		/// Scrolls the reward label like a ticker when it is too wide. Once the label has moved out
		/// of the panel's visible area to the left, it jumps back to x = panel width and comes in
		/// from the right.
		/// </summary>
		public void Update(float deltaTime) {
			if (m_AchievementPanel == null || m_Achievement == null) { return; }
			// The text stays still unless it is at least 90% of the panel width. With a panel 200
			// wide, a 170-wide label stays still because 180 > 170, and a 190-wide label scrolls.
			if (m_AchievementPanel.width*0.9f > m_Achievement.width) { return; }

			Vector3 tmpV = m_Achievement.transform.localPosition;
			tmpV.x -= deltaTime*ACHIEVEMENT_SCROLL_SPEED;

			if (!m_AchievementPanel.IsVisible(m_Achievement) && tmpV.x < 0f) {
				tmpV.x = m_AchievementPanel.width;
			}

			m_Achievement.transform.localPosition = tmpV;
		}
		public void SetActive(bool isActive) { if (m_Root != null) { m_Root.SetActive(isActive); } }
		/// <summary>
		/// Null hides and deselects the row. Otherwise it fills title, reward ticker, progress,
		/// achieved flags, remaining time and the NEW badge, and puts the ticker back at its start.
		/// </summary>
		public void SetItemData(Data data) {

			const bool TRUE = true;

			if (data == null) {
				SetActive(false);
				SetSelectActive(false);
				return;
			}

			appAchievementParam.Data tmpMaster = data.master;
			appNetworkElement.DataAchievement tmpStatus = data.status;

			if (tmpMaster == null) {
				SetActive(false);
				return;
			}

			m_MissionId = tmpMaster.id;

			if (m_Title != null) {
				UILabelExtUtil.SetTagText(m_Title, data.title);
			}

			if (m_Achievement != null) {
				// The ticker reads rewardPrefix followed by one "reward" template per reward, with
				// "<item>" filled from the short item name (isBody false) and "<n>" from the
				// count.
				appMessageParam.MessageSet messageSet = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "HomeTop", "Mission");
				string rewardPrefix = messageSet != null ? messageSet.GetString("rewardPrefix") : string.Empty;

				appNetworkElement.DataItem[] rewards = tmpMaster.rewards;
				for (int i = 0; rewards != null && i < rewards.Length; i++) {
					string reward = messageSet != null ? messageSet.GetString("reward") : string.Empty;
					reward = reward.Replace("<item>", GetItemName(rewards[i], false));
					reward = reward.Replace("<n>", rewards[i].cnt.ToString());
					rewardPrefix += reward;

					if(i <= (rewards.Length - 1)) { rewardPrefix += " "; }
				}

				m_Achievement.text = rewardPrefix;
			}

			// 進行度判定
			int now, end;
			// Progress comes from local player prefs, and its return value decides whether the
			// progress block shows. now is clamped into 0..end, so now 12 with end 10 shows as 10.
			bool isExistProgress = appPlayerPrefs.GetAchievementProgressValues(tmpMaster, out now, out end);
			now = Mathf.Clamp(now, 0, end);
			SetProgressDisp(isExistProgress);
			SetProgressValue(now, end);

			// 達成判定
			bool isAchieveValud = appNetworkUtil.IsValidServerId(tmpStatus.achievement_id);
			if (m_Achieved != null) { m_Achieved.SetActive(isAchieveValud && tmpStatus.state == appNetworkElement.DataAchievement.State.Achieved); }
			if (m_NotAchieved != null) { m_NotAchieved.SetActive(!isAchieveValud); }

			// 報酬を受け取った状態
			if (m_Completion != null) { m_Completion.SetActive(tmpStatus.state == appNetworkElement.DataAchievement.State.Received); }

			// クリア期限
			isExistProgress = TRUE;
			// The expiry time shows only for a mission with no server record whose master has an
			// end time enabled. The progress variable is reused for this.
			isExistProgress &= !isAchieveValud;
			isExistProgress &= tmpMaster.isEndAtEnable == TRUE;
			SetRemainTimeDisp(isExistProgress);
			SetRemainTime(tmpMaster.endAt);

			/// NEW表示
			if (m_New != null) {
				bool isDispNew = false;
				// For a mission with a record, NEW shows while it is unread in the achieved list
				// and still in state Achieved. For one without a record, it shows while unread in
				// the not-achieved list. UIBody.SetData marks missions read, so callers refill the
				// row after it to clear the badge.
				if (isAchieveValud) {
					isDispNew = !appPlayerPrefs.IsMissionReadInAchieved(tmpMaster.id);
					isDispNew &= tmpStatus.state == appNetworkElement.DataAchievement.State.Achieved;
				} else {
					isDispNew = !appPlayerPrefs.IsMissionReadInNotAchieved(tmpMaster.id);
				}
				m_New.SetActive(isDispNew);
			}

			// Restarts the ticker at its origin, since a recycled row may carry an offset from its
			// previous mission.
			if (m_Achievement != null) { m_Achievement.transform.localPosition = Vector3.zero; }
		}
		public void SetSelectActive(bool isActive) { if (m_Select != null) { m_Select.SetActive(isActive); } }

		private void SetProgressDisp(bool isDisp) { if (m_ProgressRoot != null) { m_ProgressRoot.SetActive(isDisp); } }
		private void SetProgressValue(int now, int end) {
			now = Mathf.Clamp(now, 0, end);
			if (m_ProgressNow != null) { m_ProgressNow.text = now.ToString(); }
			if (m_ProgressEnd != null) { m_ProgressEnd.text = end.ToString(); }
		}

		private void SetRemainTimeDisp(bool isDisp) { if (m_RemainTimeRoot != null) { m_RemainTimeRoot.SetActive(isDisp); } }

		private void SetRemainTime(long end_at) {
			if (m_RemainTime != null) { m_RemainTime.text = appUIUtil.ConvTimeRemainingToString(appNetworkUtil.GetElapsedTime(end_at), false); }
		}

		public void SetPos(Vector3 pos) { if (m_Trans != null) { m_Trans.localPosition = pos; } }
	}

	/// <summary>
	/// The detail pane for one mission: title, description, receive button and reward icons. The
	/// icon lists start with one template of each kind taken from the prefab and grow by cloning
	/// index 0 when a mission has more rewards.
	/// </summary>
	private class UIBody {
		private const string RECIEVE_MSG_KEY = "buttonGet";
		private const int TWEEN_OPEN = 20;
		private const int TWEEN_CLOSE = 21;
		private const int TWEEN_OPEN_QUICK = 25;
		private const int TWEEN_CLOSE_QUICK = 26;

		private UILabelExt m_Title = null;
		private UILabelExt m_Message = null;
		private UIButton m_Button = null;
		private UILabel m_BtnMessage = null;
		private UIGrid m_IconsGrid = null;
		private UIScrollView m_ScrollView = null;
		private appUiOpenCloseController m_OpenClose = null;
		private Data m_Data = null;

		// アイコン一時格納用
		private List<CharaIcon> m_CharaIcons = new List<CharaIcon>();
		private List<appUIItemIcon> m_ItemIcons = new List<appUIItemIcon>();

		/// <summary>
		/// Sets up the template icons, then rewinds and disables the open group's tweens so the
		/// pane begins in its pre-open pose.
		/// </summary>
		public UIBody(GameObject root) {
			m_Title = NGUIUtil.FindChildComponentAll<UILabelExt>(root, "Title", true);
			m_Message = NGUIUtil.FindChildComponentAll<UILabelExt>(root, "Message", true);
			GameObject btnRcv = NGUIUtil.FindChildAll(root, "Btn_Receive", true);
			if (btnRcv != null) {
				m_Button = btnRcv.GetComponent<UIButton>();
				m_BtnMessage = NGUIUtil.FindChildComponentAll<UILabel>(root, "Label", true);
			}

			// The templates get index 0 and so are renamed CharaIcon01 and ItemIcon01. With no
			// origin they stay where the prefab put them.
			appUICharaDataIcon dataIcon = SetupCharIcon(NGUIUtil.FindChildAll(root, "CharIcon", true), null, 0);
			appUILuckIcon luckIcon = SetupLuckIcon(NGUIUtil.FindChildAll(root, "Luck", true), null);

			CharaIcon charIcon = new CharaIcon();
			if (charIcon != null) {
				charIcon.dataIcon = dataIcon;
				charIcon.luckIcon = luckIcon;
				m_CharaIcons.Add(charIcon);
			}

			m_ItemIcons.Add(SetupItemIcon(NGUIUtil.FindChildAll(root, "ItemIcon", true), null, 0));

			m_OpenClose = new appUiOpenCloseController();
			m_OpenClose.Initialize(root);
			NGUITweenList.Group openCloseGroup = m_OpenClose.TweenList.GetGroup(TWEEN_OPEN);
			if (openCloseGroup != null && openCloseGroup.tweens != null) {
				foreach (UITweener tween in openCloseGroup.tweens) {
					tween.ResetToBeginning();
					tween.Sample(0f, false);
					tween.enabled = false;
				}
			}

			GameObject missionBase = NGUIUtil.FindChildAll(root, "MissonBase", true);
			if (missionBase != null) {
				m_IconsGrid = NGUIUtil.FindChildComponentAll<UIGrid>(missionBase, "Grid", true);
			}

			m_ScrollView = NGUIUtil.FindChildComponentAll<UIScrollView>(root, "ScrollView", true);
		}

		/// <summary>
		/// Each state reads as true when there is no controller, so the state machine's waits on
		/// IsOpened or IsClosed finish at once.
		/// </summary>
		public bool IsOpen { get { return m_OpenClose != null ? m_OpenClose.IsOpen : true; } }
		public bool IsClose { get { return m_OpenClose != null ? m_OpenClose.IsClose : true; } }
		public bool IsOpened { get { return m_OpenClose != null ? m_OpenClose.IsOpened : true; } }
		public bool IsClosed { get { return m_OpenClose != null ? m_OpenClose.IsClosed : true; } }
		public Data Data { get { return m_Data; } }

		public void Update() {
			if (m_CharaIcons != null) {
				foreach (CharaIcon icon in m_CharaIcons) {
					appUICharaDataIcon cIcon = icon.dataIcon;
					if (cIcon != null) {
						cIcon.Update();
					}
				}
			}
		}

		/// <summary>
		/// Starts the open tween only from the closed state, but always resets the scroll view, so
		/// a newly shown description starts at the top.
		/// </summary>
		public void Open(bool isQuick) {
			if (m_OpenClose != null && m_OpenClose.IsClose) {
				int state = isQuick ? TWEEN_OPEN_QUICK : TWEEN_OPEN;
				m_OpenClose.Open(state);
			}
			if (m_ScrollView != null) {
				m_ScrollView.ResetPosition();
			}
		}

		public void Close(bool isQuick) {
			if (m_OpenClose != null && m_OpenClose.IsOpen) {
				int state = isQuick ? TWEEN_CLOSE_QUICK : TWEEN_CLOSE;
				m_OpenClose.Close(state);
			}
		}

		/// <summary>
		/// data must not be null, since it is read before any check. m_Data is stored last;
		/// OnRecieve reads it to know which mission the button acts on, and Refresh reads it to
		/// reload the pane.
		/// </summary>
		public void SetData(Data data) {
			appAchievementParam.Data tmpMaster = data.master;
			appNetworkElement.DataAchievement tmpStatus = data.status;

			if (tmpMaster == null) { return; }

			appNetworkElement.DataItem[] rewards = tmpMaster.rewards;

			if (m_Title != null) { UILabelExtUtil.SetTagText(m_Title, data.title); }
			if (m_Message != null) { UILabelExtUtil.SetTagText(m_Message, data.desc); }

			if (m_Button != null) {
				// The button shows only when it is enabled: a cleared mission with its reward
				// unclaimed, or an OpenURL mission with no server status.

				bool isRecieve = false;
				string msg = string.Empty;
				// tmpStatus.id is the player's record id. Without one there is nothing to receive,
				// so only OpenURL missions show a button, and OnRecieve turns that press into
				// opening a URL.
				if (!appNetworkUtil.IsValidServerId(tmpStatus.id)) { // 未達成ならボタンの効果を切る
					// さらに、タイプによって判定
					isRecieve = tmpMaster.conditionType == appAchievementParam.Condition.OpenURL;
					// メッセージの切り替え
					string key = isRecieve ? "buttonChallenge" : "buttonRecieve";
					msg = appMessageParam.GetString(appMessageParam.Category.UI, "HomeTop", "Mission", key);

				} else {
					// A mission in state Received gets a hidden button.
					isRecieve = tmpStatus.state == appNetworkElement.DataAchievement.State.Achieved; // 達成した、報酬受け取り前ならtrue
					msg = appMessageParam.GetString(appMessageParam.Category.UI, "HomeTop", "Mission", "buttonRecieve");
				}
				m_Button.isEnabled = isRecieve;
				m_Button.gameObject.SetActive(isRecieve);

				if (m_BtnMessage != null) { m_BtnMessage.text = msg; }
			}

			SetupRewardItems(rewards);

			// 既読にする
			bool isChanged = false;
			// Read marks are kept in two lists chosen by whether a record exists, so a mission
			// read while unachieved shows NEW again once it is achieved. The player data is saved
			// only when a mark was really added.
			if (appNetworkUtil.IsValidServerId(data.status.achievement_id)) {
				// 達成済み
				isChanged = appPlayerPrefs.AddReadMissionInAchieved(data.Id);
			} else {
				// 未達
				isChanged = appPlayerPrefs.AddReadMissionInNotAchieved(data.Id);
			}
			if (isChanged) { appPlayerPrefs.SavePlayer(); }

			m_Data = data;
		}

		/// <summary>
		/// Every icon is deactivated first, so only icons for this mission's rewards show
		/// afterwards. Character rewards fill character slots in order and the listed item types
		/// fill item slots. Any other type gets no icon.
		/// </summary>
		private void SetupRewardItems(appNetworkElement.DataItem[] rewards) {
			foreach (CharaIcon icon in m_CharaIcons) {
				if (icon.dataIcon != null) { icon.dataIcon.Deactivate(); }
				if (icon.luckIcon != null) { icon.luckIcon.Deactivate(); }
			}

			foreach (appUIItemIcon icon in m_ItemIcons) {
				if (icon != null) { icon.Deactivate(); }
			}

			if (rewards == null) { return; }

			int charaIndex = 0;
			int itemIndex = 0;

			// charaIndex and itemIndex count separately. Rewards {item, chara, item} fill
			// ItemIcon01, CharaIcon01 and ItemIcon02.
			foreach (appNetworkElement.DataItem reward in rewards) {
				switch (reward.item_type) {

					case (int)appCommonParam.ItemType.CHARA: // キャラカードの対応
						if (m_CharaIcons.Count <= charaIndex) {
							CharaIcon origIcon = new CharaIcon();
							if (origIcon != null && m_CharaIcons.Count > 0) {
								origIcon.dataIcon = SetupCharIcon(GameObject.Instantiate(m_CharaIcons[0].dataIcon.rootObject), m_CharaIcons[0].dataIcon.rootObject, m_CharaIcons.Count);
								origIcon.luckIcon = SetupLuckIcon(GameObject.Instantiate(m_CharaIcons[0].luckIcon.Root), m_CharaIcons[0].luckIcon.Root);
							}
							m_CharaIcons.Add(origIcon);
						}

						if (charaIndex < m_CharaIcons.Count) {
							CharaIcon targetIcon = m_CharaIcons[charaIndex];
							if (targetIcon != null) {
								appUICharaDataIcon charIcon = targetIcon.dataIcon;
								if (charIcon != null) {
									charIcon.Activate();
									charIcon.SetCharaParamId(reward.item_id, true);
									charIcon.SetLevel(1);
								}

								appUILuckIcon luckIcon = targetIcon.luckIcon;
								if (luckIcon != null) {
									luckIcon.Activete();
									luckIcon.SetLuckValue(1, 0, 0);
								}
							}
						}

						charaIndex++;
						break;

					case (int)appCommonParam.ItemType.MONEY:
					case (int)appCommonParam.ItemType.COIN:
					case (int)appCommonParam.ItemType.BUILDUP:
					case (int)appCommonParam.ItemType.EVOLUTION:
					case (int)appCommonParam.ItemType.QUEST_TICKET:
					case (int)appCommonParam.ItemType.FRIEND_POINT:
						// A missing slot is cloned from the template at index 0 and named by the
						// current count. With one template, a third item reward needs two clones
						// named ItemIcon02 and ItemIcon03.
						if (m_ItemIcons.Count <= itemIndex) {
							appUIItemIcon origIcon = SetupItemIcon(GameObject.Instantiate(m_ItemIcons[0].Root), m_ItemIcons[0].Root, m_ItemIcons.Count);
							if (origIcon != null) { m_ItemIcons.Add(origIcon); }
						}

						if (itemIndex < m_ItemIcons.Count) {
							appUIItemIcon targetIcon = m_ItemIcons[itemIndex];
							if (targetIcon != null) {
								targetIcon.Activate();
								targetIcon.SetItemData(reward);
								targetIcon.SetNum(reward.cnt);
							}
						}

						itemIndex++;
						break;
				}
			}

			// Grid children are put in name order before Reposition. The zero-padded names keep
			// numeric order up to 99, and every CharaIcon name sorts before every ItemIcon name,
			// so character rewards come first.
			if (m_IconsGrid != null) {
				List<Transform> iconList = new List<Transform>();
				for (int i = 0; i < m_IconsGrid.transform.childCount; i++) {
					iconList.Add(m_IconsGrid.transform.GetChild(i));
				}
				iconList.Sort(delegate(Transform a, Transform b) {
					return string.Compare(a.name, b.name);
				});

				for (int i = 0; i < iconList.Count; i++) {
					iconList[i].SetSiblingIndex(i);
				}

				m_IconsGrid.Reposition();
			}
		}

		/// <summary>
		/// Configures the icon's child object names and renames obj with a two-digit 1-based
		/// number. When origin is given, the clone is placed under origin's parent with origin's
		/// local position, scale and rotation.
		/// </summary>
		private appUICharaDataIcon SetupCharIcon(GameObject obj, GameObject origin, int index) {
			appUICharaDataIcon icon = new appUICharaDataIcon(obj, appUICharaDataIcon.IconType.LIST);
			if (icon != null) {
				appUICharaIcon charaIcon = icon.charaIcon;
				if (charaIcon != null) {
					charaIcon.SetIconObjects("Char", "BG", "Attribute", "Weapon", "LightBG", "Frame", "FrameRainbow", string.Empty);
				}
				icon.SetLevelLabel("LvLabel");
				icon.SetLvMaxObject("Max");
				icon.SetLvMaxWithTas("MaxRainbow");
				icon.ChangeDispType(appUICharaDataIcon.DispType.LEVEL);
			}

			if (obj != null) {
				obj.transform.name = "CharaIcon" + (index + 1).ToString("00");

				if (origin != null) {
					obj.transform.parent = origin.transform.parent;
					obj.transform.localPosition = origin.transform.localPosition;
					obj.transform.localScale = origin.transform.localScale;
					obj.transform.localRotation = origin.transform.localRotation;
				}
			}

			return icon;
		}

		/// <summary>
		/// Same placement as SetupCharIcon, but the object keeps its name.
		/// </summary>
		private appUILuckIcon SetupLuckIcon(GameObject obj, GameObject origin) {
			appUILuckIcon icon = new appUILuckIcon(obj, false);
			if (icon != null) {
				icon.SetBack("LuckSprite");
				icon.SetBackMax("LuckMaxSprite");
				icon.SetLuckLabel("LuckLabel");
				icon.SetLuckMax("LuckMax");
				icon.SetExtLuckLabel("ExtLuck");
			}

			if (obj != null && origin != null) {
				obj.transform.parent = origin.transform.parent;
				obj.transform.localPosition = origin.transform.localPosition;
				obj.transform.localScale = origin.transform.localScale;
				obj.transform.localRotation = origin.transform.localRotation;
			}

			return icon;
		}

		private appUIItemIcon SetupItemIcon(GameObject obj, GameObject origin, int index) {
			appUIItemIcon icon = new appUIItemIcon(obj);
			if (icon != null) {
				icon.SetMainSprite("Item");
				icon.SetNumLabel("Num");
				icon.SetNumPrefix("x ");
			}

			if (obj != null) {
				obj.transform.name = "ItemIcon" + (index + 1).ToString("00");

				if (origin != null) {
					obj.transform.parent = origin.transform.parent;
					obj.transform.localPosition = origin.transform.localPosition;
					obj.transform.localScale = origin.transform.localScale;
					obj.transform.localRotation = origin.transform.localRotation;
				}
			}

			return icon;
		}

		/// <summary>
		/// Builds a description from the "Achievement/Desc" message for the master's messageKey,
		/// with tags filled according to the condition type. It returns an empty string for null
		/// data, a missing master, or no rewards at all.
		/// </summary>
		private string GetMessageText(Data data, appNetworkElement.DataItem[] rewards) {
			if (data == null) { return string.Empty; }
			if (rewards == null || rewards.Length <= 0) { return string.Empty; }

			appAchievementParam.Data tmpMaster = data.master;
			if (tmpMaster == null) { return string.Empty; }

			string msgText = appMessageParam.GetString(appMessageParam.Category.UI, "Achievement", "Desc", tmpMaster.messageKey);

			// For QuestClear, conditionValues[0] is a quest id: "<quest1>" becomes the stage name,
			// a space and the quest name, and "<mode1>" becomes prefix plus category name for
			// NORMAL or HARD only. conditionValues[1] fills "<n1>".
			switch (tmpMaster.conditionType) {
				case appAchievementParam.Condition.QuestClear:
					
					int[] values = tmpMaster.conditionValues;
					if (values != null) {
						if (values.Length > 0) {
							int id = values[0];
							// ここにクエストのIDが入る
							appStageParam.QuestData qData = appStageParam.GetQuestData(id.ToString());
							appStageParam.Data sData = qData != null ? appStageParam.GetData((int)qData.GetStageId()) : null;
							string questName = string.Empty;
							string modeName = string.Empty;
							if (sData != null) {
								questName += (sData.GetName() + " ");
							}
							if (qData != null) {
								questName += qData.GetName();
								appCommonParam.StageCategory modeCategory = sData.GetCategory();
								switch (modeCategory) {
									case appCommonParam.StageCategory.NORMAL:
									case appCommonParam.StageCategory.HARD:
										string prefix = appMessageParam.GetString(appMessageParam.Category.UI, "Achievement", "Suport", "mode_prefix");
										string mode = appMessageParam.GetString(appMessageParam.Category.UI, "HomeTop", "StageCategory", modeCategory.ToString());
										modeName = prefix + mode;
										break;
								}
							}
							msgText = msgText.Replace("<quest1>", questName);
							msgText = msgText.Replace("<mode1>", modeName);
						}
						if (values.Length > 1) {
							int count = values[1];
							msgText = msgText.Replace("<n1>", count.ToString());
						}
					}

					string tmpReward = string.Empty;
					string tmpRewardMsg = appMessageParam.GetString(appMessageParam.Category.UI, "Achievement", "Suport", "reward");
					for(int i = 0; rewards != null && i < rewards.Length; i ++) {
						string rewardMsg = tmpRewardMsg;
						string itemName = GetItemName(rewards[i], true);
						string itemSuff = appMessageParam.GetString(appMessageParam.Category.UI, "Common", "Suffix", ((appCommonParam.ItemType)rewards[i].item_type).ToString());

						rewardMsg = rewardMsg.Replace("<item>", itemName);
						rewardMsg = rewardMsg.Replace("<item_n>", rewards[i].cnt.ToString());
						rewardMsg = rewardMsg.Replace("<suffix>", itemSuff);
						tmpReward += (rewardMsg + "\n");
					}

					msgText = msgText.Replace("<reward>", tmpReward);
					break;
				case appAchievementParam.Condition.MultiQuestClear:
					int[] multiValues = tmpMaster.conditionValues;
					for(int i = 0; multiValues != null && i < multiValues.Length; i ++) {
						msgText = msgText.Replace("<n" + (i + 1).ToString() + ">", multiValues[i].ToString());
					}

					string tmpMultiReward = string.Empty;
					string tmpMultiRewardMsg = appMessageParam.GetString(appMessageParam.Category.UI, "Achievement", "Suport", "reward");
					for(int i = 0; rewards != null && i < rewards.Length; i ++) {
						string rewardMsg = tmpMultiRewardMsg;
						string itemName = GetItemName(rewards[i], true);
						string itemSuff = appMessageParam.GetString(appMessageParam.Category.UI, "Common", "Suffix", ((appCommonParam.ItemType)rewards[i].item_type).ToString());

						rewardMsg = rewardMsg.Replace("<item>", itemName);
						rewardMsg = rewardMsg.Replace("<item_n>", rewards[i].cnt.ToString());
						rewardMsg = rewardMsg.Replace("<suffix>", itemSuff);
						tmpMultiReward += (rewardMsg + "\n");
					}

					msgText = msgText.Replace("<reward>", tmpMultiReward);
					break;

				// For these two conditions, value 0 fills "<rare1>" and value 1 fills "<n1>".
				case appAchievementParam.Condition.AttainUnitLevelMax:
				case appAchievementParam.Condition.EvolveUnit:
					int[] unitValue = tmpMaster.conditionValues;
					if(unitValue != null) {
						if(unitValue.Length > 0) {
							int rarity = unitValue[0];
							msgText = msgText.Replace("<rare1>", rarity.ToString());
						}
						if(unitValue.Length > 1) {
							int level = unitValue[1];
							msgText = msgText.Replace("<n1>", level.ToString());
						}
					}
					break;

				default:
					int[] defValues = tmpMaster.conditionValues;
					for (int i = 0; defValues != null && i < defValues.Length; i++) {
						msgText = msgText.Replace("<n" + (i + 1).ToString() + ">", defValues[i].ToString());
					}
					break;
			}

			// Per-reward tags are filled after every case, so any of these templates can also use
			// "<item1>", "<item1_n>" and "<suffix1>".
			for (int i = 0; rewards != null && i < rewards.Length; i++) {
				string itemName = GetItemName(rewards[i], true);
				string itemSuff = appMessageParam.GetString(appMessageParam.Category.UI, "Common", "Suffix", ((appCommonParam.ItemType)rewards[i].item_type).ToString());

				msgText = msgText.Replace("<item" + (i + 1).ToString() + ">", itemName);
				msgText = msgText.Replace("<item" + (i + 1).ToString() + "_n>", rewards[i].cnt.ToString());
				msgText = msgText.Replace("<suffix" + (i + 1).ToString() + ">", itemSuff);
			}

			return msgText;
		}

		/// <summary>
		/// One character reward slot: the card icon and its luck badge, used and cloned as a pair.
		/// </summary>
		private class CharaIcon {
			public appUICharaDataIcon dataIcon = null;
			public appUILuckIcon luckIcon = null;
		}
	}


	/// <summary>
	/// ACTIVE lists visible missions not yet received, and RECIEVED lists the player's records in
	/// state Received.
	/// </summary>
	private enum ViewMode {
		ACTIVE,
		RECIEVED,
	}

	/// <summary>
	/// This also bounds the loop in BindEvent, so buttons for rows beyond it get no SELECT handler.
	/// </summary>
	private const int ITEM_MAX = 7; //< 表示するアイテム数

	private appUIButtonContainer m_BtnContainer = null;
	private appUiOpenCloseController m_OpenClose = null;
	private UIMission m_UI = null;

	/// <summary>
	/// Chooses which data set GetDispDatas builds. Only the mode-change states and the achieve
	/// success handler change it.
	/// </summary>
	private ViewMode m_Mode = ViewMode.ACTIVE;
	private List<Data> m_Datas = new List<Data>();

	/// <summary>
	/// The mission highlighted in the list. ListUpdate uses it to highlight a row that scrolls back
	/// into view.
	/// </summary>
	private int m_SelectedId = 0;
	/// <summary>
	/// The mission the body should show after bodyClose. StateBodyClose_Main goes on to bodyOpen
	/// only when it is a valid server id, and StateBodyOpen_Begin sets it back to 0 once it has
	/// been shown.
	/// </summary>
	private int m_NewOpenId = 0;

	/// <summary>
	/// Set by OnRecieve for URL missions and sent by callAPI when the view becomes active again. It
	/// is cleared only when the achieve request succeeds.
	/// </summary>
	private int m_AchieveId = 0; // アチーブメント系の送信用

	/// <summary>
	/// Ids of the missions that currently own an active row, kept sorted and without duplicates.
	/// ListUpdate compares it with the on-screen test to find rows to recycle.
	/// </summary>
	private List<int> m_VisibleList = new List<int>();

	/// <summary>
	/// Set after a receive when a next mission exists. It makes the body states also close the
	/// list, rebuild it and reopen it with the quick tweens.
	/// </summary>
	private bool m_IsRefreshWithList = false; //< 一覧を変更する

	/// <summary>
	/// Index in m_Datas of the last selected mission. OnRecieveSuccess uses it to choose which
	/// mission to open next. It is -1 when nothing has been selected or the id was not found.
	/// </summary>
	private int m_CurrentIndex = -1; //< 現在選択しているインデックス

	private static readonly string RESOURCE_PATH = "Prefabs/UI/Home/Panel_MissionHome.prefab";
    /// <summary>
    /// A shared reward line template for Data tag substitution. It is filled in Initialize because
    /// Data has no message context of its own.
    /// </summary>
    public static string m_RewardMsgTmp = string.Empty;

	public appHomeMissionView(string id) : base(id) {
	}

	/// <summary>
	/// Registers the touch handlers and the extra states. Only callAPI has an end step, which
	/// reloads the data once a request finishes.
	/// </summary>
	public override void Initialize(sysViewController controller) {
		base.Initialize(controller);

		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess(0, TouchEvent.RETURN, OnTouchReturn);
		touchEvent.SetProcess(0, TouchEvent.SELECT, OnSelect);
		touchEvent.SetProcess(0, TouchEvent.RECIEVE, OnRecieve);
		touchEvent.SetProcess(0, TouchEvent.MODE_CHANGE, OnModeChange);

		m_State.AddState("bodyOpen", new sysStateMachine.StateMethod(StateBodyOpen_Begin), new sysStateMachine.StateMethod(StateBodyOpen_Main), null);
		m_State.AddState("bodyClose", new sysStateMachine.StateMethod(StateBodyClose_Begin), new sysStateMachine.StateMethod(StateBodyClose_Main), null);

		m_State.AddState("activeOpen", new sysStateMachine.StateMethod(StateActiveOpen_Begin), new sysStateMachine.StateMethod(StateActiveOpen_Main), null);
		m_State.AddState("activeClose", new sysStateMachine.StateMethod(StateActiveClose_Begin), new sysStateMachine.StateMethod(StateActiveClose_Main), null);

		m_State.AddState("recievedOpen", new sysStateMachine.StateMethod(StateRecievedOpen_Begin), new sysStateMachine.StateMethod(StateReciecedOpen_Main), null);
		m_State.AddState("recievedClose", new sysStateMachine.StateMethod(StateRecievedClose_Begin), new sysStateMachine.StateMethod(StateRecievedClose_Main), null);

		m_State.AddState("callAPI", new sysStateMachine.StateMethod(StateCallAPI_Begin), new sysStateMachine.StateMethod(StateCallAPI_Main), new sysStateMachine.StateMethod(StateCallAPI_End));
		m_RewardMsgTmp = appMessageParam.GetString(appMessageParam.Category.UI, "Achievement", "Suport", "reward");
    }

	/// <summary>
	/// The order matters. Data comes first because the UIMission constructor opens or closes the
	/// list by its count, the rows must be cloned before UIMission looks them up by name, and
	/// buttons can only be bound once the clones exist.
	/// </summary>
	private void Setup() {
		m_Datas = GetDispDatas(appPlayerPrefs.achievement, m_Mode);

		CreateClone();

		ObjectsSetup();

		BindEvent();
    }

	/// <summary>
	/// Renames the prefab's single row "Misson" to Mission01 and duplicates it ITEM_MAX times under
	/// the same parent. Each clone is named by its index and set one unit lower than the one
	/// before, but ListUpdate moves every row it uses with SetPos.
	/// </summary>
	private void CreateClone() {
		GameObject misson01 = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Misson", true);
		if (misson01 != null) {
			misson01.name = "Mission01";
			GameObject[] clones = appUIUtil.DuplicateObject(misson01, ITEM_MAX);
			for (int i = 0; clones != null && i < clones.Length; i++) {
				clones[i].name = "Mission" + (i + 1).ToString("00");
				clones[i].transform.parent = misson01.transform.parent;
				clones[i].transform.localPosition = Vector3.zero + Vector3.down * i;
				clones[i].transform.localScale = Vector3.one;
				clones[i].transform.localRotation = Quaternion.identity;
			}
		}
	}

	/// <summary>
	/// Builds the UIMission wrapper and sets the mode label to match m_Mode.
	/// </summary>
	private void ObjectsSetup() {
		m_UI = new UIMission(m_BtnContainer.RootObject, m_Datas, ITEM_MAX);
		if (m_UI != null) { m_UI.SetMode(m_Mode); }

		UIScrollViewExt scrollView = m_UI.ScrollView;
		if (scrollView != null) {
			// Each drag runs ListUpdate, which is what recycles rows while the list scrolls.
			scrollView.onDrag = delegate() {
				ListUpdate(m_Datas);
			};
		}

		// Asks every grid to lay out, including grids on inactive objects and the grid UIMission
		// switched off.
		UIGrid[] grids = m_BtnContainer.RootObject.GetComponentsInChildren<UIGrid>(true);
		if (grids != null) {
			foreach (UIGrid grid in grids) {
				grid.Reposition();
			}
		}
	}

	/// <summary>
	/// The close, return, receive and mode-change buttons are bound by name. Each row button stores
	/// its pool index as "itemId", which OnSelect reads back.
	/// </summary>
	private void BindEvent() {
		m_BtnContainer.BindButtonToEvent("Close", TouchEvent.RETURN);
		m_BtnContainer.BindButtonToEvent("Btn_Return", TouchEvent.RETURN);
		m_BtnContainer.BindButtonToEvent("Btn_Receive", TouchEvent.RECIEVE);
		m_BtnContainer.BindButtonToEvent("Btn_ToCompletion", TouchEvent.MODE_CHANGE);

		for (int i = 0; i < ITEM_MAX; i++) {
			UIButton itemButton = NGUIUtil.FindChildComponentAll<UIButton>(m_BtnContainer.RootObject, "Mission" + (i + 1).ToString("00"), true);
			if (itemButton == null) { continue; }

			UIButtonViewMessage btnVM = m_BtnContainer.BindButtonToEvent(itemButton, TouchEvent.SELECT);
			if (btnVM != null) {
				btnVM.values.SetField("itemId", i);
			}
		}
	}

	public override void Release() {
		if (m_BtnContainer != null) {
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}

		base.Release();
	}

	/// <summary>
	/// Keeps rows on screen in step with datas. For every entry it works out the cell position and
	/// tests visibility. A newly visible entry takes the first free row, and an entry that leaves
	/// the view gives its row back. Entries that stay visible are only moved, and entries that stay
	/// hidden are left alone.
	/// </summary>
	private void ListUpdate(List<Data> datas) {
		if (m_UI == null) { return; }

		appUIScrollLoopView scrollLoop = m_UI.ScrollLoop;
		UIGrid grid = m_UI.ScrollGrid;

		if (scrollLoop == null || grid == null) { return; }

		// With no data the scroll area shrinks to zero, the empty label appears and the list
		// closes.
		if (datas == null || datas.Count <= 0) {
			if (!scrollLoop.IsEqualSize(Vector2.zero)) { scrollLoop.ResizeBackWidget(Vector2.zero); }
			m_UI.EmptyOpen(m_Mode);
			m_UI.ListClose(false);
			return;
		}

		m_UI.EmptyClose();

		Vector3 itemPos = Vector3.zero;
		Vector3 gridPos = grid.transform.localPosition;
		Vector3 itemSize = new Vector3(grid.cellWidth, grid.cellHeight, 0f);
		// Positions are relative to the grid, and the grid's own offset is added only for the
		// visibility test. In a vertical grid with cell height 100, entry 3 sits at (0, -300).
		for (int i = 0; i < datas.Count; i++) {
			itemPos = GetPosInGrid(i, grid, 0);
			bool onDraw = scrollLoop.IsVisible(itemPos + gridPos, itemSize*2f);
			bool isExistList = (m_VisibleList.FindIndex(o => o == datas[i].Id) >= 0);

			// When visibility and m_VisibleList agree, a visible entry only has its row moved.
			// That keeps rows aligned if the data order has changed.
			if (onDraw == isExistList) {
				if (onDraw) {
					UIItem item = m_UI.GetItemInActive(datas[i].Id);
					if (item != null) { item.SetPos(itemPos); }
				}
			} else {
				if (onDraw) {
					// With no free row the entry is skipped. It is not added to m_VisibleList, so
					// a later call, for example on the next drag, tries again.
					if (m_UI.DisableItems.Count <= 0) { continue; }
					UIItem activeItem = m_UI.DisableItems[0];
					if (activeItem == null) { continue; }

					activeItem.SetItemData(datas[i]);
					activeItem.SetActive(true);
					activeItem.SetPos(itemPos);
					activeItem.SetSelectActive(datas[i].Id == m_SelectedId);
					m_UI.ActivateItem(activeItem);

					AddVisibleList(datas[i].Id);
				} else {
					// An entry that has scrolled out gives its row back to the pool and leaves
					// m_VisibleList.
					UIItem tmpItem = m_UI.GetItemInActive(datas[i].Id);
					if (tmpItem == null) { continue; }

					tmpItem.SetItemData(null);
					m_UI.DisableItem(tmpItem);

					RemoveVisibleList(datas[i].Id);
				}
			}
		}

		// The back widget is sized for all entries, not only the pooled rows, so the scroll range
		// covers the whole list.
		Vector2 newSize = GetBackWidgetSize(datas.Count, grid);
		if (!scrollLoop.IsEqualSize(newSize)) { scrollLoop.ResizeBackWidget(newSize); }
	}

	/// <summary>
	/// Queues the panel prefab load under this view's id. StateLoad_End takes the finished request
	/// back under the same id.
	/// </summary>
	protected override void StateLoad_Begin(sysStateMachine state) {
		m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, RESOURCE_PATH));
	}

	/// <summary>
	/// Builds the button container from the loaded prefab and the panel's open/close controller,
	/// then runs Setup. Nothing happens here if the request is missing.
	/// </summary>
	protected override void StateLoad_End(sysStateMachine state) {
		sysAssetLoader.RequestInfo request = m_Requests.Get(GetId());
		if (request != null) {
			m_BtnContainer = appUIUtil.SetupButtonContainer(request, GetId());

			m_OpenClose = new appUiOpenCloseController();
			m_OpenClose.Initialize(m_BtnContainer.RootObject);

			Setup();

			// Rewinds the open group and disables its tweens, so the panel stays in its pre-open
			// pose during the short wait in StateOpen_Main.
			NGUITweenList.Group group = m_OpenClose.TweenList.GetGroup((int)AnimeState.OPEN);
			if (group != null && group.tweens != null) {
				foreach (UITweener tween in group.tweens) {
					tween.ResetToBeginning();
					tween.Sample(0f, false);
					tween.enabled = false;
				}
			}
		}
	}

	protected override void StateOpen_Begin(sysStateMachine state) { }

	/// <summary>
	/// The steps are a short wait, then starting the open and filling the body and list, then
	/// waiting for the open tween.
	/// </summary>
	protected override void StateOpen_Main(sysStateMachine state) {
		switch (state.proc) {
			// Waits until the state has run for more than 0.2 seconds.
			case 0:
				if (state.time > 0.2f) { state.proc = 10; }
				break;

			// Unless ListUpdate has already run, no row is active here, so the highlight and the
			// row's content come from the ListUpdate call below. That call runs after Body.SetData
			// has marked the first mission read.
			case 10:
				m_OpenClose.Open();
				if (m_UI != null) {
					if (m_Datas.Count > 0) {
						int id = m_Datas[0].Id;
						m_UI.SelectFromId(id);
						m_SelectedId = id;

						if (m_UI.Body != null) {
							m_UI.Body.SetData(m_Datas[0]);
							m_UI.Body.Open(false);
							UIItem itemChild = m_UI.GetItemInActive(id);
							if (itemChild != null) {
								itemChild.SetItemData(m_Datas[0]);
							}
						}

						ListUpdate(m_Datas);
					} else {
						m_UI.EmptyOpen(m_Mode);
					}
				}
				state.proc = 20;
				break;

			// Setting proc to 100 means this switch does nothing more while the state change is
			// pending.
			case 20:
				if (m_OpenClose.IsOpened) {
					state.RequestState("main");
					state.proc = 100;
				}
				break;
		}
	}

	protected override void StateOpen_End(sysStateMachine state) {
		m_OpenEnd = true;
	}

	protected override void StateClose_Begin(sysStateMachine state) {
		m_OpenClose.Close();
	}

	protected override void StateClose_Main(sysStateMachine state) {
		if (m_OpenClose.IsClosed) {
			state.RequestState("idle");
		}
	}

	protected override void StateClose_End(sysStateMachine state) {
		m_CloseEnd = true;
	}

	/// <summary>
	/// Ticks row text scrolling and body icons only while in main, bodyOpen and the states that
	/// call Update.
	/// </summary>
	protected override void StateMain_Main(sysStateMachine state) {
		if (m_UI != null) { m_UI.Update(sysTimerManager.DeltaTime); }
	}

	/// <summary>
	/// After a receive that left a next mission, and only once the list has closed, every row is
	/// freed and the list is rebuilt, clamped to the scroll bounds and reopened quickly with the
	/// new mission highlighted.
	/// </summary>
	private void StateBodyOpen_Begin(sysStateMachine state) {
		if (m_IsRefreshWithList && m_UI.IsListClosed()) {
			m_UI.DisableAllItem();
			m_VisibleList.Clear();

			ListUpdate(m_Datas);
			m_UI.RestrictWithinBounds();
			m_UI.ListOpen(true);
			m_UI.SelectFromId(m_NewOpenId);
			m_SelectedId = m_NewOpenId;
		}

		// The body is refilled only from the closed state. If m_NewOpenId is not in m_Datas, the
		// body reopens with its previous content and the id stays set.
		UIBody body = m_UI != null ? m_UI.Body : null;
		if (body != null && body.IsClosed) {
			Data open = m_Datas.Find(o => o.Id == m_NewOpenId);
			if (open != null) {
				body.SetData(open);
				UIItem itemChild = m_UI.GetItemInActive(open.Id);
				if (itemChild != null) {
					itemChild.SetItemData(open);
				}
				m_NewOpenId = 0;
			}
			body.Open(m_IsRefreshWithList);
		}
		m_IsRefreshWithList = false;
	}

	/// <summary>
	/// Moves to main once the body has opened, and keeps ticking the rows in the meantime.
	/// </summary>
	private void StateBodyOpen_Main(sysStateMachine state) {
		UIBody body = m_UI != null ? m_UI.Body : null;
		if (body == null || body.IsOpened) {
			state.RequestState("main");
		}
		if (m_UI != null) { m_UI.Update(sysTimerManager.DeltaTime); }
	}

	/// <summary>
	/// Entered from OnSelect and OnRecieveSuccess. Because the flag also closes the list quickly
	/// here, StateBodyOpen_Begin can rebuild it.
	/// </summary>
	private void StateBodyClose_Begin(sysStateMachine state) {
		// 詳細が開いていたら閉じる
		UIBody body = m_UI != null ? m_UI.Body : null;
		if (body != null && body.IsOpened) {
			body.Close(m_IsRefreshWithList);
		}

		if (m_IsRefreshWithList) {
			m_UI.ListClose(true);
		}
	}

	/// <summary>
	/// Waits for the body to close. StateBodyOpen_Begin checks IsListClosed itself, because the
	/// list's close tween is not waited on here.
	/// </summary>
	private void StateBodyClose_Main(sysStateMachine state) {
		UIBody body = m_UI != null ? m_UI.Body : null;
		if (body == null || body.IsClosed) {
			// A selection of a row that showed no mission, or a receive that left nothing, gives
			// an invalid id and goes straight back to main.
			string key = appNetworkUtil.IsValidServerId(m_NewOpenId)? "bodyOpen" : "main";
			state.RequestState(key);
		}
	}

	/// <summary>
	/// The second half of switching to ACTIVE. It reloads the data, goes back to the top of the
	/// scroll, updates the toggle label and rebuilds the rows. Then it opens the list and the body
	/// on the first mission, or shows the empty label.
	/// </summary>
	private void StateActiveOpen_Begin(sysStateMachine state) {
		m_Mode = ViewMode.ACTIVE;
		m_Datas = GetDispDatas(appPlayerPrefs.achievement, m_Mode);
		m_UI.ScrollReset();
		m_UI.SetMode(m_Mode);
		Refresh(m_Datas);
		
		if (m_Datas.Count > 0) {
			m_UI.ListOpen(false);
			if (m_UI.Body != null) {
				m_UI.Body.SetData(m_Datas[0]);
				m_UI.Body.Open(false);
				int id = m_Datas[0].Id;
				m_UI.SelectFromId(id);
				UIItem item = m_UI.GetItemInActive(id);
				if (item != null) { item.SetItemData(m_Datas[0]); }
			}
		} else {
			m_UI.EmptyOpen(m_Mode);
		}
	}

	/// <summary>
	/// Moves on when the body has opened, or at once when there is nothing to show, and restores
	/// the input that the close state disabled.
	/// </summary>
	private void StateActiveOpen_Main(sysStateMachine state) {
		UIBody tmpBody = m_UI != null ? m_UI.Body : null;
		if (tmpBody == null || tmpBody.IsOpened || m_Datas.Count <= 0) {
			m_State.RequestState("main");
			OnInputEnable();
		}
	}

	/// <summary>
	/// The first half of a mode switch. It closes the body, list and empty label, and input stays
	/// off until the next open state finishes.
	/// </summary>
	private void StateActiveClose_Begin(sysStateMachine state) {
		UIBody tmpBody = m_UI != null ? m_UI.Body : null;
		if (tmpBody != null && tmpBody.IsOpened) {
			tmpBody.Close(false);
		}

		m_UI.ListClose(false);
		m_UI.EmptyClose();

		OnInputDisable();
	}

	/// <summary>
	/// The next state is recievedOpen, so activeClose is followed by recievedOpen and recievedClose
	/// by activeOpen.
	/// </summary>
	private void StateActiveClose_Main(sysStateMachine state) {
		UIBody tmpBody = m_UI != null ? m_UI.Body : null;
		if (tmpBody == null || tmpBody.IsClosed) {
			m_State.RequestState("recievedOpen"); // モード切替
		}
	}

	/// <summary>
	/// Mirrors StateActiveOpen_Begin for received missions.
	/// </summary>
	private void StateRecievedOpen_Begin(sysStateMachine state) {
		m_Mode = ViewMode.RECIEVED;
		m_Datas = GetDispDatas(appPlayerPrefs.achievement, m_Mode);
		m_UI.ScrollReset();
		m_UI.SetMode(m_Mode);
		Refresh(m_Datas);
		if (m_Datas.Count > 0) {
			m_UI.ListOpen(false);
			if (m_UI.Body != null) {
				m_UI.Body.SetData(m_Datas[0]);
				m_UI.Body.Open(false);
				int id = m_Datas[0].Id;
				m_UI.SelectFromId(id);
				UIItem item = m_UI.GetItemInActive(id);
				if (item != null) { item.SetItemData(m_Datas[0]); }
			}
		} else {
			m_UI.EmptyOpen(m_Mode);
		}
	}

	private void StateReciecedOpen_Main(sysStateMachine state) {
		UIBody tmpBody = m_UI != null ? m_UI.Body : null;
		if (tmpBody == null || tmpBody.IsOpened || m_Datas.Count <= 0) {
			m_State.RequestState("main");
			OnInputEnable();
		}
	}

	private void StateRecievedClose_Begin(sysStateMachine state) {
		UIBody tmpBody = m_UI != null ? m_UI.Body : null;
		if (tmpBody != null && tmpBody.IsOpened) {
			tmpBody.Close(false);
		}

		m_UI.ListClose(false);
		m_UI.EmptyClose();

		OnInputDisable();
	}

	private void StateRecievedClose_Main(sysStateMachine state) {
		UIBody tmpBody = m_UI != null ? m_UI.Body : null;
		if (tmpBody == null || tmpBody.IsClosed) {
			m_State.RequestState("activeOpen"); // モード切替
		}
	}

	/// <summary>
	/// Reports a URL mission as achieved. Without a valid m_AchieveId it goes straight back to
	/// main. Otherwise it sends the request with the loading overlay up and input off.
	/// </summary>
	private void StateCallAPI_Begin(sysStateMachine state) {
		if (!appNetworkUtil.IsValidServerId(m_AchieveId)) { state.RequestState("main"); return; }

		appNetElm_AchievementAchieve.Request param = new appNetElm_AchievementAchieve.Request();
		if (param == null) { state.RequestState("main"); return; }
		param.achievement_id = m_AchieveId;

		appNetElm_AchievementAchieve challenge = new appNetElm_AchievementAchieve(param);
		if (challenge != null) {
			if (!NGUILoading.HasInstance()) { NGUILoading.Create(); }
			OnInputDisable();
			challenge.OnSuccess = OnAchievementAchieveSuccess;
			challenge.OnErrBegin = OnAchievementAchieveErrorBegin;
			challenge.OnError = OnAchievementAchieveError;
			appNetwork.instance.RequestAdd(challenge);
		} else {
			state.RequestState("main"); 
		}
	}

	/// <summary>
	/// Left empty on purpose: the request callbacks move the state back to main.
	/// </summary>
	private void StateCallAPI_Main(sysStateMachine state) { }

	/// <summary>
	/// Runs on leaving callAPI by any route. It reloads the current mode's data and rebuilds the
	/// list and body, re-enables input and removes the overlay.
	/// </summary>
	private void StateCallAPI_End(sysStateMachine state) {
		m_Datas = GetDispDatas(appPlayerPrefs.achievement, m_Mode);
		Refresh(m_Datas);

		OnInputEnable();
		if (NGUILoading.HasInstance()) { NGUILoading.Destroy(); }
	}

	/// <summary>
	/// When this view becomes active again with a pending m_AchieveId from OnRecieve, it starts
	/// callAPI to report the URL mission.
	/// </summary>
	public override void OnActiveEnable() {
		base.OnActiveEnable();

		if (appNetworkUtil.IsValidServerId(m_AchieveId)) {
			m_State.RequestState("callAPI");
		}
	}

	protected override bool OnTouchReturn(sysEventController.Message msg) {
		appSoundManager.instance.PlaySE("btnBack");
		return base.OnTouchReturn(msg);
	}

	/// <summary>
	/// Works only in main and always returns false. It turns the pressed row's pool index into a
	/// mission id, requests bodyClose, and records that id for bodyOpen, the highlight and
	/// m_CurrentIndex.
	/// </summary>
	private bool OnSelect(sysEventController.Message msg) {
		if (m_State.GetCurrentStateName() != "main") { return false; }

		sysValue selectValue = null;
		if (msg.valueList.TryGetField("itemId", out selectValue)) {
			int itemId = selectValue.v_int;
			if (m_UI != null) {
				int id = m_UI.SelectFromItemId(itemId);
				m_State.RequestState("bodyClose");
				m_NewOpenId = id;
				m_SelectedId = id;

				if (m_Datas != null && m_Datas.Count > 0) {
					m_CurrentIndex = m_Datas.FindIndex(o=>o.Id == id);
				}
			}
			appSoundManager.instance.PlaySE("btnNext");
		}
		return false;
	}

	/// <summary>
	/// Acts on the mission shown in the body, and works only in main. Every path returns false.
	/// </summary>
	private bool OnRecieve(sysEventController.Message msg) {
		if (m_State.GetCurrentStateName() != "main") { return false; }

		if (m_UI == null || m_UI.Body == null) { return false; }
		int id = m_UI.Body.Data.Id;
		Data data = m_Datas.Find(o => o.Id == id);
		if (data != null) {
			appNetworkElement.DataAchievement tmpStatus = data.status;
			// No player record means a URL mission. It remembers the master id for callAPI and
			// opens the URL from the master's condition string. Nothing is sent to the server
			// here.
			if (!appNetworkUtil.IsValidServerId(tmpStatus.id)) {
				appAchievementParam.Data tmpMaster = data.master;
				if (tmpMaster == null) {
					return false;
				}

				m_AchieveId = tmpMaster.id;
				string url = appUIUtil.ChangeURL(tmpMaster.conditionString);
				if (string.IsNullOrEmpty(url)) {
					return false;
				}

				Application.OpenURL(url);
				return false;
			} else {
				// A mission with a record is received by sending its player record id. The loading
				// overlay and disabled input last until a callback clears them.
				appNetElm_AchievementReceive param = new appNetElm_AchievementReceive(new appNetElm_AchievementReceive.Request() { user_achievement_id = data.status.id});
				if (param != null) {
					param.OnSuccess = OnRecieveSuccess;
					param.OnErrBegin = OnRecieveErrorBegin;
					param.OnError = OnRecieveError;
				}
				appNetwork.instance.RequestAdd(param);
				if (!NGUILoading.HasInstance()) { NGUILoading.Create(); }
				OnInputDisable();
				appSoundManager.instance.PlaySE("btnNext");
			}
		}

		return false;
	}

	/// <summary>
	/// Starts the close half of a mode switch. The matching open state then loads the other mode.
	/// </summary>
	private bool OnModeChange(sysEventController.Message msg) {
		if (m_State.GetCurrentStateName() != "main") { return false; }

		string key = m_Mode == ViewMode.ACTIVE ? "activeClose" : "recievedClose";
		m_State.RequestState(key);
		appSoundManager.instance.PlaySE("btnNext");
		return false;
	}

	/// <summary>
	/// Stores the returned player and achievement data, saves it and rebuilds the list for the
	/// current mode, then shows a one-button result dialog. The Japanese literals are used only
	/// when the "HomeTop/Mission" message set is missing.
	/// </summary>
	private void OnRecieveSuccess(appNetworkElement elm) {
		appNetElm_AchievementReceive.Response response = elm.GetResponse<appNetElm_AchievementReceive.Response>();
		if (response != null) {
			appPlayerPrefs.playerData = response.user;
			appPlayerPrefs.SetAchievementDatas(response.user_achievements);
			appPlayerPrefs.SavePlayer();
		}

		m_Datas = GetDispDatas(appPlayerPrefs.achievement, m_Mode);

		if (NGUILoading.HasInstance()) { NGUILoading.Destroy(); }
		OnInputEnable();

		appCommonWindowView cView = new appCommonWindowView("achievementRecieve", appCommonWindowView.WindowType.SINGLE);
		if (cView != null) {
			string title = "報酬受取";
			string message = "報酬を受け取りました";
			string labelOk = "OK";

			appMessageParam.MessageSet messageSet = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "HomeTop", "Mission");
			if (messageSet != null) {
				title = messageSet.GetString("recieveTitle");
				message = messageSet.GetString("recieveMsg");
			}

			labelOk = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "System", "base", "ok");

			cView.SetTitle(title);
			cView.SetMessage(message);
			cView.SetButtonLabel(labelOk);

			viewController.Push(cView.GetId(), cView);
		}

		// In ACTIVE mode the received mission leaves the list, so the one after it moves into the
		// same index. With 5 missions and index 4 received, 4 remain. Index 4 is out of range, so
		// index 3 opens.
		m_NewOpenId = 0;
		if (m_Datas != null && m_Datas.Count > 0) {
			if (m_CurrentIndex >= 0 && m_CurrentIndex < m_Datas.Count) {
				m_NewOpenId = m_Datas[m_CurrentIndex].Id;
			} else {
				// Since the selection always came from m_Datas, an out-of-range index means the
				// last entry was removed. Stepping back one, or to 0, opens the new last entry.
				m_CurrentIndex = (m_CurrentIndex <= 0)? 0 : m_CurrentIndex - 1;
				m_NewOpenId = m_Datas[m_CurrentIndex].Id;
			}
		} else {
			Refresh(m_Datas);
		}
		m_State.RequestState("bodyClose");
		// Set after bodyClose is requested. The flag is only read once the body has closed, when
		// bodyClose and bodyOpen run.
		m_IsRefreshWithList = appNetworkUtil.IsValidServerId(m_NewOpenId);
	}

	/// <summary>
	/// The overlay goes when the error starts, and input comes back in the error callback.
	/// </summary>
	private void OnRecieveErrorBegin() {
		if (NGUILoading.HasInstance()) { NGUILoading.Destroy(); }
	}

	private void OnRecieveError(appNetworkElement elm) {
		OnInputEnable();
	}

	/// <summary>
	/// Merges the returned record into the player's achievement array, replacing the entry with the
	/// same achievement_id or appending it. With no array yet, it becomes a one-element array.
	/// </summary>
	private void OnAchievementAchieveSuccess(appNetworkElement elm) {
		appNetElm_AchievementAchieve.Response response = elm.GetResponse<appNetElm_AchievementAchieve.Response>();
		if (response != null) {
			appNetworkElement.DataAchievement newAchievement = response.user_achievement;
			appNetworkElement.DataAchievement[] trueAchievements = appPlayerPrefs.achievement;
			if (trueAchievements != null) {
				List<appNetworkElement.DataAchievement> tmpAchievements = new List<appNetworkElement.DataAchievement>();
				tmpAchievements.AddRange(trueAchievements);
				int resIndex = tmpAchievements.FindIndex(o => o.achievement_id == newAchievement.achievement_id);
				if (resIndex >= 0 && resIndex < trueAchievements.Length) {
					tmpAchievements[resIndex] = newAchievement;
				} else {
					tmpAchievements.Add(newAchievement);
				}

				trueAchievements = tmpAchievements.ToArray();
			} else {
				trueAchievements = new appNetworkElement.DataAchievement[] { newAchievement };
			}

			appPlayerPrefs.achievement = trueAchievements;
		}
		// Clearing the id stops OnActiveEnable from sending the same achieve request again.
		m_AchieveId = 0;

		if (NGUILoading.HasInstance()) { NGUILoading.Destroy(); }

		OnInputEnable();
		m_State.RequestState("main");

		// Always returns to the ACTIVE data set and rebuilds rows and body with it.
		m_Mode = ViewMode.ACTIVE;
		m_Datas = GetDispDatas(appPlayerPrefs.achievement, m_Mode);
		Refresh(m_Datas);
	}

	private void OnAchievementAchieveErrorBegin() {
		if (NGUILoading.HasInstance()) { NGUILoading.Destroy(); }
	}

	private void OnAchievementAchieveError(appNetworkElement elm) {
		OnInputEnable();
		m_State.RequestState("main");
	}

	/// <summary>
	/// Builds the list for a mode from datas, which every caller passes as
	/// appPlayerPrefs.achievement. For ACTIVE the order follows the master dictionary's
	/// enumeration. For RECIEVED it follows the player's record array.
	/// </summary>
	private List<Data> GetDispDatas(appNetworkElement.DataAchievement[] datas, ViewMode mode) {
		appMessageParam.MessageArray messageArray = appMessageParam.GetMessageArray(appMessageParam.Category.UI, "Achievement");

		switch (mode) {
			// Walks every master entry. It keeps missions whose parent, if any, already has a
			// player record and which pass IsDispByDisclosure, then drops those already received.
			case ViewMode.ACTIVE:
				List<Data> ret = new List<Data>();

				// クリア済みのなかに、まだ報酬を受け取っていないやつもデータに追加
				List<appNetworkElement.DataAchievement> achieves = new List<appNetworkElement.DataAchievement>();
				if(appPlayerPrefs.achievement != null) {
					achieves.AddRange(datas);
				}

				Dictionary<int, appAchievementParam.Data> achieveParam = appAchievementParam.GetDatas();
				if (achieveParam != null) {
					foreach (KeyValuePair<int, appAchievementParam.Data> pair in achieveParam) {

						appAchievementParam.Data master = pair.Value;
						if (master == null) { continue; }
						if (!master.isMission) { continue; }

						if(appNetworkUtil.IsValidServerId(master.parentId)) {
							if(achieves == null) { continue; }
							appNetworkElement.DataAchievement parent = achieves.Find(o => o.achievement_id == master.parentId);
							if(!appNetworkUtil.IsValidServerId(parent.achievement_id)) { continue; }
						}

						appNetworkElement.DataAchievement achieve = achieves.Find(o => o.achievement_id == master.id);

						if (!IsDispByDisclosure(master, achieve)) { continue; }

						Data data = new Data(master);
						if (data != null) {
							data.status = achieve;
							data.SetMessageParam(messageArray);
							if (achieve.state != appNetworkElement.DataAchievement.State.Received) {
								ret.Add(data);
							}
						}
					}
				}
				return ret;

			// Walks the player's records rather than the master table, keeping only records in
			// state Received. Each record's master is looked up by achievement_id.
			case ViewMode.RECIEVED:
				List<Data> ret2 = new List<Data>();
				for (int i = 0; datas != null && i < datas.Length; i++) {

					Data data = new Data(appAchievementParam.GetData((int)datas[i].achievement_id));
					if (data != null) {
						data.status = datas[i];
						data.SetMessageParam(messageArray);
						if (datas[i].state == appNetworkElement.DataAchievement.State.Received) {
							ret2.Add(data);
						}
					}
				}
				return ret2;
		}
		return null;
	}

	/// <summary>
	/// Frees every row and forgets which ids were visible, so ListUpdate lays the list out from
	/// scratch.
	/// </summary>
	private void Refresh(List<Data> datas) {
		if (m_UI == null) { return; }

		m_UI.DisableAllItem();
		m_VisibleList.Clear();

		// If the body's mission is still in the new list, the body is refilled with the new Data,
		// which updates its button and read mark. Otherwise the body keeps its old content.
		UIBody body = m_UI.Body;
		if (body != null) {
			Data bodyData = body.Data;
			appAchievementParam.Data bodyParam = (bodyData != null) ? bodyData.master : null;
			if (bodyParam != null) {
				int id = bodyParam.id;
				Data displayBody = datas.Find(o => o.Id == id);
				if (displayBody != null) {
					body.SetData(displayBody);
				}
			}
		}

		ListUpdate(datas);
	}

	/// <summary>
	/// Looks up a display name by reward type. Unknown types and missing master entries give an
	/// empty string.
	/// </summary>
	private static string GetItemName(appNetworkElement.DataItem item, bool isBody) {
		appCommonParam.ItemType type = (appCommonParam.ItemType)item.item_type;

		switch (item.item_type) {
			case (int)appCommonParam.ItemType.BUILDUP:
				appItemParam.BuildupData dData = appItemParam.GetBuildupData(item.item_id);
				return dData != null ? dData.GetName() : string.Empty;
			
			case (int)appCommonParam.ItemType.EVOLUTION:
				appItemParam.EvolutionData eData = appItemParam.GetEvolutionData(item.item_id);
				return eData != null ? eData.GetName() : string.Empty;
			
			case (int)appCommonParam.ItemType.CHARA:
				appCharaParam.Data cData = appCharaParam.GetData(item.item_id);
				return cData != null ? cData.GetName() : string.Empty;

			// Tickets show the "ticket" text. Description text (isBody) also gets "questName" with
			// "<name>" replaced by the ticket's stage name, appended only when that stage is
			// found.
			case (int)appCommonParam.ItemType.QUEST_TICKET:
				appMessageParam.MessageSet tcket = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "HomeTop", "Mission");
				string str = tcket != null? tcket.GetString("ticket") : string.Empty;
				if(isBody) {
					string questName = (tcket != null)? tcket.GetString("questName") : string.Empty;
					appItemParam.TicketData tData = appItemParam.GetTicketData(item.item_id);
					appStageParam.Data clData = (tData != null) ? appStageParam.GetData((int)tData.GetStageId()) : null;
					if(clData != null) {
						questName = questName.Replace("<name>", clData.GetName());
						str += questName;
					}
				}
				return str;

			case (int)appCommonParam.ItemType.MONEY:
			case (int)appCommonParam.ItemType.COIN:
			case (int)appCommonParam.ItemType.FRIEND_POINT:
				return appMessageParam.GetString(appMessageParam.Category.UI, "Common", "Item", type.ToString());

			default:
				return string.Empty;

		}
	}

	/// <summary>
	/// Decides whether a mission is listed. The schedule check comes first, then the disclosure
	/// rule. A null master is never shown.
	/// </summary>
	public static bool IsDispByDisclosure(appAchievementParam.Data master, appNetworkElement.DataAchievement achievement) {
		if (master == null) { return false; }

		const bool TRUE = true;

		bool isDisclosure = TRUE;

		// The schedule applies only to missions without a player record. Both bounds are strict:
		// with startAt 100 and endAt 200, a mission shows for times 101 to 199.
		if (!appNetworkUtil.IsValidServerId(achievement.id)) { // 達成済みなら期限チェックなし
			if (!master.enabled) { // 無効なミッションは表示しない
				isDisclosure = false;
			} else {
				long currentTime = appNetworkElement.GetCurrentTime();
				if (master.isStartAtEnable) { isDisclosure &= master.startAt < currentTime; }
				if (master.isEndAtEnable) { isDisclosure &= currentTime < master.endAt; }
			}
		}

		// A disabled master or a time outside the window ends the check here, whatever the
		// disclosure type.
		if (!isDisclosure) { return false; } // 期限が切れているなら表示しない

		switch (master.disclosureType) {
			case appAchievementParam.Disclosure.None:
				return true;
			// Shows the mission once the player's rank reaches disclosureValues[0]. Rank 10
			// against 10 shows it. An empty or missing value list hides it.
			case appAchievementParam.Disclosure.UserRank:
				int[] values = master.disclosureValues;
				if (values == null || values.Length <= 0) { return false; }
				return appPlayerPrefs.playerData.rank >= values[0];

			// Every id in disclosureValues needs a player record whose state is Achieved. With no
			// player records at all, the mission is hidden even if the id list is empty.
			case appAchievementParam.Disclosure.AchievementClear:
				int[] achieveId = master.disclosureValues;

				appNetworkElement.DataAchievement[] playerDatas = appPlayerPrefs.achievement;
				if (playerDatas == null || playerDatas.Length <= 0) { return false; }

				for (int i = 0; achieveId != null && i < achieveId.Length; i++) {
					int id = achieveId[i];
					appNetworkElement.DataAchievement index = Array.Find(playerDatas, o=> o.achievement_id == id);
					if (!appNetworkUtil.IsValidServerId(index.id)) { return false; }
					if (index.state != appNetworkElement.DataAchievement.State.Achieved) { return false; }
				}

				return true;

			// A mission the player already has a record for stays visible. Otherwise it shows only
			// while the player is a beginner.
			case appAchievementParam.Disclosure.FirstFriend:
				// 次頁への移動対応後、友達チュートリアルを消化したら初回判定がなくなる可能性有り
				if (appNetworkUtil.IsValidServerId(achievement.id)) { return true; }
				return appPlayerPrefs.playerData.is_beginner;
		}

		return false;
	}


	/// <summary>
	/// Turns a list index into a cell position. With a horizontal grid, maxPerLine 3 and cells
	/// 100x80, index 4 gives column 1 and row 1, so (100, -80). offset shifts a horizontal grid
	/// down or a vertical grid right, and ListUpdate passes 0.
	/// </summary>
	private Vector3 GetPosInGrid(int index, UIGrid grid, int offset) {
		if (grid == null) { return Vector3.zero; }

		// Cell sizes are rounded up to whole units, as in GetBackWidgetSize, so both methods agree
		// on the layout.
		int cellW = Mathf.CeilToInt(grid.cellWidth); int cellH = Mathf.CeilToInt(grid.cellHeight);

		int dispX = 0; int dispY = 0;
		Vector3 offsetVec = Vector3.zero;
		switch (grid.arrangement) {
			case UIGrid.Arrangement.Horizontal:
				int lineMaxX = grid.maxPerLine;
				if (lineMaxX > 0) {
					dispX = index % lineMaxX;
					dispY = Mathf.FloorToInt((float)index / (float)lineMaxX);
				} else {
					dispX = index;
					dispY = 0;
				}

				offsetVec.y = -offset;
				break;
			case UIGrid.Arrangement.Vertical:
				int lineMaxY = grid.maxPerLine;
				if (lineMaxY > 0) {
					dispY = index % lineMaxY;
					dispX = Mathf.FloorToInt((float)index / (float)lineMaxY);
				} else {
					dispY = index;
					dispX = 0;
				}

				offsetVec.x += offset;
				break;
		}

		Vector3 ret = Vector3.zero;
		ret.x = dispX * cellW;
		ret.y = dispY * -cellH;

		return ret + offsetVec;
	}

	/// <summary>
	/// Gives the content size for totalNum cells. A vertical grid with no line limit, 7 cells and
	/// 100x120 cells gives 100x840. A horizontal grid with maxPerLine 3 gives ceil(7/3) = 3 rows,
	/// so 300x240 for 100x80 cells.
	/// </summary>
	private Vector2 GetBackWidgetSize(int totalNum, UIGrid grid) {
		if (grid == null) { return Vector2.zero; }

		int cellW = Mathf.CeilToInt(grid.cellWidth); int cellH = Mathf.CeilToInt(grid.cellHeight);

		int lineX = 0; int lineY = 0;
		switch (grid.arrangement) {
			case UIGrid.Arrangement.Horizontal:
				if (grid.maxPerLine > 0) {
					lineX = grid.maxPerLine;
					lineY = Mathf.CeilToInt((float)totalNum / (float)lineX);
				} else {
					lineX = totalNum;
					lineY = 1;
				}
				break;
			case UIGrid.Arrangement.Vertical:
				if (grid.maxPerLine > 0) {
					lineY = grid.maxPerLine;
					lineX = Mathf.CeilToInt((float)totalNum / (float)lineY);
				} else {
					lineY = totalNum;
					lineX = 1;
				}
				break;
		}

		int dispW = lineX * cellW;
		int dispH = lineY * cellH;

		return new Vector2(dispW, dispH);
	}

	/// <summary>
	/// Returns false and changes nothing when the id is already there, so each mission appears at
	/// most once. The list is kept in ascending order.
	/// </summary>
	private bool AddVisibleList(int id) {
		if (m_VisibleList == null) { return false; }
		if (m_VisibleList.Contains(id)) { return false; }
		m_VisibleList.Add(id);
		m_VisibleList.Sort(delegate(int a, int b) {
			return a.CompareTo(b);
		});
		return true;
	}

	/// <summary>
	/// Returns false when the id is not in the list.
	/// </summary>
	private bool RemoveVisibleList(int id) {
		if (m_VisibleList == null) { return false; }
		if (!m_VisibleList.Contains(id)) { return false; }
		m_VisibleList.Remove(id);
		return true;
	}

    /// <summary>
    /// Builds a title from the "Achievement/Title" message keyed by the condition type's number.
    /// For QuestClear, "&lt;quest1&gt;" and "&lt;mode1&gt;" are filled from the quest in the first
    /// condition value. Other types fill "&lt;n1&gt;" from that value.
    /// </summary>
    private static string GetTitleText(Data data)
    {
        if ( data == null ) { return string.Empty; }

        appAchievementParam.Data master = data.master;
        if (master == null) { return string.Empty; }

        // The message key is the enum's numeric value, not its name, so the message data must use
        // numbers as keys.
        string retStr = appMessageParam.GetString(appMessageParam.Category.UI, "Achievement", "Title", ((int)master.conditionType).ToString());

        switch (master.conditionType)
        {
            case appAchievementParam.Condition.QuestClear:
                int conditionValues0 = master.GetConditionValueSafe(0);// id
                // クエストマスターから、取得
                appStageParam.QuestData questData = appStageParam.GetQuestData(conditionValues0.ToString());
                if (questData != null)
                {
                    retStr = retStr.Replace("<quest1>", questData.GetName());

                    appStageParam.Data stageData = appStageParam.GetData((int)questData.GetStageId());
                    if (stageData != null)
                    {
                        string modePrefix = string.Empty;
                        string difficulty = string.Empty;

                        switch (stageData.GetCategory())
                        {
                            case appCommonParam.StageCategory.NORMAL:
                            case appCommonParam.StageCategory.HARD:
                                modePrefix = appMessageParam.GetString(appMessageParam.Category.UI, "Achievement", "Suport", "mode_prefix");
                                difficulty = appMessageParam.GetString(appMessageParam.Category.UI, "HomeTop", "StageCategory", stageData.GetCategory().ToString());
                                break;
                        }
                        retStr = retStr.Replace("<mode1>", modePrefix + difficulty);
                    }
                }
                break;


            default:
                retStr = retStr.Replace("<n1>", master.GetConditionValueSafe(0).ToString());
                break;


        }

        return retStr;
    }
}
