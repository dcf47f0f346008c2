/*
 * Gambit conditions that compare the element with the player side, each re-evaluated from scratch
 * on every read of `enabled` with no cached state. Two read the team leader's life as a percentage
 * of its maximum, one checks on which horizontal side the leader's rightmost object lies, and the
 * rest measure horizontal or vertical gaps to the nearest live, hittable character from the list
 * chosen by `GetReverseSide()`. Thresholds come from `m_fValue` in the float base class. Every
 * check returns false when there is no team or no candidate character.
 */
using UnityEngine;

//-------------------------------------------

/// <summary>
/// プレイヤーのライフが以上
/// </summary>
public class appGambitCondition_PlayerLifeGreater : appGambitCondition_Float
{
	public override bool enabled
	{
		get
		{
			appTeam _team = m_Element.GetTeam();
			if (_team != null)
			{
				appTeamPlayer _player = _team.GetPlayerLeader();
				// The threshold is the maximum life scaled by `m_fValue` as a percent: max 200
				// with `m_fValue` 30 gives 60, so a life of exactly 60 passes because the
				// comparison is inclusive.
				if (_player.GetLife() >= _player.GetLifeMax() * m_fValue * 0.01f)
				{
					return true;
				}
			}

			return false;
		}
	}

	// 文字列化
	public override string ToString()
	{
		return "プレイヤーのライフが " + m_fValue + "% 以上";
	}

	public override void Initialize(
		appGambit gambit,
		Type type,
		TableInfo info
		)
	{
		base.Initialize(gambit, type, info);
	}

	public override void Release()
	{
		base.Release();
	}
}

//----------------------

/// <summary>
/// プレイヤーのライフが未満
/// </summary>
public class appGambitCondition_PlayerLifeLess : appGambitCondition_Float
{
	public override bool enabled
	{
		get
		{
			appTeam _team = m_Element.GetTeam();
			if (_team != null)
			{
				appTeamPlayer _player = _team.GetPlayerLeader();
				// Strict comparison, so for the same `m_fValue` this is the exact complement of
				// the "greater" check: with max 200 and 30%, a life of 60 fails and 59 passes.
				if (_player.GetLife() < _player.GetLifeMax() * m_fValue * 0.01f)
				{
					return true;
				}
			}

			return false;
		}
	}

	// 文字列化
	public override string ToString()
	{
		return "プレイヤーのライフが " + m_fValue + "% 未満";
	}

	public override void Initialize(
		appGambit gambit,
		Type type,
		TableInfo info
		)
	{
		base.Initialize(gambit, type, info);
	}

	public override void Release()
	{
		base.Release();
	}
}

//----------------------

/// <summary>
/// プレイヤーの位置方向
/// </summary>
public class appGambitCondition_PlayerPosDirc : appGambitCondition
{
	public override bool enabled
	{
		get
		{
			appTeam _team = m_Element.GetTeam();
			// The reference point is the leader's rightmost object, not the leader itself; without
			// a team this stays null and the check is false.
			appObjectElement _player = (_team != null) ? _team.GetPlayerLeader().GetObjectMostRight() : null;
			if (_player != null)
			{
				// LEFT means the player is on the element's left, so the element's x must be
				// larger; equal x values fail in both branches.
				if (m_Type == Type.PLAYER_POS_DIRC_LEFT)
				{
					if (m_Element.GetPos().x > _player.GetPos().x)
					{
						return true;
					}
				}
				else
				{
					if (m_Element.GetPos().x < _player.GetPos().x)
					{
						return true;
					}
				}
			}

			return false;
		}
	}

	// 文字列化
	public override string ToString()
	{
		if (m_Type == Type.PLAYER_POS_DIRC_LEFT)
		{
			return "プレイヤーが自身の左側";
		}

		return "プレイヤーが自身の右側";
	}

	public override void Initialize(
		appGambit gambit,
		Type type,
		TableInfo info
		)
	{
		base.Initialize(gambit, type, info);
	}

	public override void Release()
	{
		base.Release();
	}
}

//----------------------

/// <summary>
/// プレイヤーとの距離が以上
/// </summary>
public class appGambitCondition_PlayerPosGreater : appGambitCondition_Float
{
	public override bool enabled
	{
		get
		{
			// Picks the character nearest to the element's position, skipping any that are dead or
			// cannot currently be hit; null when none qualify.
			appObject _player = appObjectUtil.GetObjectNear(m_Element.GetObjectLayer().GetCharaList(m_Element.GetReverseSide()), m_Element.GetPos(), (appObject p) =>
			{
				return p.IsAlive() && p.IsDamageHitEnable();
			});
			if (_player != null)
			{
				float d = m_Element.GetPos().x - _player.GetPos().x;
				// Only the horizontal gap counts, taken as an absolute value: element x 3 and
				// target x -2 give 5, which passes when `m_fValue` is 5.
				if (Mathf.Abs(d) >= m_fValue)
				{
					return true;
				}
			}

			return false;
		}
	}

	// 文字列化
	public override string ToString()
	{
		return "プレイヤーとの距離が " + m_fValue + "m 以上";
	}

	public override void Initialize(
		appGambit gambit,
		Type type,
		TableInfo info
		)
	{
		base.Initialize(gambit, type, info);
	}

	public override void Release()
	{
		base.Release();
	}
}

//----------------------

/// <summary>
/// プレイヤーとの高さの差が以上
/// </summary>
public class appGambitCondition_PlayerPosHigher : appGambitCondition_ObjectFloat
{
	public override bool enabled
	{
		get
		{
			appObject _player = appObjectUtil.GetObjectNear(m_Element.GetObjectLayer().GetCharaList(m_Element.GetReverseSide()), m_Element.GetPos(), (appObject p) =>
			{
				return p.IsAlive() && p.IsDamageHitEnable();
			});
			if (_player != null)
			{
				// Signed gap, positive when the element is above the target; a target higher than
				// the element gives a negative value and fails any positive threshold.
				float d = m_Element.GetPos().y - _player.GetPos().y;
				if (d >= m_fValue)
				{
					return true;
				}
			}

			return false;
		}
	}

	// 文字列化
	public override string ToString()
	{
		return "プレイヤーとの高さの差が " + m_fValue + "m 以上";
	}

	public override void Initialize(
		appGambit gambit,
		Type type,
		TableInfo info
		)
	{
		base.Initialize(gambit, type, info);
	}

	public override void Release()
	{
		base.Release();
	}
}

//----------------------

/// <summary>
/// プレイヤーとの距離が以下
/// </summary>
public class appGambitCondition_PlayerPosLess : appGambitCondition_Float
{
	public override bool enabled
	{
		get
		{
			appObject _player = appObjectUtil.GetObjectNear(m_Element.GetObjectLayer().GetCharaList(m_Element.GetReverseSide()), m_Element.GetPos(), (appObject p) =>
			{
				return p.IsAlive() && p.IsDamageHitEnable();
			});
			if (_player != null)
			{
				float d = m_Element.GetPos().x - _player.GetPos().x;
				// Strict inverse of the "greater" distance check: a gap of exactly `m_fValue`
				// fails here.
				if (Mathf.Abs(d) < m_fValue)
				{
					return true;
				}
			}

			return false;
		}
	}

	// 文字列化
	public override string ToString()
	{
		return "プレイヤーとの距離が " + m_fValue + "m 未満";
	}

	public override void Initialize(
		appGambit gambit,
		Type type,
		TableInfo info
		)
	{
		base.Initialize(gambit, type, info);
	}

	public override void Release()
	{
		base.Release();
	}
}

/// <summary>
/// プレイヤーとの距離が以下
/// </summary>
public class appGambitCondition_PlayerPosLessCam : appGambitCondition_Float
{
	public override bool enabled
	{
		get
		{
			appObject _player = appObjectUtil.GetObjectNear(m_Element.GetObjectLayer().GetCharaList(m_Element.GetReverseSide()), m_Element.GetPos(), (appObject p) =>
			{
				return p.IsAlive() && p.IsDamageHitEnable();
			});
			if (_player != null)
			{
				float d = m_Element.GetPos().x - _player.GetPos().x;
				// The camera's z is taken as a magnitude so the sign of the camera depth does not
				// matter.
				var camZ = Mathf.Abs(appCameraOperator.instance.GetPos().z);
				// The allowed gap widens with camera distance: camZ 20 gives (20+10)/15 = 2, plus
				// `m_fValue` 1 gives 3, so a target 2.5 away passes.
				if (Mathf.Abs(d) < ((camZ + 10) / 15 + m_fValue))
				{
					return true;
				}
			}

			return false;
		}
	}

	// 文字列化
	public override string ToString()
	{
		return "プレイヤーとの距離がカメラ範囲 " + m_fValue + "m 未満";
	}

	public override void Initialize(
		appGambit gambit,
		Type type,
		TableInfo info
		)
	{
		base.Initialize(gambit, type, info);
	}

	public override void Release()
	{
		base.Release();
	}
}

//----------------------

/// <summary>
/// プレイヤーとの高さの差が以下
/// </summary>
public class appGambitCondition_PlayerPosLower : appGambitCondition_ObjectFloat
{
	public override bool enabled
	{
		get
		{
			appObject _player = appObjectUtil.GetObjectNear(m_Element.GetObjectLayer().GetCharaList(m_Element.GetReverseSide()), m_Element.GetPos(), (appObject p) =>
			{
				return p.IsAlive() && p.IsDamageHitEnable();
			});
			if (_player != null)
			{
				float d = m_Element.GetPos().y - _player.GetPos().y;
				// Signed gap, so any element below the target gives a negative value and passes
				// whenever `m_fValue` is zero or more.
				if (d < m_fValue)
				{
					return true;
				}
			}

			return false;
		}
	}

	// 文字列化
	public override string ToString()
	{
		return "プレイヤーとの高さの差が " + m_fValue + "m 未満";
	}

	public override void Initialize(
		appGambit gambit,
		Type type,
		TableInfo info
		)
	{
		base.Initialize(gambit, type, info);
	}

	public override void Release()
	{
		base.Release();
	}
}
