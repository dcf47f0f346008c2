/*
 * Builds boss action parameter objects and moves them to and from JSON: a factory maps an
 * appBossAction.Type to a concrete ParamBase subclass, and each subclass writes itself to a
 * sysJson object and reads itself back from either a sysJson tree or a MiniJSON-style IDictionary.
 * The subclasses are built from small element classes for loop timing, movement, jumping,
 * charging, summoning, anger and additional processes. Each element owns its own Export/Import
 * pair, so a parent nests the element's output under a fixed key and hands the matching sub-object
 * back on import. Most parent Import methods also accept a flat layout, where the element's keys
 * sit directly on the parent object. Several parameter classes also compute runtime values, such
 * as jump launch velocity or move destinations, from the imported numbers. AttackPosElement keeps
 * a shuffled position table that Setup must build before GetAttackPos can return any position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ボスアクション用ワーク情報パラメータ.
/// </summary>
public class appBossActionWorkInfoParam {
	/// <summary>
	/// 種別からパラメータの初期化.
	/// </summary>
	public static ParamBase CreateBossActionWorkParam( int actType ) {
		// Casts the raw integer straight to the enum without a range check, so any int is
		// accepted. A value that matches no case and falls in no attack range ends at the null
		// return of the overload below.
		return CreateBossActionWorkParam( (appBossAction.Type)actType );
	}
	/// <summary>
	/// 種別からパラメータの初期化.
	/// </summary>
	public static ParamBase CreateBossActionWorkParam( appBossAction.Type actType ) {
		// Explicit cases are tested before the default branch, so each listed type gets its fixed
		// result whatever its numeric value, even if that value also lies inside one of the ranges
		// checked in default.
		switch( actType ) {
		case appBossAction.Type.RUN:
			return new MoveParam();
		case appBossAction.Type.BACKSTEP:
			return new BackStepParam();
		case appBossAction.Type.JUMP:
			return new JumpParam();
		// CALL_UNDEAD builds a ChargeAttackParam, the same class the CHARGE_ATTACK range receives
		// below; the factory creates no CallUndeadParamElement for it.
		case appBossAction.Type.CALL_UNDEAD:
			return new ChargeAttackParam();
		case appBossAction.Type.SUMMON:
			return new SummonParam();
		case appBossAction.Type.ANGER:
			return new AngerParam();
		case appBossAction.Type.MOVE_AIR:
			return new MoveAirParam();
		case appBossAction.Type.MOVE_AIR_SPLINE:
			return new MoveAirSplineParam();
		case appBossAction.Type.RECOVER:
			return new RecoverParam();
		// ZakoSummonParam derives from ChargeAttackParam, so the object returned here carries the
		// cancel-damage, loop, charge and additional-process fields as well as its own summon
		// list.
		case appBossAction.Type.ZAKO_SUMMON:
			return new ZakoSummonParam();
		case appBossAction.Type.CHANGE_MODE:
			return new ChangeModeParam();
		case appBossAction.Type.BUFF:
			return new BuffParam();
		case appBossAction.Type.BERSERK_START:
			return new BerserkStartParam();
		case appBossAction.Type.STATUS:
			return new StatusParam();
		case appBossAction.Type.MOVE_AIR_TO_TARGET:
			return new MoveAirToTargetParam();

		// These action types carry no work parameters. They break out of the switch and the method
		// returns null, so callers receive null for them as well as for unmatched values.
		case appBossAction.Type.DAMAGE:
		case appBossAction.Type.CONDITION_DAMAGE:
		case appBossAction.Type.DEAD:
		case appBossAction.Type.MOTION:
		case appBossAction.Type.NONE:
		case appBossAction.Type.NUT:
		case appBossAction.Type.START:
			break;
		default:
			// The numbered attack families are matched by numeric range, so each range holds
			// whatever enum values lie between its first and last member. For example, any value v
			// with ATTACK_1 <= v <= ATTACK_20 gets an AttackParam, and the MOVE_ATTACK,
			// CHARGE_ATTACK and JUMP_ATTACK ranges are tried in that order only after this one
			// fails.
			if( (int)appBossAction.Type.ATTACK_1 <= (int)actType && (int)actType <= (int)appBossAction.Type.ATTACK_20 ) {
				return new AttackParam();
			} else if( (int)appBossAction.Type.MOVE_ATTACK_1 <= (int)actType && (int)actType <= (int)appBossAction.Type.MOVE_ATTACK_10 ) {
				return new MoveAttackParam();
			} else if( (int)appBossAction.Type.CHARGE_ATTACK_1 <= (int)actType && (int)actType <= (int)appBossAction.Type.CHARGE_ATTACK_5 ) {
				return new ChargeAttackParam();
			} else if( (int)appBossAction.Type.JUMP_ATTACK_0 <= (int)actType && (int)actType <= (int)appBossAction.Type.JUMP_ATTACK_4 ) {
				return new JumpAttackParam();
			}
			// A value inside no range, such as an int that matches no declared member, drops
			// through to the null return.
			break;
		}
		return null;
	}

	/// <summary>
	/// パラメータベースクラス.
	/// </summary>
	public abstract class ParamBase {
		/// <summary>
		/// JSON文字列へ変換.
		/// </summary>
		public abstract sysJson Export();
		/// <summary>
		/// JSON文字列から変換.
		/// </summary>
		public abstract bool Import( System.Collections.IDictionary json );
		/// <summary>
		/// JSON文字列から変換.
		/// </summary>
		public abstract bool Import( sysJson json );
	}
	/// <summary>
	/// 攻撃の座標パラメータ.
	/// </summary>
	[System.Serializable]
	public class AttackPosElement {
		/// <summary>
		/// 攻撃回数.
		/// </summary>
		public int atkNum = 0;

		
		//攻撃位置
		public List<Vector2> posList = new List<Vector2>();
		/// <summary>
		/// Working copy of posList built by Setup. GetAttackPos reads only this array, so edits to
		/// posList after Setup are not seen until Setup runs again, and it stays null until the
		/// first Setup call.
		/// </summary>
		Vector2[] posTbl = null;

		/// <summary>
		/// Chance, compared against an integer draw from 0 to 99 in GetAttackPos, that a request
		/// reports the player as the target instead of returning a table position.
		/// </summary>
		public float atkPlayerRate = 0f;
		/// <summary>
		/// Set once a request has reported the player as the target; only Setup clears it, so at
		/// most one such result occurs between two Setup calls.
		/// </summary>
		bool isAtkPlayer = false;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public AttackPosElement() {
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Setup() {
			// Clearing the flag here permits one new player-targeted result after each Setup.
			isAtkPlayer = false;

			//配列に一旦します
			int i = posList.Count - 1;
			// i holds Count - 1, the last valid index. With an empty posList it is -1, the loop
			// below does not run, and posTbl becomes an empty array that GetAttackPos treats like
			// a missing table.
			posTbl = posList.ToArray();

			//バッファをごにょります
			for( int ii = 0; ii < i; ii++ )
			{
				// Random.Range with int arguments excludes its upper bound, so wkRand falls in
				// 0..i-1. Each index ii from 0 to i-1 is swapped with one such drawn index; with
				// three positions A, B, C (i = 2), indices 0 and 1 each trade places with index 0
				// or 1, and index 2 is never drawn.
				int wkRand = UnityEngine.Random.Range( 0 , i );
				// When ii equals the drawn index the swap would exchange an entry with itself, so
				// it is skipped; the array ends the same either way.
				if( ii != wkRand )
				{
					Vector2 wkTbl = posTbl[ ii ];
					posTbl[ ii ] = posTbl[ wkRand ];
					posTbl[ wkRand ] = wkTbl;
				}
			}
		}

		/// <summary>
		/// 次の攻撃位置取得.
		/// </summary>
		public bool GetAttackPos( int idx , ref Vector2 targetPos ) {
			// targetPos is zeroed first, so every early false return and the true return all leave
			// it at Vector2.zero; only the final path writes a table entry.
			targetPos = Vector2.zero;
			if( idx < 0 ) {
				return false;
			}
			// Without a prior Setup, or with an empty posList, there is no table and the call
			// reports false with a zero position.
			if( posTbl == null || posTbl.Length == 0 ) {
				return false;
			}
			// Indices past the end wrap around: with 4 positions, idx 5 becomes 1 and idx 8
			// becomes 0. Negative indices were rejected above, so the remainder is never negative.
			if( idx >= posTbl.Length ) {
				idx %= posTbl.Length;
			}
			// Random.Range(0, 100) draws an int from 0 to 99 and the comparison is inclusive, so
			// with atkPlayerRate 30 the draws 0 through 30 pass. A pass sets isAtkPlayer, which
			// blocks further passes until Setup, and returns true with targetPos left at zero.
			if( isAtkPlayer == false && UnityEngine.Random.Range( 0 , 100 ) <= atkPlayerRate ) {
				isAtkPlayer = true;
				return true;
			}
			// Normal result: the shuffled table entry at the wrapped index, returned together with
			// false.
			targetPos = posTbl[ idx ];
			return false;
		}

		/// <summary>
		/// JSON出力.
		/// </summary>
		public sysJson Export() {
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "atkNum" , atkNum );
			// posTbl is written only when posList has entries, so an empty list exports no posTbl
			// key. The exported table is posList in its stored order, not the shuffled copy Setup
			// built.
			if( posList.Count > 0 ) {
				sysJson tbl = new sysJson( sysJson.Type.ARRAY );
				for(int i = 0 ; i < posList.Count ; i++ ){
					tbl.Add( posList[i] );
				}
				json.AddField( "posTbl" , tbl );
			}
			// The rate is stored under the short key atkPlayer, the same key both Import overloads
			// and AttackParam's flat layout read.
			json.AddField( "atkPlayer" , atkPlayerRate );
			return json;
		}

		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			atkNum = MiniJSONUtil.GetSafeInt( json , "atkNum" );

			// posTbl may hold either an array of vectors or a single vector. The array form
			// appends each entry; when no list is found the fallback appends one vector read
			// directly from the posTbl key.
			System.Collections.IList list = MiniJSONUtil.GetSafeList( json , "posTbl" );
			if( list != null ) {
				// Entries are appended to posList without clearing it first, so importing twice
				// into the same object keeps the positions from both imports.
				for( int i = 0; i < list.Count; i++ ) {
					posList.Add( MiniJSONUtil.GetSafeVector2( list , i ) );
				}
			} else {
				posList.Add( MiniJSONUtil.GetSafeVector2( json, "posTbl" ) );
			}

			
			atkPlayerRate = MiniJSONUtil.GetSafeFloat( json , "atkPlayer" );
			return true;
		}

		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			atkNum = json.GetFieldInt( "atkNum" );

			// Unlike the IDictionary overload, this one has no single-vector fallback: a missing
			// posTbl leaves posList as it was. Existing entries are kept here too, because nothing
			// clears the list.
			sysJson vals = json.GetField( "posTbl" );
			if( vals != null ) {
				sysJson[] tbl = vals.ToArray();
				for(int i = 0 ; i < tbl.Length ; i++ ){
					// Each array element is read through its vct2 accessor, the sysJson
					// counterpart of GetSafeVector2.
					posList.Add( tbl[i].vct2 );
				}
			}

			atkPlayerRate = json.GetFieldFloat( "atkPlayer" );
			return true;
		}
	}
	/// <summary>
	/// 攻撃の追加処理(複数)パラメータ.
	/// </summary>
	[System.Serializable]
	public class AttackAdditionalProcessElement {
		/// <summary>
		/// 追加の追加処理リスト.
		/// </summary>
		public List<appBossAction_Attack.AdditionalProcess> ListAdditionalProcess = new List<appBossAction_Attack.AdditionalProcess>();
		/// <summary>
		/// 追加の追加処理リストのフォールドアウトフラグ.
		/// </summary>
		protected List<bool> ListAdditionalProcessFoldoutFlag = new List<bool>();

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public AttackAdditionalProcessElement() {
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Setup() {
			// Setup empties only the process list; the foldout flag list keeps its entries.
			ListAdditionalProcess.Clear();
		}

		/// <summary>
		/// JSON出力.
		/// </summary>
		public sysJson Export() {
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			sysJson jsonList = new sysJson( sysJson.Type.ARRAY );

			
			// Each AdditionalProcess becomes one object in the list array, with Timing, Condition
			// and Process written as their int values so that Import can cast them back.
			int len = ListAdditionalProcess.Count;
			for( int i = 0 ; i < len ; i++ ) {
				sysJson appjson = new sysJson( sysJson.Type.OBJECT );
				appjson.AddField( "WaitWorkFloat" , ListAdditionalProcess[i].WaitWorkFloat );
				appjson.AddField( "WaitLimitWorkFloat" , ListAdditionalProcess[i].WaitLimitWorkFloat );
				appjson.AddField( "IsWaitMoveRate" , ListAdditionalProcess[i].IsWaitMoveRate );
				appjson.AddField( "FreeName" , ListAdditionalProcess[i].FreeName );
				appjson.AddField( "Timing" , (int)ListAdditionalProcess[i].Timing );
				appjson.AddField( "Condition" , (int)ListAdditionalProcess[i].Condition );
				appjson.AddField( "ConditionValue" , ListAdditionalProcess[i].ConditionValue );
				appjson.AddField( "Process" , (int)ListAdditionalProcess[i].Process );
				appjson.AddField( "ProcessWorkStr" , ListAdditionalProcess[i].ProcessWorkStr );
				appjson.AddField( "ProcessWorkValue" , ListAdditionalProcess[i].ProcessWorkValue );
				appjson.AddField( "ProcessWorkBool" , ListAdditionalProcess[i].ProcessWorkBool );
				jsonList.Add( appjson );
			}
			// The list array is added even when it is empty, so the output always has a list key.
			json.AddField( "list" , jsonList );
			return json;
		}

		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}

			// Import replaces the process list rather than appending to it. The foldout flag list
			// is not cleared and gains one false per imported entry.
			ListAdditionalProcess.Clear();
			System.Collections.IList list = MiniJSONUtil.GetSafeList( json , "list" );
			if( list != null ) {
				int len = list.Count;
				for( int i = 0 ; i < len ; i++ ) {
					// Each element is cast directly to IDictionary; an element of any other type
					// throws InvalidCastException and ends the import partway.
					System.Collections.IDictionary jsone = (System.Collections.IDictionary)list[i];
					// Missing keys fall back to fixed defaults: start 0, limit -1, no move-rate
					// wait, and a placeholder display name.
					float stTime = MiniJSONUtil.GetSafeFloat( jsone , "WaitWorkFloat" , 0 );
					float endTime = MiniJSONUtil.GetSafeFloat( jsone , "WaitLimitWorkFloat" , -1 );
					bool isWaitMoveRate = MiniJSONUtil.GetSafeBool( jsone , "IsWaitMoveRate" , false );
					string freeName = MiniJSONUtil.GetSafeString( jsone , "FreeName" , "追加行動(自由に変更可能です)" );

					// Timing falls back to the Phase with value 0, while Condition and Process
					// fall back to -1. These casts accept any stored int, including one with no
					// named enum member.
					appBossAction_Attack.Phase timing = (appBossAction_Attack.Phase)MiniJSONUtil.GetSafeInt( jsone , "Timing" , 0 );

					appBossAction_Attack.AdditionalProcess.ConditionType condition = (appBossAction_Attack.AdditionalProcess.ConditionType)MiniJSONUtil.GetSafeInt( jsone , "Condition" , -1 );
					float conditionValue = MiniJSONUtil.GetSafeFloat( jsone , "ConditionValue" , 0 );

					appBossAction_Attack.AdditionalProcess.ProcessType process = (appBossAction_Attack.AdditionalProcess.ProcessType)MiniJSONUtil.GetSafeInt( jsone , "Process" , -1 );
					// ProcessWorkStr falls back to null, not to an empty string.
					string processWorkStr = MiniJSONUtil.GetSafeString( jsone , "ProcessWorkStr" , null );
					float processWorkValue = MiniJSONUtil.GetSafeFloat( jsone , "ProcessWorkValue" , 0 );
					bool processWorkBool = MiniJSONUtil.GetSafeBool( jsone , "ProcessWorkBool" , false );

					// All eleven values go through the AdditionalProcess constructor in this fixed
					// order; adding a field means changing Export, both Import overloads and this
					// call together.
					appBossAction_Attack.AdditionalProcess wkApp = new appBossAction_Attack.AdditionalProcess( stTime , endTime , isWaitMoveRate , freeName , timing , condition , conditionValue , process , processWorkStr , processWorkValue , processWorkBool );
					ListAdditionalProcess.Add( wkApp );
					ListAdditionalProcessFoldoutFlag.Add( false );
				}
			}
			return true;
		}

		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}

			// Same keys, layout and defaults as the IDictionary overload, read through sysJson
			// getters; vals.count gives the array length and vals[i] each element.
			ListAdditionalProcess.Clear();
			sysJson vals = json.GetField( "list" );
			if( vals != null ) {
				int len = vals.count;
				for( int i = 0 ; i < len; i++ ) {
					float stTime = vals[i].GetFieldFloat( "WaitWorkFloat" , 0 );
					float endTime = vals[i].GetFieldFloat( "WaitLimitWorkFloat" , -1 );
					bool isWaitMoveRate = vals[i].GetFieldBool( "IsWaitMoveRate" , false );
					string freeName = vals[i].GetFieldString( "FreeName" , "追加行動(自由に変更可能です)" );


					appBossAction_Attack.Phase timing = (appBossAction_Attack.Phase)vals[i].GetFieldInt( "Timing" , 0 );

					appBossAction_Attack.AdditionalProcess.ConditionType condition = (appBossAction_Attack.AdditionalProcess.ConditionType)vals[i].GetFieldInt( "Condition" , -1 );
					float conditionValue = vals[i].GetFieldFloat( "ConditionValue" , 0 );

					appBossAction_Attack.AdditionalProcess.ProcessType process = (appBossAction_Attack.AdditionalProcess.ProcessType)vals[i].GetFieldInt( "Process" , -1 );
					string processWorkStr = vals[i].GetFieldString( "ProcessWorkStr" , null );
					float processWorkValue = vals[i].GetFieldFloat( "ProcessWorkValue" , 0 );
					bool processWorkBool = vals[i].GetFieldBool( "ProcessWorkBool" , false );

					appBossAction_Attack.AdditionalProcess wkApp = new appBossAction_Attack.AdditionalProcess( stTime , endTime , isWaitMoveRate , freeName , timing , condition , conditionValue , process , processWorkStr , processWorkValue , processWorkBool );
					ListAdditionalProcess.Add( wkApp );
					ListAdditionalProcessFoldoutFlag.Add( false );

				}
			}
			return true;
		}
	}

	/// <summary>
	/// ループ時間パラメータ.
	/// </summary>
	[System.Serializable]
	public class LoopParamElement {
		/// <summary>ループ開始時間.</summary>
		public float startLoopTime = 0f;
		/// <summary>ループ準備時間.</summary>
		public float readyLoopTime = 0f;
		/// <summary>ループ発射時間.</summary>
		public float fireLoopTime = 0f;
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public LoopParamElement() {
		}
		/// <summary>
		/// JSON出力.
		/// </summary>
		public sysJson Export() {
			// Keys are startLoop, readyLoop and fireLoop. Parent classes read these same keys from
			// their own top level when no nested loop object exists, so renaming one here means
			// changing every flat-layout branch as well.
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "startLoop" , startLoopTime );
			json.AddField( "readyLoop" , readyLoopTime );
			json.AddField( "fireLoop" , fireLoopTime );
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			startLoopTime = MiniJSONUtil.GetSafeFloat( json , "startLoop" );
			readyLoopTime = MiniJSONUtil.GetSafeFloat( json , "readyLoop" );
			fireLoopTime = MiniJSONUtil.GetSafeFloat( json , "fireLoop" );
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			startLoopTime = json.GetFieldFloat( "startLoop" );
			readyLoopTime = json.GetFieldFloat( "readyLoop" );
			fireLoopTime = json.GetFieldFloat( "fireLoop" );
			return true;
		}
	}
	/// <summary>
	/// 移動パラメータ.
	/// </summary>
	[System.Serializable]
	public class MoveParamElement {
		/// <summary>移動距離.</summary>
		public float distance = 0f;
		/// <summary>移動速度倍率.</summary>
		public float speed = 1f;
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public MoveParamElement() {
		}
		/// <summary>
		/// JSON出力.
		/// </summary>
		public sysJson Export() {
			// distance is stored under dist, the same key MoveParam's flat layout reads from its
			// own top level.
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "dist" , distance );
			json.AddField( "speed" , speed );
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			distance = MiniJSONUtil.GetSafeFloat( json , "dist" );
			// speed falls back to 1 when absent, so a missing multiplier reads as 1 and not as
			// zero.
			speed = MiniJSONUtil.GetSafeFloat( json , "speed" , 1f );
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			distance = json.GetFieldFloat( "dist" );
			speed = json.GetFieldFloat( "speed" , 1f );
			return true;
		}
	}
	/// <summary>
	/// 攻撃突進パラメータ.
	/// </summary>
	[System.Serializable]
	public class MoveAttackParamElement {
		/// <summary>縦移動有効フラグ.</summary>
		public bool isEnableMoveY = false;
		/// <summary>左右移動距離の変動を無効化するかのフラグ.</summary>
		public bool isDistToAbsPos = false;
		/// <summary>狙え.</summary>
		public bool isTargetPlayer = false;

		/// <summary>壁床判定で止まる.</summary>
		public bool stopCheckWallFloor = false;

		/// <summary>移動距離X.</summary>
		public float distanceX = 0f;
		/// <summary>移動距離Y.</summary>
		public float distanceY = 0f;
		/// <summary>狙え オフセット.</summary>
		public Vector3 offsetTargetPlayer = Vector3.zero;

		/// <summary>移動時間制限.</summary>
		public float moveTimeLimit = 10f;
		/// <summary>移動速度倍率.</summary>
		public float speed = 1f;
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public MoveAttackParamElement() {
		}
		/// <summary>
		/// JSON出力.
		/// </summary>
		public sysJson Export() {
			// distanceX is stored under dist but the vertical distance under distanceY; Import
			// reads the same two keys, so renaming either changes how stored data is read.
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "isEnableMoveY" , isEnableMoveY );
			json.AddField( "isDistToAbsPos" , isDistToAbsPos );
			json.AddField( "isTargetPlayer" , isTargetPlayer );
			json.AddField( "offsetTargetPlayer" , offsetTargetPlayer );
			json.AddField( "stopCheckWallFloor" , stopCheckWallFloor );
			json.AddField( "moveTimeLimit" , moveTimeLimit );
			json.AddField( "dist" , distanceX );
			json.AddField( "distanceY" , distanceY );
			json.AddField( "speed" , speed );
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			isEnableMoveY = MiniJSONUtil.GetSafeBool( json , "isEnableMoveY" );
			isDistToAbsPos = MiniJSONUtil.GetSafeBool( json , "isDistToAbsPos" );
			isTargetPlayer = MiniJSONUtil.GetSafeBool( json , "isTargetPlayer" );
			offsetTargetPlayer = MiniJSONUtil.GetSafeVector3( json , "offsetTargetPlayer" );
			stopCheckWallFloor = MiniJSONUtil.GetSafeBool( json , "stopCheckWallFloor" );
			// moveTimeLimit and speed fall back to their field defaults of 10 and 1; the flags,
			// the offset and the two distances use the getters' own defaults.
			moveTimeLimit = MiniJSONUtil.GetSafeFloat( json , "moveTimeLimit" , 10f );
			distanceX = MiniJSONUtil.GetSafeFloat( json , "dist" );
			distanceY = MiniJSONUtil.GetSafeFloat( json , "distanceY" );
			speed = MiniJSONUtil.GetSafeFloat( json , "speed" , 1f );
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			isEnableMoveY = json.GetFieldBool( "isEnableMoveY" );
			isDistToAbsPos = json.GetFieldBool( "isDistToAbsPos" );
			isTargetPlayer = json.GetFieldBool( "isTargetPlayer" );
			offsetTargetPlayer = json.GetFieldVector3( "offsetTargetPlayer" );
			stopCheckWallFloor = json.GetFieldBool( "stopCheckWallFloor" );
			moveTimeLimit = json.GetFieldFloat( "moveTimeLimit" , 10f );
			distanceX = json.GetFieldFloat( "dist" );
			distanceY = json.GetFieldFloat( "distanceY" );
			speed = json.GetFieldFloat( "speed" , 1f );
			return true;
		}
	}
	/// <summary>
	/// ジャンプパラメータ.
	/// </summary>
	[System.Serializable]
	public class JumpParamElement {
		/// <summary>移動距離.</summary>
		public float distance = 0f;
		/// <summary>ジャンプ高さ.</summary>
		public float height = 0f;
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public JumpParamElement() {
		}
		/// <summary>
		/// 開始速度を計算.
		/// </summary>
		public Vector2 GetJumpInitVel( float gravity ) {
			// Uses the stored distance as the horizontal span of the jump.
			return GetJumpInitVel( gravity , distance );
		}
		/// <summary>
		/// 開始速度を計算.
		/// </summary>
		public Vector2 GetJumpInitVel( float gravity , float dist ) {
			Vector2 vel = Vector2.zero;
			// Only the magnitude of gravity is used, so a negative gravity constant gives the same
			// result as a positive one.
			gravity = Mathf.Abs( gravity );
			// Launch speed needed to rise exactly height under constant gravity, from v squared =
			// 2 g h: with gravity 10 and height 5, vel.y is 10.
			vel.y = Mathf.Sqrt( 2.0f * gravity * height );
			// With the numbers above, 10 / 10 gives 1 second.
			float stpTimeY = Mathf.Abs( vel.y / gravity );//最高到達地点までの時間
			// sqrt(2 * 5 / 10) is again 1 second; this fall time always equals the rise time, so
			// the whole flight lasts twice the rise time.
			float lastTimeY = Mathf.Sqrt( 2.0f * height / gravity );//最高到達地点の高さから０に戻る時間
			float tmpTime = stpTimeY + lastTimeY;
			// Horizontal speed spreads dist evenly over the flight: dist 8 over 2 seconds gives
			// vel.x 4. With height 0 the flight time is 0 and float division gives infinity, or
			// NaN when dist is also 0; gravity 0 makes the time terms NaN.
			vel.x = dist / ( tmpTime );
			return vel;
		}
		/// <summary>
		/// JSON出力.
		/// </summary>
		public sysJson Export() {
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "dist" , distance );
			json.AddField( "height" , height );
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			distance = MiniJSONUtil.GetSafeFloat( json , "dist" );
			height = MiniJSONUtil.GetSafeFloat( json , "height" );
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			distance = json.GetFieldFloat( "dist" );
			height = json.GetFieldFloat( "height" );
			return true;
		}
	}
	/// <summary>
	/// チャージパラメータ.
	/// </summary>
	[System.Serializable]
	public class ChargeParamElement {
		/// <summary>発散位置を同期.</summary>
		public bool syncPos = false;
		/// <summary>発散向きを同期.</summary>
		public bool syncRot = false;
		/// <summary>発散タイミング.</summary>
		public appBossAction_Attack.Phase effPhase = appBossAction_Attack.Phase.StartLoop;
		/// <summary>エフェクトの先頭文字.</summary>
		public string effPrefix = string.Empty;
		/// <summary>SEの先頭文字.</summary>
		public string sePrefix = string.Empty;
		/// <summary>発散間隔.</summary>
		public float interval = 1f;
		/// <summary>表示オブジェクト.</summary>
		public string attachDst = string.Empty;
		/// <summary>オフセット.</summary>
		public Vector3 offset = Vector3.zero;
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public ChargeParamElement() {
		}
		/// <summary>
		/// JSON出力.
		/// </summary>
		public sysJson Export() {
			// Field names differ from keys: effPhase is phase, effPrefix is prefix, sePrefix is
			// se_prefix and attachDst is attach. effPhase is stored as its int value.
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "phase" , (int)effPhase );
			json.AddField( "prefix" , effPrefix );
			json.AddField( "se_prefix" , sePrefix );
			json.AddField( "interval" , interval );
			json.AddField( "attach" , attachDst );
			json.AddField( "offset" , offset );
			json.AddField( "syncPos" , syncPos );
			json.AddField( "syncRot" , syncRot );
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			// The stored int is cast to Phase without checking that a member with that value
			// exists.
			effPhase = (appBossAction_Attack.Phase)MiniJSONUtil.GetSafeInt( json , "phase" );
			effPrefix = MiniJSONUtil.GetSafeString( json , "prefix" );
			sePrefix = MiniJSONUtil.GetSafeString( json , "se_prefix" );
			// Only interval has an explicit fallback, so a missing interval reads as 1; the other
			// fields use the getters' defaults.
			interval = MiniJSONUtil.GetSafeFloat( json , "interval" , 1f );
			attachDst = MiniJSONUtil.GetSafeString( json , "attach" );
			offset = MiniJSONUtil.GetSafeVector3( json , "offset" );
			syncPos = MiniJSONUtil.GetSafeBool( json , "syncPos" );
			syncRot = MiniJSONUtil.GetSafeBool( json , "syncRot" );
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			effPhase = (appBossAction_Attack.Phase)json.GetFieldInt( "phase" );
			effPrefix = json.GetFieldString( "prefix" );
			sePrefix = json.GetFieldString( "se_prefix" );
			interval = json.GetFieldFloat( "interval" , 1f );
			attachDst = json.GetFieldString( "attach" );
			offset = json.GetFieldVector3( "offset" );
			syncPos = json.GetFieldBool( "syncPos" );
			syncRot = json.GetFieldBool( "syncRot" );
			return true;
		}
	}

	/// <summary>
	/// アンデット召喚パラメータ.
	/// </summary>
	[System.Serializable]
	public class CallUndeadParamElement {
		/// <summary>キャラID.</summary>
		public string charaId = string.Empty;
		/// <summary>キャラ召還する数.</summary>
		public int callNum = 0;
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public CallUndeadParamElement() {
		}
		/// <summary>
		/// JSON出力.
		/// </summary>
		public sysJson Export() {
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "charaId" , charaId );
			json.AddField( "callNum" , callNum );
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			charaId = MiniJSONUtil.GetSafeString( json , "charaId" );
			callNum = MiniJSONUtil.GetSafeInt( json , "callNum" );
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			charaId = json.GetFieldString( "charaId" );
			callNum = json.GetFieldInt( "callNum" );
			return true;
		}
	}
	/// <summary>
	/// 召喚パラメータ.
	/// </summary>
	[System.Serializable]
	public class SummonParamElement {
		/// <summary>召喚キャラID.</summary>
		public string charaId = string.Empty;
		/// <summary>召喚キャラレベル.</summary>
		public int lv = 1;
		/// <summary>召喚パラメータ.</summary>
		public Vector3 offset = Vector3.zero;
		/// <summary>地面テストを行うフラグ.</summary>
		public bool isFloor = true;
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public SummonParamElement() {
		}
		/// <summary>
		/// JSON出力.
		/// </summary>
		public sysJson Export() {
			// Writes all four fields, with offset as a vector and isFloor as a bool.
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "charaId" , charaId );
			json.AddField( "lv" , lv );
			json.AddField( "offset" , offset );
			json.AddField( "isFloor" , isFloor );
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			charaId = MiniJSONUtil.GetSafeString( json , "charaId" );
			// Unlike the field defaults of 1 for lv and true for isFloor, these reads have no
			// explicit fallback, so a missing key takes the getter's own default instead of the
			// initializer value.
			lv = MiniJSONUtil.GetSafeInt( json , "lv" );
			offset = MiniJSONUtil.GetSafeVector3( json , "offset" );
			isFloor = MiniJSONUtil.GetSafeBool( json , "isFloor" );
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			charaId = json.GetFieldString( "charaId" );
			lv = json.GetFieldInt( "lv" );
			offset = json.GetFieldVector3( "offset" );
			isFloor = json.GetFieldBool( "isFloor" );
			return true;
		}
	}
	/// <summary>
	/// 怒りパラメータ.
	/// </summary>
	[System.Serializable]
	public class AngerParamElement {
		/// <summary>怒り前の行動名.(複数ある場合には、ランダムで).</summary>
		public List<appBossAction_Anger.PreviousActionInfo> previousActions = new List<appBossAction_Anger.PreviousActionInfo>();
		/// <summary>怒り開始時の行動名.</summary>
		public string mainAction = string.Empty;
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public AngerParamElement() {
		}
		/// <summary>
		/// JSON出力.
		/// </summary>
		public sysJson Export() {
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			// With two or more previous actions each is written under previousAction0,
			// previousAction1 and so on. With one or none a single unnumbered previousAction key
			// is written, holding that action or null; Import accepts both layouts.
			if( previousActions.Count > 1 ) {
				for( int i = 0 ; i < previousActions.Count ; i++ ) {
					json.AddField( "previousAction" + i.ToString() , previousActions[i].Export() );
				}
			} else {
				sysJson paJson = null;
				if( previousActions.Count == 1 ) {
					paJson = previousActions[0].Export();
				}
				// For an empty list this writes previousAction with a null value.
				json.AddField( "previousAction" , paJson );
			}
			json.AddField( "mainAction" , mainAction );
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}

			// The list is rebuilt from scratch on every import.
			previousActions.Clear();
			int idx = 0;
			// Reads previousAction0, previousAction1 and so on until the first index with neither
			// a non-empty string nor an object, so a gap ends the scan and entries after it are
			// not read.
			while( true ) {
				System.Collections.IDictionary paJson = null;
				// A numbered entry may be a bare action-name string; the same key is read as an
				// object only when no non-empty string is found.
				string paStr = MiniJSONUtil.GetSafeString( json , "previousAction" + idx.ToString() , string.Empty );
				if( string.IsNullOrEmpty( paStr ) ) {
					paJson = MiniJSONUtil.GetSafeDictionary( json , "previousAction" + idx.ToString() );
					if( paJson == null ) {
						break;
					}
				}
				appBossAction_Anger.PreviousActionInfo paInfo = new appBossAction_Anger.PreviousActionInfo();
				if( string.IsNullOrEmpty( paStr ) ) {
					paInfo.Import( paJson );
				} else {
					// The string form sets only ActionName; the object form goes through
					// PreviousActionInfo.Import.
					paInfo.ActionName = paStr;
				}
				previousActions.Add( paInfo );
				idx++;
			}
			// Fallback for the unnumbered layout. It adds exactly one entry whether or not
			// previousAction exists, so after an import that finds no numbered entries the list
			// always holds one element.
			if( previousActions.Count <= 0 ) {
				System.Collections.IDictionary paJson = null;
				string paStr = MiniJSONUtil.GetSafeString( json , "previousAction" , string.Empty );
				if( string.IsNullOrEmpty( paStr ) ) {
					paJson = MiniJSONUtil.GetSafeDictionary( json , "previousAction" );
				}
				appBossAction_Anger.PreviousActionInfo paInfo = new appBossAction_Anger.PreviousActionInfo();
				if( string.IsNullOrEmpty( paStr ) ) {
					paInfo.Import( paJson );
				} else {
					paInfo.ActionName = paStr;
				}
				previousActions.Add( paInfo );
			}
			

			// mainAction is read last and does not depend on which previous-action layout was
			// found.
			mainAction = MiniJSONUtil.GetSafeString( json , "mainAction" );
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}


			// Mirrors the IDictionary overload step for step, using GetFieldString and GetField.
			previousActions.Clear();
			int idx = 0;
			while( true ) {
				sysJson paJson = null;
				string paStr = json.GetFieldString( "previousAction" + idx.ToString() , string.Empty );
				if( string.IsNullOrEmpty( paStr ) ) {
					paJson = json.GetField( "previousAction" + idx.ToString() );
					if( paJson == null ) {
						break;
					}
				}
				appBossAction_Anger.PreviousActionInfo paInfo = new appBossAction_Anger.PreviousActionInfo();
				if( string.IsNullOrEmpty( paStr ) ) {
					paInfo.Import( paJson );
				} else {
					paInfo.ActionName = paStr;
				}
				previousActions.Add( paInfo );
				idx++;
			}
			// As above, this branch always appends one entry; when previousAction is absent,
			// GetField's null result is what gets passed to PreviousActionInfo.Import.
			if( previousActions.Count <= 0 ) {
				sysJson paJson = null;
				string paStr = json.GetFieldString( "previousAction" , string.Empty );
				if( string.IsNullOrEmpty( paStr ) ) {
					paJson = json.GetField( "previousAction" );
				}
				appBossAction_Anger.PreviousActionInfo paInfo = new appBossAction_Anger.PreviousActionInfo();
				if( string.IsNullOrEmpty( paStr ) ) {
					paInfo.Import( paJson );
				} else {
					paInfo.ActionName = paStr;
				}
				previousActions.Add( paInfo );
			}

			mainAction = json.GetFieldString( "mainAction" );
			return true;
		}
		
	}
	/// <summary>
	/// 飛行移動パラメータ.
	/// </summary>
	[System.Serializable]
	public class MoveAirParamElement {
		/// <summary>移動距離X.</summary>
		public float distanceX = 0f;
		/// <summary>移動距離Y.</summary>
		public float distanceY = 0f;
		/// <summary>移動速度.</summary>
		public float speed = 1f;
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public MoveAirParamElement() {
		}
		/// <summary>
		/// JSON出力.
		/// </summary>
		public sysJson Export() {
			// distanceX and distanceY use the short keys distX and distY, which MoveAirParam and
			// MoveAirSplineParam also read from their own top level in the flat layout.
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "distX" , distanceX );
			json.AddField( "distY" , distanceY );
			json.AddField( "speed" , speed );
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			distanceX = MiniJSONUtil.GetSafeFloat( json , "distX" );
			distanceY = MiniJSONUtil.GetSafeFloat( json , "distY" );
			// speed falls back to 1 when missing; the two distances use the getter's default.
			speed = MiniJSONUtil.GetSafeFloat( json , "speed" , 1f );
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			distanceX = json.GetFieldFloat( "distX" );
			distanceY = json.GetFieldFloat( "distY" );
			speed = json.GetFieldFloat( "speed" , 1f );
			return true;
		}
	}
	/// <summary>
	/// 状態変更パラメータ.
	/// </summary>
	[System.Serializable]
	public class StatusParamElement {
		/// <summary>フラグをTrue/Falseどちらにするのか</summary>
		public bool flagOnOff = false;
		/// <summary>ステータス処理フラグID.</summary>
		public int flagId = 1;
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public StatusParamElement() {
		}
		/// <summary>
		/// JSON出力.
		/// </summary>
		public sysJson Export() {
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "flagId" , flagId );
			json.AddField( "flagOnOff" , flagOnOff );
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			// flagId starts at 1 in the field initializer, but a missing key here takes the
			// getter's default instead.
			flagId = MiniJSONUtil.GetSafeInt( json , "flagId" );
			flagOnOff = MiniJSONUtil.GetSafeBool( json , "flagOnOff" );
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			flagId = json.GetFieldInt( "flagId" );
			flagOnOff = json.GetFieldBool( "flagOnOff" );
			return true;
		}
	}
	/// <summary>
	/// 飛行移動2次関数パラメータ.
	/// </summary>
	[System.Serializable]
	public class MoveAirSplineParamElement {
		/// <summary>
		/// 移動距離X
		/// </summary>
		public float distanceX = 0f;
		/// <summary>
		/// 移動距離Y
		/// </summary>
		public float distanceY = 0f;
		/// <summary>
		/// 開始時の移動傾き.
		/// </summary>
		public float startSlope = 0f;
		/// <summary>
		/// 終了時の移動傾き.
		/// </summary>
		public float endSlope = 0f;

		/// <summary>
		/// スピードゲイン.
		/// </summary>
		public float speed = 1f;
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public MoveAirSplineParamElement() {
		}
		/// <summary>
		/// JSON出力.
		/// </summary>
		public sysJson Export() {
			// Shares the distX, distY and speed keys with MoveAirParamElement and adds startSlope
			// and endSlope.
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "distX" , distanceX );
			json.AddField( "distY" , distanceY );
			json.AddField( "speed" , speed );
			json.AddField( "startSlope" , startSlope );
			json.AddField( "endSlope" , endSlope );
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			distanceX = MiniJSONUtil.GetSafeFloat( json , "distX" );
			distanceY = MiniJSONUtil.GetSafeFloat( json , "distY" );
			speed = MiniJSONUtil.GetSafeFloat( json , "speed" , 1f );
			startSlope = MiniJSONUtil.GetSafeFloat( json , "startSlope" );
			endSlope = MiniJSONUtil.GetSafeFloat( json , "endSlope" );
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			distanceX = json.GetFieldFloat( "distX" );
			distanceY = json.GetFieldFloat( "distY" );
			speed = json.GetFieldFloat( "speed" , 1f );
			startSlope = json.GetFieldFloat( "startSlope" );
			endSlope = json.GetFieldFloat( "endSlope" );
			return true;
		}
	}
	/// <summary>
	/// 攻撃パラメータ.
	/// </summary>
	public class AttackParam : ParamBase {
		/// <summary>
		/// 攻撃位置パラメータ
		/// </summary>
		public AttackPosElement attackPosParam = new AttackPosElement();
		/// <summary>
		/// ループパラメータ.
		/// </summary>
		public LoopParamElement loopParam = new LoopParamElement();
		/// <summary>
		/// 追加の追加処理パラメータ.
		/// </summary>
		public AttackAdditionalProcessElement additionalProcessParam = new AttackAdditionalProcessElement();

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public AttackParam() {
		}

		/// <summary>
		/// JSON出力.
		/// </summary>
		public override sysJson Export() {
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			// Each element is nested under its own key: atkPos, loop and additionalProcessParam.
			// The fields are initialized at construction, so these null checks only skip an
			// element a caller has set to null.
			if( attackPosParam != null ) {
				json.AddField( "atkPos" , attackPosParam.Export() );
			}
			if( loopParam != null ) {
				json.AddField( "loop" , loopParam.Export() );
			}
			if( additionalProcessParam != null ) {
				json.AddField( "additionalProcessParam" , additionalProcessParam.Export() );
			}
			
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			// The nested layout keeps position data under atkPos; otherwise the flat keys atkNum,
			// posTbl and atkPlayer are read from this object's top level. The flat path accepts
			// only the array form of posTbl, and both paths append to posList.
			if( json.Contains( "atkPos" ) ) {
				attackPosParam.Import( MiniJSONUtil.GetSafeDictionary( json , "atkPos" ) );
			} else {
				attackPosParam.atkNum = MiniJSONUtil.GetSafeInt( json , "atkNum" );

				System.Collections.IList list = MiniJSONUtil.GetSafeList( json , "posTbl" );
				if( list != null ) {
					for( int i = 0; i < list.Count; i++ ) {
						attackPosParam.posList.Add( MiniJSONUtil.GetSafeVector2( list , i ) );
					}
				}
				attackPosParam.atkPlayerRate = MiniJSONUtil.GetSafeFloat( json , "atkPlayer" );
			}
			// Same nested-or-flat choice for loop timing: a nested loop object, or startLoop,
			// readyLoop and fireLoop at the top level.
			if( json.Contains( "loop" ) ) {
				loopParam.Import( MiniJSONUtil.GetSafeDictionary( json , "loop" ) );
			} else {
				loopParam.startLoopTime = MiniJSONUtil.GetSafeFloat( json , "startLoop" );
				loopParam.readyLoopTime = MiniJSONUtil.GetSafeFloat( json , "readyLoop" );
				loopParam.fireLoopTime = MiniJSONUtil.GetSafeFloat( json , "fireLoop" );
			}
			// Additional processes have no flat form; when the key is missing the existing list is
			// left untouched.
			if( json.Contains( "additionalProcessParam" ) ) {
				additionalProcessParam.Import( MiniJSONUtil.GetSafeDictionary( json , "additionalProcessParam" ) );
			}
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			// Same nested-or-flat decisions as the IDictionary overload, with HasField testing for
			// each key.
			if( json.HasField( "atkPos" ) ) {
				attackPosParam.Import( json.GetField( "atkPos" ) );
			} else {
				attackPosParam.atkNum = json.GetFieldInt( "atkNum" );

				sysJson vals = json.GetField( "posTbl" );
				if( vals != null ) {
					sysJson[] tbl = vals.ToArray();
					for( int i = 0; i < tbl.Length; i++ ) {
						attackPosParam.posList.Add( tbl[i].vct2 );
					}
				}

				attackPosParam.atkPlayerRate = json.GetFieldFloat( "atkPlayer" );
			}
			if( json.HasField( "loop" ) ) {
				loopParam.Import( json.GetField( "loop" ) );
			} else {
				loopParam.startLoopTime = json.GetFieldFloat( "startLoop" );
				loopParam.readyLoopTime = json.GetFieldFloat( "readyLoop" );
				loopParam.fireLoopTime = json.GetFieldFloat( "fireLoop" );
			}
			if( json.HasField( "additionalProcessParam" ) ) {
				additionalProcessParam.Import( json.GetField( "additionalProcessParam" ) );
			}
			return true;
		}
	}
	/// <summary>
	/// 攻撃突進パラメータ.
	/// </summary>
	[System.Serializable]
	public class MoveAttackParam : ParamBase {
		/// <summary>ガードのキャンセルダメージ量.</summary>
		public float cancelDamageAmount = 0f;
		/// <summary>壁に当たってもとまらにゃい.</summary>
		public bool ignoreWallHit = false;
		/// <summary>2人ガード時のキャンセルダメージ倍率.</summary>
		public float cancelDamageRateTwo = 1f;
		/// <summary>3人ガード時のキャンセルダメージ倍率.</summary>
		public float cancelDamageRateThree = 1f;
		/// <summary>キャンセルダメージ時に再生するアニメ.</summary>
		public string cancelDamageAnimation = string.Empty;
		/// <summary>
		/// ループパラメータ.
		/// </summary>
		public LoopParamElement loopParam = new LoopParamElement();
		/// <summary>
		/// 突進パラメータ.
		/// </summary>
		public MoveAttackParamElement moveParam = new MoveAttackParamElement();

		/// <summary>
		/// 追加の追加処理パラメータ.
		/// </summary>
		public AttackAdditionalProcessElement additionalProcessParam = new AttackAdditionalProcessElement();

		/// <summary>
		/// 移動先位置を取得する
		/// </summary>
		public Vector2 GetMoveDstPos( Vector3 current , Vector3 appear ) {
			// The Vector3 to Vector2 conversion drops z and only x changes: current (10, 2, 5)
			// with distanceX 3 gives (7, 2), so a positive distanceX moves toward smaller x.
			Vector2 dst = current;
			dst.x -= moveParam.distanceX;
			return dst;
		}

		/// <summary>
		/// JSON出力.
		/// </summary>
		public override sysJson Export() {
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "ignoreWallHit" , ignoreWallHit );
			// The cancel-damage keys are Japanese string literals shared with ChargeAttackParam
			// and RecoverParam; Export and Import must use exactly the same text.
			json.AddField( "キャンセルダメージ量" , cancelDamageAmount );
			json.AddField( "キャンセルダメージ量2人マルチ時倍率" , cancelDamageRateTwo );
			json.AddField( "キャンセルダメージ量3人マルチ時倍率" , cancelDamageRateThree );
			json.AddField( "キャンセルアニメ" , cancelDamageAnimation );
			if( loopParam != null ) {
				json.AddField( "loop" , loopParam.Export() );
			}
			if( moveParam != null ) {
				json.AddField( "move" , moveParam.Export() );
			}
			if( additionalProcessParam != null ) {
				json.AddField( "additionalProcessParam" , additionalProcessParam.Export() );
			}
			return json;
		}


		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			// ignoreWallHit falls back to false and both multi-player cancel rates fall back to 1;
			// the amount and the animation name use the getters' defaults.
			ignoreWallHit = MiniJSONUtil.GetSafeBool( json , "ignoreWallHit" , false );
			cancelDamageAmount = MiniJSONUtil.GetSafeFloat( json , "キャンセルダメージ量" );
			cancelDamageRateTwo = MiniJSONUtil.GetSafeFloat( json , "キャンセルダメージ量2人マルチ時倍率" , 1f );
			cancelDamageRateThree = MiniJSONUtil.GetSafeFloat( json , "キャンセルダメージ量3人マルチ時倍率" , 1f );
			cancelDamageAnimation = MiniJSONUtil.GetSafeString( json , "キャンセルアニメ" );
			// Loop data may be nested under loop or flat at the top level, as in AttackParam.
			if( json.Contains( "loop" ) ) {
				loopParam.Import( MiniJSONUtil.GetSafeDictionary( json , "loop" ) );
			} else {
				loopParam.startLoopTime = MiniJSONUtil.GetSafeFloat( json , "startLoop" );
				loopParam.readyLoopTime = MiniJSONUtil.GetSafeFloat( json , "readyLoop" );
				loopParam.fireLoopTime = MiniJSONUtil.GetSafeFloat( json , "fireLoop" );
			}
			// Unlike loop, the move element has no flat layout: it is always read from the move
			// key, so a missing key hands the getter's missing-key result to
			// MoveAttackParamElement.Import.
			if( moveParam != null ) {
				moveParam.Import( MiniJSONUtil.GetSafeDictionary( json , "move" ) );
			}
			// Additional processes are read only when their key exists, leaving the current list
			// otherwise.
			if( json.Contains( "additionalProcessParam" ) ) {
				additionalProcessParam.Import( MiniJSONUtil.GetSafeDictionary( json , "additionalProcessParam" ) );
			}
			return true;
		}
		/// <summary>
		/// sysJson counterpart of the overload above, with the same keys, fallbacks and order.
		/// </summary>
		public override bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			ignoreWallHit = json.GetFieldBool( "ignoreWallHit" , false );
			cancelDamageAmount = json.GetFieldFloat( "キャンセルダメージ量" );
			cancelDamageRateTwo = json.GetFieldFloat( "キャンセルダメージ量2人マルチ時倍率" , 1f );
			cancelDamageRateThree = json.GetFieldFloat( "キャンセルダメージ量3人マルチ時倍率" , 1f );
			cancelDamageAnimation = json.GetFieldString( "キャンセルアニメ" );
			if( json.HasField( "loop" ) ) {
				loopParam.Import( json.GetField( "loop" ) );
			} else {
				loopParam.startLoopTime = json.GetFieldFloat( "startLoop" );
				loopParam.readyLoopTime = json.GetFieldFloat( "readyLoop" );
				loopParam.fireLoopTime = json.GetFieldFloat( "fireLoop" );
			}
			if( moveParam != null ) {
				// GetField yields null for a missing move key, as the null checks elsewhere in
				// this file show; MoveAttackParamElement.Import then returns false and keeps its
				// current values.
				moveParam.Import( json.GetField( "move" ) );
			}
			if( json.HasField( "additionalProcessParam" ) ) {
				additionalProcessParam.Import( json.GetField( "additionalProcessParam" ) );
			}
			return true;
		}
	}
	/// <summary>
	/// 攻撃ジャンプパラメータ.
	/// </summary>
	[System.Serializable]
	public class JumpAttackParam : ParamBase {
		/// <summary>
		/// ループパラメータ.
		/// </summary>
		public LoopParamElement loopParam = new LoopParamElement();
		/// <summary>
		/// ジャンプパラメータ.
		/// </summary>
		public JumpParamElement jumpParam = new JumpParamElement();

		/// <summary>
		/// 追加の追加処理パラメータ.
		/// </summary>
		public AttackAdditionalProcessElement additionalProcessParam = new AttackAdditionalProcessElement();

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public JumpAttackParam() {
		}

		/// <summary>
		/// JSON出力.
		/// </summary>
		public override sysJson Export() {
			// Nests loop, jump and additionalProcessParam; no jump data is written at the top
			// level.
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			if( loopParam != null ) {
				json.AddField( "loop" , loopParam.Export() );
			}
			if( jumpParam != null ) {
				json.AddField( "jump" , jumpParam.Export() );
			}
			if( additionalProcessParam != null ) {
				json.AddField( "additionalProcessParam" , additionalProcessParam.Export() );
			}
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			if( json.Contains( "loop" ) ) {
				loopParam.Import( MiniJSONUtil.GetSafeDictionary( json , "loop" ) );
			} else {
				loopParam.startLoopTime = MiniJSONUtil.GetSafeFloat( json , "startLoop" );
				loopParam.readyLoopTime = MiniJSONUtil.GetSafeFloat( json , "readyLoop" );
				loopParam.fireLoopTime = MiniJSONUtil.GetSafeFloat( json , "fireLoop" );
			}
			// Unlike JumpParam and BackStepParam, the jump element has no flat dist and height
			// layout here; it is always read from the jump key.
			if( jumpParam != null ) {
				jumpParam.Import( MiniJSONUtil.GetSafeDictionary( json , "jump" ) );
			}
			if( json.Contains( "additionalProcessParam" ) ) {
				additionalProcessParam.Import( MiniJSONUtil.GetSafeDictionary( json , "additionalProcessParam" ) );
			}
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			if( json.HasField( "loop" ) ) {
				loopParam.Import( json.GetField( "loop" ) );
			} else {
				loopParam.startLoopTime = json.GetFieldFloat( "startLoop" );
				loopParam.readyLoopTime = json.GetFieldFloat( "readyLoop" );
				loopParam.fireLoopTime = json.GetFieldFloat( "fireLoop" );
			}
			if( jumpParam != null ) {
				jumpParam.Import( json.GetField( "jump" ) );
			}
			if( json.HasField( "additionalProcessParam" ) ) {
				additionalProcessParam.Import( json.GetField( "additionalProcessParam" ) );
			}
			return true;
		}
	}
	/// <summary>
	/// チャージ攻撃パラメータ.
	/// </summary>
	[System.Serializable]
	public class ChargeAttackParam : ParamBase {
		/// <summary>ガードのキャンセルダメージ量.</summary>
		public float cancelDamageAmount = 0f;
		/// <summary>2人ガード時のキャンセルダメージ倍率.</summary>
		public float cancelDamageRateTwo = 1f;
		/// <summary>3人ガード時のキャンセルダメージ倍率.</summary>
		public float cancelDamageRateThree = 1f;
		/// <summary>キャンセルダメージ時に再生するアニメ.</summary>
		public string cancelDamageAnimation = string.Empty;
		/// <summary>
		/// ループパラメータ.
		/// </summary>
		public LoopParamElement loopParam = new LoopParamElement();
		/// <summary>
		/// チャージパラメータ.
		/// </summary>
		public ChargeParamElement chargeParam = new ChargeParamElement();

		/// <summary>
		/// 追加の追加処理パラメータ.
		/// </summary>
		public AttackAdditionalProcessElement additionalProcessParam = new AttackAdditionalProcessElement();

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public ChargeAttackParam() {
		}
		/// <summary>
		/// JSON出力.
		/// </summary>
		public override sysJson Export() {
			// Writes the four cancel-damage values at the top level, then nests loop, charge and
			// additionalProcessParam. ZakoSummonParam calls this and adds its summon keys to the
			// same object.
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "キャンセルダメージ量" , cancelDamageAmount );
			json.AddField( "キャンセルダメージ量2人マルチ時倍率" , cancelDamageRateTwo );
			json.AddField( "キャンセルダメージ量3人マルチ時倍率" , cancelDamageRateThree );
			json.AddField( "キャンセルアニメ" , cancelDamageAnimation );
			if( loopParam != null ) {
				json.AddField( "loop" , loopParam.Export() );
			}
			if( chargeParam != null ) {
				json.AddField( "charge" , chargeParam.Export() );
			}
			if( additionalProcessParam != null ) {
				json.AddField( "additionalProcessParam" , additionalProcessParam.Export() );
			}
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			cancelDamageAmount = MiniJSONUtil.GetSafeFloat( json , "キャンセルダメージ量" );
			// Both multi-player rates fall back to 1 when absent; cancelDamageAmount and the
			// animation name use the getters' defaults.
			cancelDamageRateTwo = MiniJSONUtil.GetSafeFloat( json , "キャンセルダメージ量2人マルチ時倍率" , 1f );
			cancelDamageRateThree = MiniJSONUtil.GetSafeFloat( json , "キャンセルダメージ量3人マルチ時倍率" , 1f );
			cancelDamageAnimation = MiniJSONUtil.GetSafeString( json , "キャンセルアニメ" );
			if( json.Contains( "loop" ) ) {
				loopParam.Import( MiniJSONUtil.GetSafeDictionary( json , "loop" ) );
			} else {
				loopParam.startLoopTime = MiniJSONUtil.GetSafeFloat( json , "startLoop" );
				loopParam.readyLoopTime = MiniJSONUtil.GetSafeFloat( json , "readyLoop" );
				loopParam.fireLoopTime = MiniJSONUtil.GetSafeFloat( json , "fireLoop" );
			}

			// charge is imported without a presence check, so a missing key hands the getter's
			// missing-key result to ChargeParamElement.Import, whose null check then leaves the
			// charge values unchanged when that result is null.
			chargeParam.Import( MiniJSONUtil.GetSafeDictionary( json , "charge" ) );
			if( json.Contains( "additionalProcessParam" ) ) {
				additionalProcessParam.Import( MiniJSONUtil.GetSafeDictionary( json , "additionalProcessParam" ) );
			}
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			cancelDamageAmount = json.GetFieldFloat( "キャンセルダメージ量" );
			cancelDamageRateTwo = json.GetFieldFloat( "キャンセルダメージ量2人マルチ時倍率" , 1f );
			cancelDamageRateThree = json.GetFieldFloat( "キャンセルダメージ量3人マルチ時倍率" , 1f );
			cancelDamageAnimation = json.GetFieldString( "キャンセルアニメ" );
			if( json.HasField( "loop" ) ) {
				loopParam.Import( json.GetField( "loop" ) );
			} else {
				loopParam.startLoopTime = json.GetFieldFloat( "startLoop" );
				loopParam.readyLoopTime = json.GetFieldFloat( "readyLoop" );
				loopParam.fireLoopTime = json.GetFieldFloat( "fireLoop" );
			}

			// Same unconditional read of charge through GetField.
			chargeParam.Import( json.GetField( "charge" ) );
			if( json.HasField( "additionalProcessParam" ) ) {
				additionalProcessParam.Import( json.GetField( "additionalProcessParam" ) );
			}
			return true;
		}
	}
	/// <summary>
	/// 移動パラメータ.
	/// </summary>
	[System.Serializable]
	public class MoveParam : ParamBase {
		/// <summary>移動ターゲットタイプ.</summary>
		public TargetType targetType = TargetType.DISTANCE;
		/// <summary>向きを変えないようにするかのフラグ.</summary>
		public bool dispDircLock = false;
		/// <summary>壁に当たっても止まらないか.</summary>
		public bool ignoreWallHit = false;
		/// <summary>
		/// 移動パラメータ.
		/// </summary>
		public MoveParamElement moveParam = new MoveParamElement();
		/// <summary>
		/// 移動先位置を取得する
		/// </summary>
		public Vector2 GetMoveDstPos( Vector3 current , Vector3 appear ) {
			// Starts from current's x and y. DISTANCE subtracts distance from x, so current (10,
			// 2) with distance 4 gives (6, 2). APPEAR_POS takes appear's x and y, and any other
			// value, ABSOLUTE_POS included, returns current unchanged.
			Vector2 dst = current;
			switch( targetType ) {
			case TargetType.DISTANCE:
				dst.x -= moveParam.distance;
				break;
			case TargetType.APPEAR_POS:
				dst = appear;
				break;
			}
			return dst;
		}
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public MoveParam() {
		}
		/// <summary>
		/// JSON出力.
		/// </summary>
		public override sysJson Export() {
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			// targetType is written as its int value under target, the key all the move-type
			// parameters share.
			json.AddField( "target" , (int)targetType );
			json.AddField( "dispDircLock" , dispDircLock );
			json.AddField( "ignoreWallHit" , ignoreWallHit );
			if( moveParam != null ) {
				json.AddField( "move" , moveParam.Export() );
			}
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			// A missing target reads as DISTANCE. A stored int outside the enum is cast without
			// checking and takes the unchanged-position path in GetMoveDstPos.
			targetType = (TargetType)MiniJSONUtil.GetSafeInt( json , "target" ,(int)TargetType.DISTANCE );
			dispDircLock = MiniJSONUtil.GetSafeBool( json , "dispDircLock" , false );
			ignoreWallHit = MiniJSONUtil.GetSafeBool( json , "ignoreWallHit" , false );
			// Nested move object, or the flat dist and speed keys; speed falls back to 1 in both
			// layouts.
			if( json.Contains( "move" ) ) {
				moveParam.Import( MiniJSONUtil.GetSafeDictionary( json , "move" ) );
			} else {
				moveParam.distance = MiniJSONUtil.GetSafeFloat( json , "dist" );
				moveParam.speed = MiniJSONUtil.GetSafeFloat( json , "speed" , 1f );
			}
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			targetType = (TargetType)json.GetFieldInt( "target" , (int)TargetType.DISTANCE );
			dispDircLock = json.GetFieldBool( "dispDircLock" , false );
			ignoreWallHit = json.GetFieldBool( "ignoreWallHit" , false );
			if( json.HasField( "move" ) ) {
				moveParam.Import( json.GetField( "move" ) );
			} else {
				moveParam.distance = json.GetFieldFloat( "dist" );
				moveParam.speed = json.GetFieldFloat( "speed" , 1f );
			}
			return true;
		}
	}
	/// <summary>
	/// ジャンプパラメータ.
	/// </summary>
	[System.Serializable]
	public class JumpParam : ParamBase {
		/// <summary>
		/// ジャンプパラメータ.
		/// </summary>
		public JumpParamElement jumpParam = new JumpParamElement();

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public JumpParam() {
		}

		/// <summary>
		/// JSON出力.
		/// </summary>
		public override sysJson Export() {
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			if( jumpParam != null ) {
				json.AddField( "jump" , jumpParam.Export() );
			}
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			// Nested jump object, or flat dist and height at this object's top level.
			if( json.Contains( "jump" ) ) {
				jumpParam.Import( MiniJSONUtil.GetSafeDictionary( json , "jump" ) );
			} else {
				jumpParam.distance = MiniJSONUtil.GetSafeFloat( json , "dist" );
				jumpParam.height = MiniJSONUtil.GetSafeFloat( json , "height" );
			}

			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			if( json.HasField( "jump" ) ) {
				jumpParam.Import( json.GetField( "jump" ) );
			} else {
				jumpParam.distance = json.GetFieldFloat( "dist" );
				jumpParam.height = json.GetFieldFloat( "height" );
			}
			return true;
		}
	}
	/// <summary>
	/// バックステップパラメータ.
	/// </summary>
	[System.Serializable]
	public class BackStepParam : ParamBase {
		/// <summary>移動ターゲットタイプ.</summary>
		public TargetType targetType = TargetType.DISTANCE;
		/// <summary>
		/// ジャンプパラメータ.
		/// </summary>
		public JumpParamElement jumpParam = new JumpParamElement();
		/// <summary>
		/// 移動開始速度を取得する
		/// </summary>
		public Vector2 GetJumpInitVel( float gravity , float appearDist ) {
			// DISTANCE uses the stored jump distance and APPEAR_POS replaces it with appearDist;
			// any other value, such as ABSOLUTE_POS, falls through to the stored distance. Height
			// always comes from jumpParam.
			switch( targetType ) {
			case TargetType.DISTANCE:
				return jumpParam.GetJumpInitVel( gravity );
			case TargetType.APPEAR_POS:
				return jumpParam.GetJumpInitVel( gravity , appearDist );
			}
			return jumpParam.GetJumpInitVel( gravity );
		}
		/// <summary>
		/// 移動先位置を取得する
		/// </summary>
		public Vector2 GetDestPos( Vector3 current , Vector3 appear ) {
			// Same destination rule as MoveParam.GetMoveDstPos, but subtracting
			// jumpParam.distance: current (10, 2) with distance 3 gives (7, 2).
			Vector2 dst = current;
			switch( targetType ) {
			case TargetType.DISTANCE:
				dst.x -= jumpParam.distance;
				break;
			case TargetType.APPEAR_POS:
				dst = appear;
				break;
			}
			return dst;
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public BackStepParam() {
		}

		/// <summary>
		/// JSON出力.
		/// </summary>
		public override sysJson Export() {
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "target" , (int)targetType );
			if( jumpParam != null ) {
				json.AddField( "jump" , jumpParam.Export() );
			}
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			// A missing target reads as DISTANCE; the jump data may be nested or flat.
			targetType = (TargetType)MiniJSONUtil.GetSafeInt( json , "target" , (int)TargetType.DISTANCE );
			if( json.Contains( "jump" ) ) {
				jumpParam.Import( MiniJSONUtil.GetSafeDictionary( json , "jump" ) );
			} else {
				jumpParam.distance = MiniJSONUtil.GetSafeFloat( json , "dist" );
				jumpParam.height = MiniJSONUtil.GetSafeFloat( json , "height" );
			}
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			targetType = (TargetType)json.GetFieldInt( "target" , (int)TargetType.DISTANCE );
			if( json.HasField( "jump" ) ) {
				jumpParam.Import( json.GetField( "jump" ) );
			} else {
				jumpParam.distance = json.GetFieldFloat( "dist" );
				jumpParam.height = json.GetFieldFloat( "height" );
			}
			return true;
		}
	}
	/// <summary>
	/// 召喚パラメータ.
	/// </summary>
	[System.Serializable]
	public class SummonParam : ParamBase {
		/// <summary>
		/// 召喚パラメータ.
		/// </summary>
		public SummonParamElement summonParam = new SummonParamElement();
		/// <summary>
		/// ループパラメータ.
		/// </summary>
		public LoopParamElement loopParam = new LoopParamElement();

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public SummonParam() {
		}

		/// <summary>
		/// JSON出力.
		/// </summary>
		public override sysJson Export() {
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			if( summonParam != null ) {
				json.AddField( "summon" , summonParam.Export() );
			}
			if( loopParam != null ) {
				json.AddField( "loop" , loopParam.Export() );
			}
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			// The summon element is read only when its key exists and otherwise keeps its values;
			// loop keeps the flat layout as an alternative.
			if( json.Contains( "summon" ) ) {
				summonParam.Import( MiniJSONUtil.GetSafeDictionary( json , "summon" ) );
			}
			if( json.Contains( "loop" ) ) {
				loopParam.Import( MiniJSONUtil.GetSafeDictionary( json , "loop" ) );
			} else {
				loopParam.startLoopTime = MiniJSONUtil.GetSafeFloat( json , "startLoop" );
				loopParam.readyLoopTime = MiniJSONUtil.GetSafeFloat( json , "readyLoop" );
				loopParam.fireLoopTime = MiniJSONUtil.GetSafeFloat( json , "fireLoop" );
			}
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			if( json.HasField( "summon" ) ) {
				summonParam.Import( json.GetField( "summon" ) );
			}
			if( json.HasField( "loop" ) ) {
				loopParam.Import( json.GetField( "loop" ) );
			} else {
				loopParam.startLoopTime = json.GetFieldFloat( "startLoop" );
				loopParam.readyLoopTime = json.GetFieldFloat( "readyLoop" );
				loopParam.fireLoopTime = json.GetFieldFloat( "fireLoop" );
			}
			return true;
		}
	}
	/// <summary>
	/// 怒る.
	/// </summary>
	[System.Serializable]
	public class AngerParam : ParamBase {
		/// <summary>怒りパラメータ.</summary>
		public AngerParamElement angerParam = new AngerParamElement();
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public AngerParam() {
		}
		/// <summary>
		/// JSON出力.
		/// </summary>
		public override sysJson Export() {
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			if( angerParam != null ) {
				json.AddField( "anger" , angerParam.Export() );
			}
			return json;
		}

		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}

			// Without an anger key the element is left untouched, including its previous-action
			// list and mainAction.
			if( json.Contains( "anger" ) ) {
				angerParam.Import( MiniJSONUtil.GetSafeDictionary( json , "anger" ) );
			}
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}

			if( json.HasField( "anger" ) ) {
				angerParam.Import( json.GetField( "anger" ) );
			}
			return true;
		}
	}
	/// <summary>
	/// 飛行移動パラメータ.
	/// </summary>
	[System.Serializable]
	public class MoveAirParam : ParamBase {
		/// <summary>移動ターゲットタイプ.</summary>
		public TargetType targetType = TargetType.DISTANCE;
		/// <summary>
		/// 移動パラメータ.
		/// </summary>
		public MoveAirParamElement moveParam = new MoveAirParamElement();

		/// <summary>
		/// 移動先位置を取得する
		/// </summary>
		public Vector2 GetMoveDstPos( Vector3 current , Vector3 appear , ref Vector3 v ) {
			// v is both input and output. DISTANCE sets it from distanceX and distanceY and adds
			// it to current; APPEAR_POS makes it the vector from current to appear. For any other
			// type v keeps the caller's x and y while dst stays at current.
			Vector2 dst = current;
			switch( targetType ) {
			case TargetType.DISTANCE:
				v.x = moveParam.distanceX;
				v.y = moveParam.distanceY;
				dst += (Vector2)v;
				break;
			case TargetType.APPEAR_POS:
				v = appear - current;
				dst = appear;
				break;
			}
			// z is cleared before normalizing so the direction lies purely in the x-y plane.
			v.z = 0f;
			// Unity's Normalize sets a vector too small to normalize to zero, so a zero offset
			// leaves v at zero.
			v.Normalize();
			// Speed scales quadratically, by 0.1 times speed squared. With distanceX 3, distanceY
			// 4 and speed 2, the direction (0.6, 0.8) is scaled by 0.4 to (0.24, 0.32), while the
			// returned destination is current plus (3, 4).
			v = v * ( moveParam.speed * 0.1f * moveParam.speed );
			return dst;
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public MoveAirParam() {
		}

		/// <summary>
		/// JSON出力.
		/// </summary>
		public override sysJson Export() {
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "target" , (int)targetType );
			if( moveParam != null ) {
				json.AddField( "move" , moveParam.Export() );
			}
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			// A missing target reads as DISTANCE; the move data may be nested or flat, with speed
			// falling back to 1 either way.
			targetType = (TargetType)MiniJSONUtil.GetSafeInt( json , "target" , (int)TargetType.DISTANCE );
			if( json.Contains( "move" ) ) {
				moveParam.Import( MiniJSONUtil.GetSafeDictionary( json , "move" ) );
			} else {
				moveParam.distanceX = MiniJSONUtil.GetSafeFloat( json , "distX" );
				moveParam.distanceY = MiniJSONUtil.GetSafeFloat( json , "distY" );
				moveParam.speed = MiniJSONUtil.GetSafeFloat( json , "speed" , 1f );
			}
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			targetType = (TargetType)json.GetFieldInt( "target" , (int)TargetType.DISTANCE );
			if( json.HasField( "move" ) ) {
				moveParam.Import( json.GetField( "move" ) );
			} else {
				moveParam.distanceX = json.GetFieldFloat( "distX" );
				moveParam.distanceY = json.GetFieldFloat( "distY" );
				moveParam.speed = json.GetFieldFloat( "speed" , 1f );
			}
			return true;
		}
	}
	/// <summary>
	/// 飛行移動パラメータ.
	/// </summary>
	[System.Serializable]
	public class MoveAirToTargetParam : ParamBase {
		/// <summary>
		/// MoveType has no initializer, so a new instance holds the enum value 0 until Import sets
		/// it.
		/// </summary>
		public appBossAction_MoveAirToTarget.MoveType	MoveType;
		public Vector3									TargetPos = Vector3.zero;
		public float									SpeedRate = 1f;
		/// <summary>
		/// SpecialTarget starts at NONE here, but Import falls back to the int -1 when the key is
		/// missing.
		/// </summary>
		public appBossAction_MoveAirToTarget.SpecialTargetType	SpecialTarget = appBossAction_MoveAirToTarget.SpecialTargetType.NONE;
		public string									TargetObjectRefID = string.Empty;
		public Vector3									TargetOffset = Vector3.zero;
		public float									RotateZ = 0;
		public float									RotateStartTiming = 0;
		public bool										IsFlip = false;

		public MoveAirToTargetParam() {
		}

		/// <summary>
		/// Each field is written under a key equal to its own name, with the two enums as ints.
		/// </summary>
		public override sysJson Export() {
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "TargetPos" , TargetPos );
			json.AddField( "SpeedRate" , SpeedRate );
			json.AddField( "MoveType" , (int)MoveType );
			json.AddField( "SpecialTarget" , (int)SpecialTarget );
			json.AddField( "TargetObjectRefID" , TargetObjectRefID );
			json.AddField( "TargetOffset" , TargetOffset );
			json.AddField( "RotateZ" , RotateZ );
			json.AddField( "RotateStartTiming" , RotateStartTiming );
			json.AddField( "IsFlip" , IsFlip );

			return json;
		}

		/// <summary>
		/// Every key has an explicit fallback: missing MoveType reads as 0, SpecialTarget as -1
		/// cast to the enum, SpeedRate as 1, and the rest as zero, empty or false.
		/// </summary>
		public override bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			TargetPos = MiniJSONUtil.GetSafeVector3( json , "TargetPos" , Vector3.zero );
			SpeedRate = MiniJSONUtil.GetSafeFloat( json , "SpeedRate" , 1f );
			MoveType = (appBossAction_MoveAirToTarget.MoveType)MiniJSONUtil.GetSafeInt( json , "MoveType" , 0 );
			SpecialTarget = (appBossAction_MoveAirToTarget.SpecialTargetType)MiniJSONUtil.GetSafeInt( json , "SpecialTarget" , -1 );
			TargetObjectRefID = MiniJSONUtil.GetSafeString( json , "TargetObjectRefID" , string.Empty );
			TargetOffset = MiniJSONUtil.GetSafeVector3( json , "TargetOffset" , Vector3.zero );
			RotateZ = MiniJSONUtil.GetSafeFloat( json , "RotateZ" , 0 );
			RotateStartTiming = MiniJSONUtil.GetSafeFloat( json , "RotateStartTiming" , 0 );
			IsFlip = MiniJSONUtil.GetSafeBool( json , "IsFlip" , false );

			return true;
		}
		/// <summary>
		/// Same keys and fallbacks, read through the sysJson getters.
		/// </summary>
		public override bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}

			TargetPos = json.GetFieldVector3( "TargetPos" , Vector3.zero );
			SpeedRate = json.GetFieldFloat( "SpeedRate" , 1f );
			MoveType = (appBossAction_MoveAirToTarget.MoveType)json.GetFieldInt( "MoveType" , 0 );
			SpecialTarget = (appBossAction_MoveAirToTarget.SpecialTargetType)json.GetFieldInt( "SpecialTarget" , -1 );
			TargetObjectRefID = json.GetFieldString( "TargetObjectRefID" , string.Empty );
			TargetOffset = json.GetFieldVector3( "TargetOffset" , Vector3.zero );
			RotateZ = json.GetFieldFloat( "RotateZ" , 0 );
			RotateStartTiming = json.GetFieldFloat( "RotateStartTiming" , 0 );
			IsFlip = json.GetFieldBool( "IsFlip" , false );
			
			return true;
		}
	}
	/// <summary>
	/// 飛行移動2次関数パラメータ.
	/// </summary>
	[System.Serializable]
	public class MoveAirSplineParam : ParamBase {
		/// <summary>移動ターゲットタイプ.</summary>
		public TargetType targetType = TargetType.DISTANCE;
		/// <summary>
		/// 移動パラメータ.
		/// </summary>
		public MoveAirSplineParamElement moveParam = new MoveAirSplineParamElement();

		/// <summary>
		/// 移動先位置を取得する
		/// </summary>
		public Vector3 GetMoveDstPos( Vector3 current , Vector3 appear ) {
			// Returns a full Vector3. DISTANCE keeps current's z, APPEAR_POS takes appear's z, and
			// ABSOLUTE_POS adds the area's z components to current.z.
			Vector3 dst = current;
			switch( targetType ) {
			case TargetType.DISTANCE:
				//相対位置
				dst.x += moveParam.distanceX;
				// DISTANCE is relative and additive here, unlike MoveParam, which subtracts:
				// current (10, 2) with distanceX 3 and distanceY 1 gives (13, 3).
				dst.y += moveParam.distanceY;
				break;
			case TargetType.APPEAR_POS:
				//絶対位置
				dst = appear;
				break;
			case TargetType.ABSOLUTE_POS:
				//絶対位置(相対値入力の状態で)
				dst = new Vector3( moveParam.distanceX , moveParam.distanceY , current.z );
				//ステージ座標に入力されている値を反映させるのだ
				appStageSetting.AreaInfo areaInfo = appTeamManager.localTeam.stageSetting.GetCurrentArea();
				// When the current area is known, the distances count from that area's offset plus
				// start: offset (100, 0, 0), start (5, 2, 0), distanceX 3 and distanceY 1 give
				// (108, 3, current.z). With no area the raw distances are used directly as
				// coordinates. This is the only case that reads stage state.
				if( areaInfo != null ) {
					Vector3 startWk = areaInfo.offset + areaInfo.start;
					dst = startWk + dst;
				}
				break;
			}
			return dst;
		}


		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public MoveAirSplineParam() {
		}
		
		/// <summary>
		/// JSON出力.
		/// </summary>
		public override sysJson Export() {
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "target" , (int)targetType );
			if( moveParam != null ) {
				json.AddField( "move" , moveParam.Export() );
			}
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			// A missing target reads as DISTANCE; the flat layout reads the same five keys the
			// element writes, with speed falling back to 1.
			targetType = (TargetType)MiniJSONUtil.GetSafeInt( json , "target" , (int)TargetType.DISTANCE );
			if( json.Contains( "move" ) ) {
				moveParam.Import( MiniJSONUtil.GetSafeDictionary( json , "move" ) );
			} else {
				moveParam.distanceX = MiniJSONUtil.GetSafeFloat( json , "distX" );
				moveParam.distanceY = MiniJSONUtil.GetSafeFloat( json , "distY" );
				moveParam.speed = MiniJSONUtil.GetSafeFloat( json , "speed" , 1f );
				moveParam.startSlope = MiniJSONUtil.GetSafeFloat( json , "startSlope" );
				moveParam.endSlope = MiniJSONUtil.GetSafeFloat( json , "endSlope" );
			}
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			targetType = (TargetType)json.GetFieldInt( "target" , (int)TargetType.DISTANCE );
			if( json.HasField( "move" ) ) {
				moveParam.Import( json.GetField( "move" ) );
			} else {
				moveParam.distanceX = json.GetFieldFloat( "distX" );
				moveParam.distanceY = json.GetFieldFloat( "distY" );
				moveParam.speed = json.GetFieldFloat( "speed" , 1f );
				moveParam.startSlope = json.GetFieldFloat( "startSlope" );
				moveParam.endSlope = json.GetFieldFloat( "endSlope" );
			}
			return true;
		}
	}

	/// <summary>
	/// 回復パラメータ.
	/// </summary>
	[System.Serializable]
	public class RecoverParam : ParamBase {
		/// <summary>ガードのキャンセルダメージ量.</summary>
		public float cancelDamageAmount = 0f;
		/// <summary>1Loopでの回復量.</summary>
		public float recoverAmount = 0f;
		/// <summary>2人ガード時のキャンセルダメージ倍率.</summary>
		public float cancelDamageRateTwo = 1f;
		/// <summary>3人ガード時のキャンセルダメージ倍率.</summary>
		public float cancelDamageRateThree = 1f;
		/// <summary>キャンセルダメージ時に再生するアニメ.</summary>
		public string cancelDamageAnimation = string.Empty;
		/// <summary>
		/// ループパラメータ.
		/// </summary>
		public LoopParamElement loopParam = new LoopParamElement();
		/// <summary>2人ガード時の回復倍率.</summary>
		public float recoverRateTwo = 1f;
		/// <summary>3人ガード時の回復倍率.</summary>
		public float recoverRateThree = 1f;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public RecoverParam() {
		}

		/// <summary>
		/// JSON出力.
		/// </summary>
		public override sysJson Export() {
			// Writes the recovery amount and its two rates first, then the same cancel-damage keys
			// as ChargeAttackParam, then the nested loop object.
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "1Loopでの回復量" , recoverAmount );
			json.AddField( "回復量2人マルチ時倍率" , recoverRateTwo );
			json.AddField( "回復量3人マルチ時倍率" , recoverRateThree );
			json.AddField( "キャンセルダメージ量" , cancelDamageAmount );
			json.AddField( "キャンセルダメージ量2人マルチ時倍率" , cancelDamageRateTwo );
			json.AddField( "キャンセルダメージ量3人マルチ時倍率" , cancelDamageRateThree );
			json.AddField( "キャンセルアニメ" , cancelDamageAnimation );
			if( loopParam != null ) {
				json.AddField( "loop" , loopParam.Export() );
			}
			return json;
		}

		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			recoverAmount = MiniJSONUtil.GetSafeFloat( json , "1Loopでの回復量" );
			// The per-player-count recovery and cancel rates fall back to 1, while the base
			// amounts and the animation name use the getters' defaults.
			recoverRateTwo = MiniJSONUtil.GetSafeFloat( json , "回復量2人マルチ時倍率" , 1f );
			recoverRateThree = MiniJSONUtil.GetSafeFloat( json , "回復量3人マルチ時倍率" , 1f );
			cancelDamageAmount = MiniJSONUtil.GetSafeFloat( json , "キャンセルダメージ量" );
			cancelDamageRateTwo = MiniJSONUtil.GetSafeFloat( json , "キャンセルダメージ量2人マルチ時倍率" , 1f );
			cancelDamageRateThree = MiniJSONUtil.GetSafeFloat( json , "キャンセルダメージ量3人マルチ時倍率" , 1f );
			cancelDamageAnimation = MiniJSONUtil.GetSafeString( json , "キャンセルアニメ" );
			if( json.Contains( "loop" ) ) {
				loopParam.Import( MiniJSONUtil.GetSafeDictionary( json , "loop" ) );
			} else {
				loopParam.startLoopTime = MiniJSONUtil.GetSafeFloat( json , "startLoop" );
				loopParam.readyLoopTime = MiniJSONUtil.GetSafeFloat( json , "readyLoop" );
				loopParam.fireLoopTime = MiniJSONUtil.GetSafeFloat( json , "fireLoop" );
			}
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			recoverAmount = json.GetFieldFloat( "1Loopでの回復量" );
			recoverRateTwo = json.GetFieldFloat( "回復量2人マルチ時倍率" , 1f );
			recoverRateThree = json.GetFieldFloat( "回復量3人マルチ時倍率" , 1f );
			cancelDamageAmount = json.GetFieldFloat( "キャンセルダメージ量" );
			cancelDamageRateTwo = json.GetFieldFloat( "キャンセルダメージ量2人マルチ時倍率" , 1f );
			cancelDamageRateThree = json.GetFieldFloat( "キャンセルダメージ量3人マルチ時倍率" , 1f );
			cancelDamageAnimation = json.GetFieldString( "キャンセルアニメ" );
			if( json.HasField( "loop" ) ) {
				loopParam.Import( json.GetField( "loop" ) );
			} else {
				loopParam.startLoopTime = json.GetFieldFloat( "startLoop" );
				loopParam.readyLoopTime = json.GetFieldFloat( "readyLoop" );
				loopParam.fireLoopTime = json.GetFieldFloat( "fireLoop" );
			}
			return true;
		}
	}
	/// <summary>
	/// ザコ召喚.
	/// </summary>
	[System.Serializable]
	public class ZakoSummonParam : ChargeAttackParam {
		/// <summary>召喚情報.</summary>
		public List<SummonInfo> infoList = new List<SummonInfo>();

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public ZakoSummonParam() : base() {
		}
		/// <summary>
		/// JSON出力.
		/// </summary>
		public override sysJson Export() {
			// Starts from ChargeAttackParam's output, so the summon entries share one object with
			// the cancel-damage, loop, charge and additional-process keys.
			sysJson json = base.Export();
			// Two or more entries go under summonInfo0, summonInfo1 and so on; otherwise a single
			// summonInfo object is written. flagFoldout is not exported.
			if( infoList.Count > 1 ) {
				for( int i = 0; i < infoList.Count; i++ ) {
					sysJson summonInfo = new sysJson( sysJson.Type.OBJECT );
					summonInfo.AddField( "refId" , infoList[i].refId );
					summonInfo.AddField( "waitTime" , infoList[i].waitTime );
					summonInfo.AddField( "createOffset" , infoList[i].createOffset );
					summonInfo.AddField( "isFloor" , infoList[i].isFloor );
					json.AddField( "summonInfo" + i.ToString() , summonInfo );
				}
			} else {
				sysJson summonInfo = new sysJson( sysJson.Type.OBJECT );
				if( infoList.Count == 1 ) {
					summonInfo.AddField( "refId" , infoList[0].refId );
					summonInfo.AddField( "waitTime" , infoList[0].waitTime );
					summonInfo.AddField( "createOffset" , infoList[0].createOffset );
					summonInfo.AddField( "isFloor" , infoList[0].isFloor );
				}
				json.AddField( "summonInfo" , summonInfo );
			}
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			// The base import runs first, and its false result stops the method before infoList is
			// touched. The base returns false only for a null json, so with valid input the summon
			// data is always read after it.
			if( base.Import( json ) == false ) {
				return false;
			}
			// infoList is rebuilt on every import.
			infoList.Clear();
			int i = 0;
			// Scans summonInfo0 upward and stops at the first missing index, so entries after a
			// gap are not read.
			while( true ) {
				System.Collections.IDictionary summonInfo = MiniJSONUtil.GetSafeDictionary( json , "summonInfo" + i.ToString() );
				if( summonInfo == null ) {
					break;
				}
				SummonInfo wkInfo = new SummonInfo();
				wkInfo.refId = MiniJSONUtil.GetSafeString( summonInfo , "refId" );
				wkInfo.waitTime = MiniJSONUtil.GetSafeFloat( summonInfo , "waitTime" );
				wkInfo.createOffset = MiniJSONUtil.GetSafeVector3( summonInfo , "createOffset" );
				wkInfo.isFloor = MiniJSONUtil.GetSafeBool( summonInfo , "isFloor" );

				infoList.Add( wkInfo );
				i++;
			}
			// Fallback for the unnumbered layout. Unlike AngerParamElement, nothing is added when
			// summonInfo is also absent, so infoList may stay empty.
			if( infoList.Count <= 0 ) {
				System.Collections.IDictionary summonInfo = MiniJSONUtil.GetSafeDictionary( json , "summonInfo" );
				if( summonInfo != null ) {
					SummonInfo wkInfo = new SummonInfo();
					wkInfo.refId = MiniJSONUtil.GetSafeString( summonInfo , "refId" );
					wkInfo.waitTime = MiniJSONUtil.GetSafeFloat( summonInfo , "waitTime" );
					wkInfo.createOffset = MiniJSONUtil.GetSafeVector3( summonInfo , "createOffset" );
					wkInfo.isFloor = MiniJSONUtil.GetSafeBool( summonInfo , "isFloor" );
					infoList.Add( wkInfo );
				}
			}
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			if( base.Import( json ) == false ) {
				return false;
			}
			infoList.Clear();
			int i = 0;
			while( true ) {
				sysJson summonInfo = json.GetField( "summonInfo" + i.ToString() );
				if( summonInfo == null ) {
					break;
				}
				SummonInfo wkInfo = new SummonInfo();
				wkInfo.refId = summonInfo.GetFieldString( "refId" );
				wkInfo.waitTime = summonInfo.GetFieldFloat( "waitTime" );
				wkInfo.createOffset = summonInfo.GetFieldVector3( "createOffset" );
				wkInfo.isFloor = summonInfo.GetFieldBool( "isFloor" );

				infoList.Add( wkInfo );
				i++;
			}
			// Same unnumbered fallback through GetField.
			if( infoList.Count <= 0 ) {
				sysJson summonInfo = json.GetField( "summonInfo" );
				if( summonInfo != null ) {
					SummonInfo wkInfo = new SummonInfo();
					wkInfo.refId = summonInfo.GetFieldString( "refId" );
					wkInfo.waitTime = summonInfo.GetFieldFloat( "waitTime" );
					wkInfo.createOffset = summonInfo.GetFieldVector3( "createOffset" );
					wkInfo.isFloor = summonInfo.GetFieldBool( "isFloor" );
					infoList.Add( wkInfo );
				}
			}
			return true;
		}

		/// <summary>
		/// 召喚情報.
		/// </summary>
		public class SummonInfo {
			/// <summary>リソース参照ID.</summary>
			public string refId = string.Empty;

			/// <summary>召喚待ち時間.</summary>
			public float waitTime = 0f;

			/// <summary>召喚パラメータ.</summary>
			public Vector3 createOffset = Vector3.zero;

			/// <summary>地面テストを行うフラグ.</summary>
			public bool isFloor = false;

			/// <summary>エディター専用.</summary>
			public bool flagFoldout = false;

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			public SummonInfo() {
				// Sets the same values the field initializers already give; waitTime and
				// flagFoldout keep their initializer values.
				refId = string.Empty;
				createOffset = Vector3.zero;
				isFloor = false;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			public SummonInfo( SummonInfo info ) {
				// Copies the four data fields and leaves flagFoldout at false. A null info throws
				// NullReferenceException on the first access.
				refId = info.refId;
				waitTime = info.waitTime;
				createOffset = info.createOffset;
				isFloor = info.isFloor;
			}
		}
	}
	/// <summary>
	/// モード遷移.
	/// </summary>
	[System.Serializable]
	public class ChangeModeParam : ParamBase {
		/// <summary>横向きのFlipHをやる.</summary>
		public bool isDispFlipHH = false;
		/// <summary>遷移角度オフセット.</summary>
		public float angleOffset = 0f;
		/// <summary>
		/// 遷移モード.
		/// </summary>
		public string nextMode = string.Empty;

		/// <summary>
		/// 落下.
		/// </summary>
		public bool isFall = true;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public ChangeModeParam() {
		}
		/// <summary>
		/// JSON出力.
		/// </summary>
		public override sysJson Export() {
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			json.AddField( "nextMode" , nextMode );
			json.AddField( "isDispFlipHH" , isDispFlipHH );
			json.AddField( "angleOffset" , angleOffset );
			json.AddField( "isFall" , isFall );
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			nextMode = MiniJSONUtil.GetSafeString( json , "nextMode" );
			isDispFlipHH = MiniJSONUtil.GetSafeBool( json , "isDispFlipHH" , false );
			angleOffset = MiniJSONUtil.GetSafeFloat( json , "angleOffset" , 0f );
			// isFall falls back to true, matching its field default, so data without the key keeps
			// isFall true; angleOffset falls back to 0 and isDispFlipHH to false.
			isFall = MiniJSONUtil.GetSafeBool( json , "isFall" , true );
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}
			nextMode = json.GetFieldString( "nextMode" );
			isDispFlipHH = json.GetFieldBool( "isDispFlipHH" , false );
			angleOffset = json.GetFieldFloat( "angleOffset" , 0f );
			isFall = json.GetFieldBool( "isFall" , true );
			return true;
		}
	}
	/// <summary>
	/// バフ.
	/// </summary>
	[System.Serializable]
	public class BuffParam : ParamBase {
		/// <summary>パラメータリスト.</summary>
		public List<appCondition.ParamInfo> conditionParamList = new List<appCondition.ParamInfo>();

		/// <summary>新規ワークの生成項目 キー.</summary>
		public string newWorkKey = string.Empty;
		/// <summary>新規ワークの生成項目 値.</summary>
		public object newWorkValue = false;

		/// <summary>新規ワークの生成項目 値がfloatか.</summary>
		public bool newWorkIsTypeFloat = false;
		/// <summary>新規ワークの生成項目 値がintか.</summary>
		public bool newWorkIsTypeInt = false;
		/// <summary>新規ワークの生成項目 値がboolか.</summary>
		public bool newWorkIsTypeBool = true;
		/// <summary>新規ワークの生成項目 値がstringか.</summary>
		public bool newWorkIsTypeString = false;
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public BuffParam() {
		}

		/// <summary>
		/// JSON出力.
		/// </summary>
		public override sysJson Export() {
			// Each condition becomes condition0, condition1 and so on at the top level, with no
			// count key, so Import needs the numbering to be contiguous from 0. newWorkKey,
			// newWorkValue and the four type flags are not exported.
			sysJson jsonTbl = new sysJson( sysJson.Type.OBJECT );

			for( int i = 0; i < conditionParamList.Count; i++ ) {
				sysJson json = new sysJson( sysJson.Type.OBJECT );
				json.AddField( "type" , (int)conditionParamList[i].type );
				json.AddField( "mode" , (int)conditionParamList[i].mode );
				json.AddField( "time" , conditionParamList[i].time );
				json.AddField( "itvl" , conditionParamList[i].interval );
				json.AddField( "rate" , conditionParamList[i].value );
				// A work object is added only when work exists and has entries.
				if( conditionParamList[i].work != null && conditionParamList[i].work.Count > 0 ) {
					sysJson workJson = new sysJson();

					// The work collection is cast to Dictionary<string, object>; any other
					// concrete type throws InvalidCastException.
					foreach( KeyValuePair<string , object> v in (Dictionary<string, object>)conditionParamList[i].work ) {
						if( v.Value is bool ) {
							workJson.AddField( v.Key , (bool)( v.Value ) );
						} else if( v.Value is float ) {
							// Floats are stored as strings with one decimal, rounded to it: 2.5f
							// becomes "2.5" and 3f becomes "3.0". Ints are also stored as strings,
							// 7 as "7", while bools and strings keep their own types; values of
							// any other type are dropped.
							workJson.AddField( v.Key , ( (float)v.Value ).ToString( "0.0" ) );
						} else if( v.Value is int ) {
							workJson.AddField( v.Key , ( (int)v.Value ).ToString() );
						} else if( v.Value is string ) {
							workJson.AddField( v.Key , (string)( v.Value ) );
						}
					}
					json.AddField( "work" , workJson );
				}
				jsonTbl.AddField( "condition" + i , json );
			}
			return jsonTbl;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}
			// Rebuilds the list by reading condition0 upward until the first missing index,
			// decoding each entry through ParamInfo.Decode.
			conditionParamList.Clear();
			int i = 0;
			while( true ) {
				System.Collections.IDictionary getJson = MiniJSONUtil.GetSafeDictionary( json , "condition" + i );
				if( getJson != null ) {
					appCondition.ParamInfo info = new appCondition.ParamInfo();
					info.Decode( getJson );
					conditionParamList.Add( info );
				} else {
					break;
				}
				i++;
			}
			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( sysJson json ) {
			if( json == null )
				return false;
			conditionParamList.Clear();
			int i = 0;
			while( true ) {
				// Same contiguous scan through GetField; a missing index ends the list.
				sysJson getJson = json.GetField( "condition" + i );
				if( getJson != null ) {
					appCondition.ParamInfo info = new appCondition.ParamInfo();
					info.Decode( getJson );
					conditionParamList.Add( info );
				} else {
					break;
				}
				i++;
			}
			return true;
		}
	}
	/// <summary>
	/// バーサーク開始.
	/// </summary>
	[System.Serializable]
	public class BerserkStartParam : BuffParam {
	}

	/// <summary>
	/// ステータス.
	/// </summary>
	[System.Serializable]
	public class StatusParam : ParamBase {
		/// <summary>
		/// ステータスパラメータ.
		/// </summary>
		public StatusParamElement statusParam = new StatusParamElement();
		
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public StatusParam() {
		}
		/// <summary>
		/// JSON出力.
		/// </summary>
		public override sysJson Export() {
			sysJson json = new sysJson( sysJson.Type.OBJECT );
			if( statusParam != null ) {
				json.AddField( "status" , statusParam.Export() );
			}
			return json;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( System.Collections.IDictionary json ) {
			if( json == null ) {
				return false;
			}

			// status is imported without a presence check; if the sub-object is missing, the
			// element's Import receives the getter's missing-key result and this method still
			// returns true.
			statusParam.Import( MiniJSONUtil.GetSafeDictionary( json , "status" ) );

			return true;
		}
		/// <summary>
		/// JSON取得.
		/// </summary>
		public override bool Import( sysJson json ) {
			if( json == null ) {
				return false;
			}

			statusParam.Import( json.GetField( "status" ) );
			return true;
		}
	}

	/// <summary>
	/// 移動ターゲットタイプ.
	/// </summary>
	public enum TargetType : int {
		/// <summary>
		/// These int values are what the target key stores, so renumbering a member changes how
		/// saved data is read. ABSOLUTE_POS is handled only by MoveAirSplineParam.GetMoveDstPos;
		/// the other users of TargetType take their fallback path for it.
		/// </summary>
		DISTANCE = 0,
		APPEAR_POS = 1,
		ABSOLUTE_POS = 2,
	}
}
