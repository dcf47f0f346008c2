/*
 * Sends app-tracking measurements through MATBinding from one persistent Unity object. Awake
 * registers the static instance and disables the whole component unless the app's bundle
 * identifier matches one fixed value. When enabled, it initialises the SDK and measures a session,
 * and each return from pause measures another session. The public CallEvent overload and the
 * stage-clear and purchase variants each return early while disabled. Otherwise they build a
 * MATEvent through a GetEventData helper and pass it to the protected CallEvent, which makes the
 * single MeasureEvent call. CheckEventStageClear only decides whether a quest counts for
 * stage-clear tracking.
 */
using UnityEngine;
using System;
using MATSDK;

/// <summary>
/// App MAT
/// </summary>
public partial class appMAT : MonoBehaviour
{
	// 時限イベントを付けたい場合は本クラスを継承して、Eventを発行するタイミングで本クラスにあるCallEventメソッドを呼んで引数を渡せばよい

	// public
	/// <summary>
	/// CallEventに渡すイベントタイプ
	/// </summary>
	public enum CallEventType
	{
		/// <summary>
		/// NULL sits below zero and NUM follows UPDATE, so NUM is 8: the count of real types and
		/// the length of CallEventName. The public CallEvent rejects both.
		/// </summary>
		NULL = -1,
		REGISTRATION = 0,		// 会員登録
		TUTORIAL_COMPLETE,		// チュートリアル完了
		ACHIEVEMENT_UNLOCKED,	// 報酬要求
		LOGIN,					// ログイン
		PURCHASE,				// 購入
		INSTALL,				// インストール
		OPEN,					// オープン
		UPDATE,					// アップデート
		NUM,
	};

	// private
	private bool m_IsDisabled = false;
	// protected
	protected readonly string AdvertiserID = "YOUR_MAT_ADVERTISER_ID";									// MAT広告主ID
	protected readonly string ConversionKey = "YOUR_MAT_CONVERSION_KEY";								// MATコンバージョンキー（計測用KEY)
	/// <summary>
	/// Stage-clear targets checked by CheckEventStageClear as parent-child numbers. The (5,1) entry
	/// matches a quest comment that starts with "5-1 ".
	/// </summary>
	protected readonly EventStageClearTarget[] CheckStageList = new EventStageClearTarget[]{			// ステージクリア計測対象リスト
		new EventStageClearTarget(5,1),	// 類似画像
	};
	protected readonly string[] CallEventName = new string[]{											// 各EventTypeのイベント名リスト	※EventType順序と対応させること
		"registration",
		"tutorial_complete",
		"achievement_unlocked",
		"login",
		"purchase",
		"install",
		"open",
		"update"
	};

	/// <summary>
	/// Plain pair of stage numbers. Each is compared as a decimal string against one half of a
	/// quest comment.
	/// </summary>
	protected class EventStageClearTarget
	{
		public int NumParent;
		public int NumChild;
		public EventStageClearTarget(int parent, int child) {
			NumParent = parent;
			NumChild = child;
		}
	}

	/// <summary>インスタンス.</summary>
	private static appMAT m_Instance = null;
	public static appMAT Instance {
		get {return m_Instance;}
	}

	/// <summary>インスタンスがすでに存在しているか調べます.</summary>
	public static bool HasInstance
	{
		get {return (m_Instance != null);}
	}
	
	/// <summary>通信無効化のフラグを返します.</summary>
	public bool IsDisabled {
		get { return m_IsDisabled; }
	}

	//=====================================================================================================
	//
	// ライフサイクル
	//
	//=====================================================================================================
	void Awake() {
		// Keeps the object alive across scene loads. A later Awake on another instance overwrites
		// m_Instance, so Instance points to whichever instance woke last.
		DontDestroyOnLoad(this.gameObject);
		m_Instance = this;

		// BKSKにのみ有効
		if(Application.bundleIdentifier != "com.beldarix.blackknightstrikers")
		{ // 別アプリ（おなクエ等）では使わせない
			// Nothing below clears this flag, so every MAT call here and in the public methods is
			// skipped from then on.
			m_IsDisabled = true;
		}

		if(IsDisabled) return;

		// Init runs before MeasureSession and before any event is measured; when disabled, neither
		// runs.
		MATBinding.Init(AdvertiserID, ConversionKey);
		MATBinding.MeasureSession();
	}

	void OnApplicationPause(bool pauseStatus) {
		if(IsDisabled) return;

		// pauseStatus false means the app has returned to the foreground, so each resume counts as
		// a new session. Pausing sends nothing.
		if (pauseStatus==false) {
			MATBinding.MeasureSession();
		}
	}

	//=====================================================================================================
	//
	// メソッド
	//
	//=====================================================================================================
	/// <summary>
	/// イベントを送信する
	/// </summary>
	/// <param name="eventData">event data</param>
	protected void CallEvent(MATEvent eventData)
	{
		if(IsDisabled) return;
		MATBinding.MeasureEvent(eventData);
	}

	/// <summary>
	/// イベントを送信する
	/// </summary>
	/// <param name="type">CallEventTypeの値</param>
	public void CallEvent(CallEventType type)
	{
		if(IsDisabled) return;
		// These four types are dropped silently; purchases go through CallEventForPurchase
		// instead.
		if(type == CallEventType.NULL || type == CallEventType.NUM
		|| type == CallEventType.ACHIEVEMENT_UNLOCKED || type == CallEventType.PURCHASE) return;	// それぞれ別Eventを用いる

		MATEvent eventData = null;
		// If no event can be built for the type, nothing is sent.
		if(!GetEventData(out eventData, type)) return;
		CallEvent(eventData);
	}
	
	/// <summary>
	/// ステージクリア専用のEvent呼出
	/// </summary>
	public void CallEventForStageCleared(appStageParam.QuestData questData)
	{
		if(IsDisabled) return;
		MATEvent eventData = null;
		if(!GetEventDataForStageCleared(out eventData, questData)) return;
		CallEvent(eventData);
	}


	public void CallEventForPurchase(string productId, long confirmationId, int price)
	{
		if(IsDisabled) return;
		MATEvent eventData = null;
		if(!GetEventDataForPurchase(out eventData, productId, confirmationId, price)) return;
		CallEvent(eventData);
	}
	
	/// <summary>
	/// ステージクリア計測
	/// </summary>
	public bool CheckEventStageClear(appStageParam.QuestData questData)
	{
		if(IsDisabled) return false;
		if(questData == null) return false;
		
		if(string.IsNullOrEmpty(questData.comment)) return false;
		
		// Only the text before the first space is examined. "5-1 abc" gives "5-1", which splits
		// into "5" and "1", matches the (5,1) entry and returns true. A comment with no space, or
		// "5-10 abc", returns false.
		int index = questData.comment.IndexOf(" ");
		if(index <= -1) return false;
		
		string comment = questData.comment.Substring(0, index);
		// A leading space makes index 0 and the prefix empty, which is rejected here.
		if(string.IsNullOrEmpty(comment)) return false;
		
		string[] split = comment.Split(new Char[]{'-'});
		// Parts beyond the second are ignored, so "5-1-2 x" still matches (5,1).
		if(split.Length >= 2) {
			for(int i = 0; i < CheckStageList.Length; ++i) {
				if(split[0] == CheckStageList[i].NumParent.ToString()
					&& split[1] == CheckStageList[i].NumChild.ToString()) {
					return true;
				}
			}
		}
		return false;
	}
}
