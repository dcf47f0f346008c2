/*
 * Defines battle network events that update objects, players and the final result. Each class
 * derives from appBattleEventData.Request and pairs a type and code with a fixed byte layout.
 * Serialize writes the fields in order into a MemoryStream, and Deserialize reads them back in
 * that same order from a byte array starting at offset n. Deserialize returns count as the number
 * of bytes it consumed, so Serialize, Deserialize and count must agree field for field. OnEvent
 * applies the decoded data to the local game. Clone builds a copy for a given player id and remaps
 * any object index through GetCloneIndex.
 */
using UnityEngine;

using System;
using System.IO;

/// <summary>
/// Asks the object at index to add a condition built from sender, mode, buf, time, interval and
/// value. mode and buf travel as plain ints and are cast to appCondition.AddMode and
/// appCondition.Type on arrival.
/// </summary>
public class appBattleEventData_ObjectCondition : appBattleEventData.Request
{
	public int index;
	public int sender;
	public int mode;
	public int buf;
	public float time;
	public float interval;
	public float value;

	public appBattleEventData_ObjectCondition()
	{
	}

	public override appBattleEventData.Type type { get { return appBattleEventData.Type.OBJECT_CONDITION; } }
	public override int code { get { return 112; } }
	/// <summary>
	/// Seven 4-byte fields make 28 bytes, matching the seven writes in Serialize.
	/// </summary>
	public override int count { get { return 4 + 4 + 4 + 4 + 4 + 4 + 4; } }

	public override string ToString()
	{
		return string.Concat("ObjectCondition: index=", index,
							 ", sender=", sender,
							 ", type=", type,
							 ", value=", value);
	}

	public override void OnEvent()
	{
		// Events carrying appObject.INDEX_INVALID are ignored. Otherwise only an alive multi
		// object receives the condition, and if none is found the event is dropped silently.
		if(index != appObject.INDEX_INVALID){
			appObject obj = appObjectUtil.FindMultiAlive(index);
			if(obj != null){
				obj.condition.Add(sender,
								  (appCondition.AddMode)mode,
								  (appCondition.Type)buf,
								  time,
								  interval,
								  value);
			}
		}
	}

	//==============================================================================
	public static appBattleEventData.Request Create()
	{
		return new appBattleEventData_ObjectCondition();
	}

	public override appBattleEventData.Request Clone(int playerId)
	{
		appBattleEventData_ObjectCondition data = new appBattleEventData_ObjectCondition();
		// Only the target index is remapped for the receiving player; sender and the condition
		// values are copied as they are.
		data.index = GetCloneIndex(playerId, index);
		data.sender = sender;
		data.mode = mode;
		data.buf = buf;
		data.time = time;
		data.interval = interval;
		data.value = value;
		return data;
	}

	public override void Serialize(MemoryStream ms)
	{
		// BitConverter uses the machine's byte order, so the sending and receiving sides must
		// share it. The order of these writes is the wire order that Deserialize reads.
		ms.Write(BitConverter.GetBytes(index), 0, 4);
		ms.Write(BitConverter.GetBytes(sender), 0, 4);
		ms.Write(BitConverter.GetBytes(mode), 0, 4);
		ms.Write(BitConverter.GetBytes(buf), 0, 4);
		ms.Write(BitConverter.GetBytes(time), 0, 4);
		ms.Write(BitConverter.GetBytes(interval), 0, 4);
		ms.Write(BitConverter.GetBytes(value), 0, 4);
	}

	public override int Deserialize(byte[] bytes, int n)
	{
		// Reads in the same order Serialize wrote, advancing n by 4 per field. The array must hold
		// at least 28 bytes from n, or BitConverter throws.
		index = BitConverter.ToInt32(bytes, n); n += 4;
		sender = BitConverter.ToInt32(bytes, n); n += 4;
		mode = BitConverter.ToInt32(bytes, n); n += 4;
		buf = BitConverter.ToInt32(bytes, n); n += 4;
		time = BitConverter.ToSingle(bytes, n); n += 4;
		interval = BitConverter.ToSingle(bytes, n); n += 4;
		value = BitConverter.ToSingle(bytes, n); n += 4;
		// Returns the fixed size rather than n, because n is a local copy that the caller never
		// sees.
		return count;
	}
}

//============================================================
//============================================================
//============================================================
public class appBattleEventData_ObjectDamage : appBattleEventData.Request
{
	/// <summary>
	/// senderIndex identifies who dealt the damage, index is the target, and value is the amount of
	/// life to subtract.
	/// </summary>
	public int senderIndex;
	public int index;
	public float value;

	public appBattleEventData_ObjectDamage()
	{
	}

	public override appBattleEventData.Type type { get { return appBattleEventData.Type.OBJECT_DAMAGE; } }
	public override int code { get { return 102; } }
	/// <summary>
	/// Two ints and one float make 12 bytes.
	/// </summary>
	public override int count { get { return 4 + 4 + 4; } }

	public override string ToString()
	{
		return string.Concat("ObjectDamage: sender=", senderIndex,
							 ", index=", index,
							 ", value=", value);
	}

	public override void OnEvent()
	{
		// The sender element is looked up first so SetLife can be told who dealt the damage. It is
		// null when senderIndex matches no element.
		if(index != appObject.INDEX_INVALID){
			appObjectElement sender = appObjectUtil.FindElement(senderIndex);
			appObject obj = appObjectUtil.FindMultiAlive(index);
			if(obj != null){
				// The new life is the current life minus value: for example, 300 life and a value
				// of 45 gives 255. The damage number is then shown through OnDamageDisp with no
				// source.
				obj.SetLife(sender, obj.GetLife() - value, false);
				obj.OnDamageDisp(null, value);

				// ボスのシェアゲージ攻撃
				appCharaBoss boss = obj as appCharaBoss;
				// A senderIndex of -1 means there is no sender. The score goes only to the player
				// behind an alive ally sender, who gains the full damage value in their current
				// area.
				if(boss != null && senderIndex != -1){
					appObject sender_obj = appObjectUtil.FindMultiAlive(senderIndex);
					if(sender_obj != null && sender_obj.isAlly){
						appTeamPlayer player = sender_obj.GetPlayer();
						if(player != null){
							player.AddScoreInCurrentArea(value);
						}
					}
				}
			}else{
				// When no alive multi object has this index, the damage falls back to a bare
				// element, so element-only targets still lose life.
				appObjectElement elem = appObjectUtil.FindElement(index);
				if(elem != null){
					elem.SetLife(sender, elem.GetLife() - value, false);
				}
			}
		}
	}
	//==============================================================================
	public static appBattleEventData.Request Create()
	{
		return new appBattleEventData_ObjectDamage();
	}

	public override appBattleEventData.Request Clone(int playerId)
	{
		appBattleEventData_ObjectDamage data = new appBattleEventData_ObjectDamage();
		data.senderIndex = senderIndex;
		// The target index is remapped for the receiving player, while senderIndex is kept
		// unchanged.
		data.index = GetCloneIndex(playerId, index);
		data.value = value;
		return data;
	}

	public override void Serialize(MemoryStream ms)
	{
		ms.Write(BitConverter.GetBytes(senderIndex), 0, 4);
		ms.Write(BitConverter.GetBytes(index), 0, 4);
		ms.Write(BitConverter.GetBytes(value), 0, 4);
	}

	public override int Deserialize(byte[] bytes, int n)
	{
		senderIndex = BitConverter.ToInt32(bytes, n); n += 4;
		index = BitConverter.ToInt32(bytes, n); n += 4;
		value = BitConverter.ToSingle(bytes, n); n += 4;
		return count;
	}
}
//============================================================
//============================================================
//============================================================
public class appBattleEventData_ObjectDead : appBattleEventData.Request
{
	public int index;

	public appBattleEventData_ObjectDead()
	{
	}

	public override appBattleEventData.Type type { get { return appBattleEventData.Type.OBJECT_DEAD; } }
	public override int code { get { return 103; } }
	/// <summary>
	/// A single int index makes 4 bytes.
	/// </summary>
	public override int count { get { return 4; } }

	public override string ToString()
	{
		return "ObjectDead: index=" + index;
	}

	public override void OnEvent()
	{
		// An alive object that is not yet dead is forced dead. One that is already dead is left
		// alone, so a repeated event changes nothing.
		if(index != appObject.INDEX_INVALID){
			appObjectElement elem = null;
			appObject obj = appObjectUtil.FindMultiAlive(index);
			if(obj != null){
				elem = obj.elementBase;
				if(!obj.IsDead()){
					obj.SetForceDead(true);
				}
			}else{
				// Without an alive object, the element's life is set straight to zero, passing
				// true where the damage path passes false.
				elem = appObjectUtil.FindElement(index);
				if(elem != null){
					elem.SetLife(0.0f, true);
				}
			}
		}
	}
	//==============================================================================
	public static appBattleEventData.Request Create()
	{
		return new appBattleEventData_ObjectDead();
	}

	public override appBattleEventData.Request Clone(int playerId)
	{
		appBattleEventData_ObjectDead data = new appBattleEventData_ObjectDead();
		data.index = GetCloneIndex(playerId, index);
		return data;
	}

	public override void Serialize(MemoryStream ms)
	{
		ms.Write(BitConverter.GetBytes(index), 0, 4);
	}

	public override int Deserialize(byte[] bytes, int n)
	{
		index = BitConverter.ToInt32(bytes, n); n += 4;
		return count;
	}
}
//============================================================
//============================================================
//============================================================
public class appBattleEventData_ObjectMove : appBattleEventData.Request
{
	public int index;
	/// <summary>
	/// Target position as a Vector2, sent as two floats after the index, for 12 bytes in all.
	/// </summary>
	public Vector2 pos;

	public appBattleEventData_ObjectMove()
	{
	}

	public override appBattleEventData.Type type { get { return appBattleEventData.Type.OBJECT_MOVE; } }
	public override int code { get { return 100; } }
	public override int count { get { return 4 + 4 + 4; } }

	public override string ToString()
	{
		return string.Concat("ObjectMove: index=", index,
							 ", pos=", pos);
	}

	public override void OnEvent()
	{
		if(index != appObject.INDEX_INVALID){
			// Only appCharaMultiPlayer objects move. Any other object type at this index makes the
			// as cast return null, and the event is dropped.
			appCharaMultiPlayer obj = appObjectUtil.FindMultiAlive(index) as appCharaMultiPlayer;
			if(obj != null){
				// The position is applied only while the object reports IsMultiReceive; at other
				// times the move point is left as it is.
				if(obj.IsMultiReceive()){
					obj.SetMovePoint(pos);
				}
			}
		}
	}
	//==============================================================================
	public static appBattleEventData.Request Create()
	{
		return new appBattleEventData_ObjectMove();
	}

	public override appBattleEventData.Request Clone(int playerId)
	{
		appBattleEventData_ObjectMove data = new appBattleEventData_ObjectMove();
		data.index = GetCloneIndex(playerId, index);
		data.pos = pos;
		return data;
	}

	public override void Serialize(MemoryStream ms)
	{
		ms.Write(BitConverter.GetBytes(index), 0, 4);
		// The Vector2 goes on the wire as x then y. Deserialize fills pos one component at a time.
		ms.Write(BitConverter.GetBytes(pos.x), 0, 4);
		ms.Write(BitConverter.GetBytes(pos.y), 0, 4);
	}

	public override int Deserialize(byte[] bytes, int n)
	{
		index = BitConverter.ToInt32(bytes, n); n += 4;
		pos.x = BitConverter.ToSingle(bytes, n); n += 4;
		pos.y = BitConverter.ToSingle(bytes, n); n += 4;
		return count;
	}
}


//============================================================
//============================================================
//============================================================
public class appBattleEventData_ObjectMultiLife : appBattleEventData.Request
{
	/// <summary>
	/// attacker is recorded as lastAttacker when the life reaches zero. value is the new shared
	/// life, not an amount of change.
	/// </summary>
	public int attacker;
	public int index;
	public float value;

	public appBattleEventData_ObjectMultiLife()
	{
	}

	public override appBattleEventData.Type type { get { return appBattleEventData.Type.OBJECT_MULTILIFE; } }
	public override int code { get { return 113; } }
	public override int count { get { return 4 + 4 + 4; } }

	public override string ToString()
	{
		return string.Concat("ObjectMulitLife: attacker=", attacker,
							 ", index=", index,
							 ", value=", value);
	}

	public override void OnEvent()
	{
		if(index != appObject.INDEX_INVALID){
			// The shared life entry is found in battleInfo by the element's area index and guid.
			// If there is no entry, nothing changes.
			appObjectElement obj = appObjectUtil.FindElement(index);
			if(obj != null){
				appGameParam.MultiLife.Param param = appCommon.instance.battleInfo.GetMultiLife(obj.GetAreaIndex(), obj.GetGuid());
				if(param != null){
					// A value of zero or less marks the entry dead, records the attacker and
					// clamps life to 0.
					if(value <= 0.0f){
						param.dead = true;
						param.lastAttacker = attacker;
						param.life = 0.0f;
					}else{
						appBossElement bossElem = obj as appBossElement;
						if(bossElem != null && bossElem.isBoss){
							// A positive difference means the new life is higher than the stored
							// one. For example, stored 500 and value 620 gives 120, which is added
							// to the boss's current recover, charge-attack or move-attack action.
							// It must be computed before param.life is overwritten below.
							float damege = value - param.life;
							if(damege > 0.0f){
								appObject bossObj = bossElem.GetOwner();
								if(bossObj != null){
									// Each cast is tried against the same current action. A cast
									// that does not match yields null and is skipped.
									appBossAction_Recover actionRecover = bossObj.action.current as appBossAction_Recover;
									if(actionRecover != null){
										actionRecover.AddCurrentRecoverSum(damege);
									}
									appBossAction_ChargeAttack actionChargeAttack = bossObj.action.current as appBossAction_ChargeAttack;
									if(actionChargeAttack != null){
										actionChargeAttack.AddCurrentRecoverSum(damege);
									}
									appBossAction_MoveAttack actionMoveAttack = bossObj.action.current as appBossAction_MoveAttack;
									if(actionMoveAttack != null){
										actionMoveAttack.AddCurrentRecoverSum(damege);
									}
								}
							}
						}
						// Life is stored for every positive value, including a drop, in which case
						// no recover sum is added.
						param.life = value;
					}
				}
			}
		}
	}
	//==============================================================================
	public static appBattleEventData.Request Create()
	{
		return new appBattleEventData_ObjectMultiLife();
	}

	public override appBattleEventData.Request Clone(int playerId)
	{
		appBattleEventData_ObjectMultiLife data = new appBattleEventData_ObjectMultiLife();
		// The target index is remapped for the receiving player, while attacker is copied unchanged.
		data.attacker = attacker;
		data.index = GetCloneIndex(playerId, index);
		data.value = value;
		return data;
	}

	public override void Serialize(MemoryStream ms)
	{
		ms.Write(BitConverter.GetBytes(attacker), 0, 4);
		ms.Write(BitConverter.GetBytes(index), 0, 4);
		ms.Write(BitConverter.GetBytes(value), 0, 4);
	}

	public override int Deserialize(byte[] bytes, int n)
	{
		attacker = BitConverter.ToInt32(bytes, n); n += 4;
		index = BitConverter.ToInt32(bytes, n); n += 4;
		value = BitConverter.ToSingle(bytes, n); n += 4;
		return count;
	}
}
//============================================================
//============================================================
//============================================================
public class appBattleEventData_ObjectRevive : appBattleEventData.Request
{
	public int index;

	public appBattleEventData_ObjectRevive()
	{
	}

	public override appBattleEventData.Type type { get { return appBattleEventData.Type.OBJECT_REVIVE; } }
	public override int code { get { return 104; } }
	/// <summary>
	/// A single int index makes 4 bytes.
	/// </summary>
	public override int count { get { return 4; } }

	public override string ToString()
	{
		return "ObjectRevive: index=" + index;
	}

	public override void OnEvent()
	{
		if(index != appObject.INDEX_INVALID){
			// Uses FindMulti rather than the FindMultiAlive used by the other handlers, so the
			// lookup is not limited to alive objects. A found object revives itself through
			// OnRevive.
			appObject obj = appObjectUtil.FindMulti(index);
			if(obj != null){
				obj.OnRevive();
			}else{
				appObjectElement elem = appObjectUtil.FindElement(index);
				if(elem != null){
					// Element-only targets are restored by setting their life to GetLifeMax.
					elem.SetLife(elem.GetLifeMax(), true);
				}
			}
		}
	}
	//==============================================================================
	public static appBattleEventData.Request Create()
	{
		return new appBattleEventData_ObjectRevive();
	}

	public override appBattleEventData.Request Clone(int playerId)
	{
		appBattleEventData_ObjectRevive data = new appBattleEventData_ObjectRevive();
		data.index = GetCloneIndex(playerId, index);
		return data;
	}

	public override void Serialize(MemoryStream ms)
	{
		ms.Write(BitConverter.GetBytes(index), 0, 4);
	}

	public override int Deserialize(byte[] bytes, int n)
	{
		index = BitConverter.ToInt32(bytes, n); n += 4;
		return count;
	}
}
//============================================================
//============================================================
//============================================================
public class appBattleEventData_PlayerDead : appBattleEventData.Request
{
	/// <summary>
	/// id names a team player, not an object index, so Clone copies it unchanged instead of
	/// remapping it.
	/// </summary>
	public int id;

	public appBattleEventData_PlayerDead()
	{
	}

	public override appBattleEventData.Type type { get { return appBattleEventData.Type.PLAYER_DEAD; } }
	public override int code { get { return 122; } }
	public override int count { get { return 4; } }

	public override string ToString()
	{
		return "PlayerDead: id=" + id;
	}

	public override void OnEvent()
	{
		// Only the master client acts on a death; every other client returns at once.
		if(!appTeamManager.localPlayer.isMasterClient){
			return;
		}
		
		// Once the battle is cleared, a dead player is revived straight away, without touching the
		// team dead count or the shared revive number.
		if(appCommon.instance.IsBattleClear()){
			appTeamPlayer player = appTeamManager.instance.GetPlayer(id);
			if(player != null){
				// Revival needs the Photon network player; without one, no revive request is sent.
				ExitGames.Client.Photon.LoadBalancing.Player networkPlayer = player.GetNetworkPlayer();
				if(networkPlayer != null){
					appBattleEvent.instance.PlayerRevive(networkPlayer);
				}
			}
		}else{
			// During play, the death is counted on the player's team, and the shared revive number
			// drops by one even if the team is missing. The player is revived only while the
			// number stays above zero: 2 becomes 1 and the player revives, but 1 becomes 0 and
			// they do not.
			if(appTeamManager.instance.IsMasterState(appTeamManager.MasterState.GAMING)){
				appTeamPlayer player = appTeamManager.instance.GetPlayer(id);
				if(player != null){
					appTeam team = player.GetTeam();
					if(team != null){
						team.AddDeadCount();
					}
					appTeamManager.instance.SetReviveNum(appTeamManager.instance.GetReviveNum() - 1);
					if(appTeamManager.instance.GetReviveNum() > 0){
						ExitGames.Client.Photon.LoadBalancing.Player networkPlayer = player.GetNetworkPlayer();
						if(networkPlayer != null){
							appBattleEvent.instance.PlayerRevive(networkPlayer);
						}
					}
				}
			}
		}
	}
	//==============================================================================
	public static appBattleEventData.Request Create()
	{
		return new appBattleEventData_PlayerDead();
	}

	public override appBattleEventData.Request Clone(int playerId)
	{
		appBattleEventData_PlayerDead data = new appBattleEventData_PlayerDead();
		data.id = id;
		return data;
	}

	public override void Serialize(MemoryStream ms)
	{
		ms.Write(BitConverter.GetBytes(id), 0, 4);
	}

	public override int Deserialize(byte[] bytes, int n)
	{
		id = BitConverter.ToInt32(bytes, n); n += 4;
		return count;
	}
}
//============================================================
//============================================================
//============================================================
public class appBattleEventData_PlayerRevive : appBattleEventData.Request
{
	/// <summary>
	/// Carries no data. It gives the payload a single int, so the 4 bytes written agree with count.
	/// </summary>
	public int dummy = 0;

	public appBattleEventData_PlayerRevive()
	{
	}

	public override appBattleEventData.Type type { get { return appBattleEventData.Type.PLAYER_REVIVE; } }
	public override int code { get { return 123; } }
	public override int count { get { return 4; } }

	public override string ToString()
	{
		return "PlayerRevive: ";
	}

	public override void OnEvent()
	{
		// Runs for the receiving client's own local player: it sends its maximum life first, then
		// returns to the GAMING state.
		appTeamManager.localPlayer.SendLifeMax();
		appTeamManager.localPlayer.SetState(appTeamPlayer.State.GAMING);
	}
	//==============================================================================
	public static appBattleEventData.Request Create()
	{
		return new appBattleEventData_PlayerRevive();
	}

	public override appBattleEventData.Request Clone(int playerId)
	{
		// There are no fields to copy, so a fresh instance is returned.
		return new appBattleEventData_PlayerRevive();
	}

	public override void Serialize(MemoryStream ms)
	{
		ms.Write(BitConverter.GetBytes(dummy), 0, 4);
	}

	public override int Deserialize(byte[] bytes, int n)
	{
		dummy = BitConverter.ToInt32(bytes, n); n += 4;
		return count;
	}
}
//============================================================
//============================================================
//============================================================
public class appBattleEventData_PlayerTimer : appBattleEventData.Request
{
	public int id;
	public int area;
	/// <summary>
	/// time is applied as the team's battle time and, when area is not -1, also as that area's
	/// time.
	/// </summary>
	public float time;

	public appBattleEventData_PlayerTimer()
	{
	}

	public override appBattleEventData.Type type { get { return appBattleEventData.Type.PLAYER_TIMER; } }
	public override int code { get { return 124; } }
	public override int count { get { return 4 + 4 + 4; } }

	public override string ToString()
	{
		return "PlayerTimer: id=" + id + ", area=" + area + ", time=" + time;
	}

	public override void OnEvent()
	{
		// Player ids that are unknown, or that belong to players without a team, are ignored.
		appTeamPlayer player = appTeamManager.instance.GetPlayer(id);
		if(player != null){
			appTeam team = player.GetTeam();
			if(team != null){
				team.SetBattleTime(time);
				// An area of -1 updates only the battle time.
				if(area != -1){
					team.SetAreaTime(area, time);
				}
			}
		}
	}
	//==============================================================================
	public static appBattleEventData.Request Create()
	{
		return new appBattleEventData_PlayerTimer();
	}

	public override appBattleEventData.Request Clone(int playerId)
	{
		appBattleEventData_PlayerTimer data = new appBattleEventData_PlayerTimer();
		data.id = id;
		data.area = area;
		data.time = time;
		return data;
	}

	public override void Serialize(MemoryStream ms)
	{
		ms.Write(BitConverter.GetBytes(id), 0, 4);
		ms.Write(BitConverter.GetBytes(area), 0, 4);
		ms.Write(BitConverter.GetBytes(time), 0, 4);
	}

	public override int Deserialize(byte[] bytes, int n)
	{
		id = BitConverter.ToInt32(bytes, n); n += 4;
		area = BitConverter.ToInt32(bytes, n); n += 4;
		time = BitConverter.ToSingle(bytes, n); n += 4;
		return count;
	}
}
//============================================================
//============================================================
//============================================================
public class appBattleEventData_Result : appBattleEventData.Request
{
	/// <summary>
	/// Starts at -1 until it is set or read from the wire.
	/// </summary>
	public int lastAttacker = -1;
	/// <summary>
	/// May be null or contain null entries. count and Serialize both skip null players and null
	/// areas.
	/// </summary>
	public appGameParam.BattleInfo.PlayerResult[] playerResults;

	public appBattleEventData_Result()
	{
	}

	public override appBattleEventData.Type type { get { return appBattleEventData.Type.RESULT; } }
	public override int code { get { return 126; } }
	public override int count {
		get {
			// Computes the byte size from the current arrays: an 8-byte header, plus 16 bytes per
			// non-null player and 12 per non-null area. For example, two players, one with 3 areas
			// and one with none, gives 8 + 16 + 36 + 16 = 76.
			if(playerResults != null){
				int playerResultsNum = 0;
				for(int i0 = 0; i0 < playerResults.Length; i0++){
					appGameParam.BattleInfo.PlayerResult playerResult = playerResults[i0];
					if(playerResult != null){
						playerResultsNum += 4;	// id
						playerResultsNum += 4;	// dead
						playerResultsNum += 4;	// timer
						playerResultsNum += 4;	// areaNum
						if(playerResult.areas != null){
							for(int i1 = 0; i1 < playerResult.areas.Length; i1++){
								appGameParam.BattleInfo.PlayerResult.AreaResult area = playerResult.areas[i1];
								if(area != null){
									playerResultsNum += 4;	// clearTime
									playerResultsNum += 4;	// rank
									playerResultsNum += 4;	// score
								}
							}
						}
					}
				}
				return 4 + 4 + playerResultsNum;
			}
			return 4 + 4;
		}
	}

	public override string ToString()
	{
		return "Result: ";
	}

	public override void OnEvent()
	{
		// Hands the decoded last attacker and per-player results to battleInfo.Result.
		appCommon.instance.battleInfo.Result(lastAttacker, playerResults);
	}
	//==============================================================================
	public static appBattleEventData.Request Create()
	{
		return new appBattleEventData_Result();
	}

	public override appBattleEventData.Request Clone(int playerId)
	{
		return new appBattleEventData_Result();
	}

	public override void Serialize(MemoryStream ms)
	{
		ms.Write(BitConverter.GetBytes(lastAttacker), 0, 4);
		// A null array is written as a count of 0, so the reader builds an empty array.
		ms.Write(BitConverter.GetBytes(playerResults != null ? playerResults.Length : 0), 0, 4);
		if(playerResults != null){
			for(int i0 = 0; i0 < playerResults.Length; i0++){
				appGameParam.BattleInfo.PlayerResult playerResult = playerResults[i0];
				if(playerResult != null){
					ms.Write(BitConverter.GetBytes(playerResult.id), 0, 4);
					ms.Write(BitConverter.GetBytes(playerResult.dead), 0, 4);
					ms.Write(BitConverter.GetBytes(playerResult.timer), 0, 4);
					// Each player's area count comes before its area records, and a null areas
					// array is sent as 0.
					ms.Write(BitConverter.GetBytes(playerResult.areas != null ? playerResult.areas.Length : 0), 0, 4);
					if(playerResult.areas != null){
						for(int i1 = 0; i1 < playerResult.areas.Length; i1++){
							appGameParam.BattleInfo.PlayerResult.AreaResult area = playerResult.areas[i1];
							if(area != null){
								ms.Write(BitConverter.GetBytes(area.clearTime), 0, 4);
								ms.Write(BitConverter.GetBytes(area.rank), 0, 4);
								ms.Write(BitConverter.GetBytes(area.score), 0, 4);
							}
						}
					}
				}
			}
		}
	}

	public override int Deserialize(byte[] bytes, int n)
	{
		lastAttacker = BitConverter.ToInt32(bytes, n); n += 4;
		// The player count is checked against the bytes left before anything is allocated. Each
		// player needs at least 16 bytes, so with 40 bytes remaining at most 2 players are
		// accepted; a negative or larger count throws ArgumentOutOfRangeException.
		int playerResultNum = BitConverter.ToInt32(bytes, n); n += 4;
		if(playerResultNum < 0 || playerResultNum > (bytes.Length - n) / (4 + 4 + 4 + 4)){
			throw new ArgumentOutOfRangeException("bytes");
		}
		playerResults = new appGameParam.BattleInfo.PlayerResult[playerResultNum];
		for(int i0 = 0; i0 < playerResults.Length; i0++){
			appGameParam.BattleInfo.PlayerResult playerResult = new appGameParam.BattleInfo.PlayerResult();
			playerResult.id = BitConverter.ToInt32(bytes, n); n += 4;
			playerResult.dead = BitConverter.ToInt32(bytes, n); n += 4;
			playerResult.timer = BitConverter.ToSingle(bytes, n); n += 4;
			int areaResultNum = BitConverter.ToInt32(bytes, n); n += 4;
			// Applies the same bound to each player's areas at 12 bytes apiece, measured from the
			// current offset, so an oversized count cannot force a large allocation.
			if(areaResultNum < 0 || areaResultNum > (bytes.Length - n) / (4 + 4 + 4)){
				throw new ArgumentOutOfRangeException("bytes");
			}
			// The arrays built here hold no null entries, so a count recomputed from them covers
			// every field just read.
			playerResult.areas = new appGameParam.BattleInfo.PlayerResult.AreaResult[areaResultNum];
			if(playerResult.areas != null){
				for(int i1 = 0; i1 < playerResult.areas.Length; i1++){
					appGameParam.BattleInfo.PlayerResult.AreaResult area = new appGameParam.BattleInfo.PlayerResult.AreaResult();
					if(area != null){
						area.clearTime = BitConverter.ToSingle(bytes, n); n += 4;
						area.rank = BitConverter.ToInt32(bytes, n); n += 4;
						area.score = BitConverter.ToSingle(bytes, n); n += 4;
					}
					playerResult.areas[i1] = area;
				}
			}
			playerResults[i0] = playerResult;
		}
		// Returns count recomputed from the decoded arrays, which equals the number of bytes just
		// read.
		return count;
	}
}
//============================================================
//============================================================
//============================================================
