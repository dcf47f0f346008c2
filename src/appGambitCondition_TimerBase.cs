/*
 * Shared timing base for timer conditions: `UpdateTime` adds frame delta time unless the owner is
 * in action pause, and can extend the limit by a random amount. A drop in `m_Time` below the
 * previous reading is treated as a restart and triggers a new random roll. `m_originalLimit` keeps
 * the undecorated limit so `Encode` saves it rather than a rolled value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------

/// <summary>
/// 時間ベース
/// </summary>
public class appGambitCondition_TimerBase : appGambitCondition_Float
{
	//--------
	protected float m_Time = 0f;


	//------------------
	//１エディタ値のバックアップをとっておく(セーブ様)
	protected float m_originalLimit = 0.0f;

	//１ゲームの回数の中でランダム値を一度でも更新したか
	// 更新しているときは上とエディタ値が違うから、セーブ時に上書き
	// 回数が浅くても常にエディタ値が違うのであれば、セーブする必要なし
	private bool m_randomSet = false;

	//---------------------

	// 前回の計測時間
	private float m_lastTime = 1.0f;

	//---------------------

	// ランダム加算する最大秒数
	protected int m_iValue = 0;

	//-----------------------
	protected void UpdateTime()
	{
		// ポーズ中は動かないように  
		if (!GetElement().GetOwner().IsActionPause())
		{
			m_Time += sysTimerManager.DeltaTime;
		}

		if (0 < m_iValue)
		{
			// 計測時間が戻っていたらリセットされたとみなす
			if (m_Time < m_lastTime)
			{
				//再開
				m_fValue = m_originalLimit + GetElement().Random.Range(0.0f, m_iValue);
				m_randomSet = true;//なのでセーブ時はエディタ変更値になるようにする
			}
			m_lastTime = m_Time;
		}
	}


	protected string MakeString( string org, float reset_time )
	{
		string ret = m_fValue + org;

		//------
		if (reset_time > 0.0f)
		{
			ret += ("(" + reset_time + "秒でリセット)");
		}
		//-------
		if (0 < m_iValue)
		{
			ret += ("(０～" + m_iValue + "秒ランダム加算)");
		}
		return ret;
	}


	// 別のデータを丸写しする
	public override void Copy(appGambitCondition src)
	{
		base.Copy(src);

		appGambitCondition_TimerBase instance = src as appGambitCondition_TimerBase;
		if (instance != null)
		{
			this.m_iValue = instance.m_iValue;
			this.m_originalLimit = instance.m_originalLimit;
		}
	}

	public override void Reset()
	{
		// Zeroing the time makes the next `UpdateTime` see a drop, so a new random extension is
		// rolled.
		m_Time = 0f;
		m_Enabled = false;
	}

	//-------------------------

	// ランダム加算値を設定  
	public override void SetValueInt(int value)
	{
		m_iValue = value;
	}

	//-------------------------

	// エンコード
	public override sysJson Encode()
	{
		//ランダム加算前のエディタ値に戻してから保存
		if (m_randomSet)
		{
			// The value is not re-rolled after saving, so the limit stays at the original until
			// the next detected restart.
			m_fValue = m_originalLimit;
		}

		sysJson json = base.Encode();
		if (json == null)
		{
			json = new sysJson(sysJson.Type.OBJECT);
		}
		// 時間
		if (0 < m_iValue)
		{
			json.AddField("random", m_iValue);
		}

		return json;
	}

	public override void Decode(IDictionary json)
	{
		// なにもセーブされてなかったら抜ける
		if (json == null || 0 >= json.Count)
		{
			return;
		}

		base.Decode(json);

		// 時間
		m_iValue = MiniJSONUtil.GetSafeInt(json, "random", 0);

		//エディタ値も確保しておく
		m_originalLimit = m_fValue;
	}
}
