/*
 * Defines the parameter blocks that Data and its actions hold: camera shake, projectile
 * generators, sounds, and the per-action data made of animation, hit, movement, homing, event,
 * attack and generic settings. Each class follows the pattern of the main file. Field initialisers
 * or constructors give the disabled defaults, IsEnable reports whether a block carries data, and
 * Encode and Decode write and read the same keys, with fallbacks for missing ones. Besides
 * storage, CreateOffsetTable computes spawn positions, CameraShake sends shake requests to the
 * camera, and SoundParam picks a sound name and play timing.
 */
using UnityEngine;
public static partial class appProjectileParam
{
	public partial class Data
	{
		//--------------------------------------------------
		// カメラゆれ
		//--------------------------------------------------
		public class Shake
		{
			/// <summary>
			/// The number of independent shake layers. Every array below has this length, and
			/// Encode and Decode add the two-digit layer number to each key.
			/// </summary>
			public const int PARAM_NUM = 3;

			/// <summary>ゆれ方向</summary>
			public enum Direction
			{
				NONE = 0,
				DIR_X = 1,
				DIR_Y = 2,
				DIR_XY = 3,
			}

			/// <summary>
			/// Each array is indexed by layer, and one index across all five arrays describes one
			/// shake request.
			/// </summary>
			public sysShaker.Type[] shakeType = new sysShaker.Type[PARAM_NUM];	//ゆれ種類
			public Direction[] direction = new Direction[PARAM_NUM];			//ゆれ方向
			public float[] duration = new float[PARAM_NUM];						//時間
			public float[] power = new float[PARAM_NUM];						//強さ
			/// <summary>
			/// Passed as the last argument of each shake request. Decode falls back to 1 when it is
			/// absent.
			/// </summary>
			public float[] hold = new float[PARAM_NUM];

			/// <summary>
			/// A default Shake sets every layer to NONE, so IsEnable is false and Data.Encode
			/// leaves it out.
			/// </summary>
			public Shake() : this( Direction.NONE ){}
			public Shake( Direction dirc )
			{
				for( int i=0; i<PARAM_NUM; i++ )
				{
					// Each layer starts with the shake type whose integer value equals its index,
					// 0, 1 or 2, and with the given direction.
					shakeType[i] = (sysShaker.Type)i;
					direction[i] = dirc;
				}
			}

			/// <summary>利用可能か</summary>
			public bool IsEnable()
			{
				// True as soon as any one layer has a direction other than NONE.
				for( int i=0; i<PARAM_NUM; i++ )
				{
					if( direction[i] != Direction.NONE ) return true;
				}
				return false;
			}

			/// <summary>カメラをゆらす</summary>
			public void CameraShake()
			{
				for( int i=0; i<PARAM_NUM; i++ )
				{
					// Layers with direction NONE send nothing, and each other layer sends one
					// request. Random.Range with integer arguments excludes the upper bound, so
					// the second argument is an integer from -65535 to 65534. DIR_X puts power on
					// x only, DIR_Y on y only, and DIR_XY on both with the axis vector (1, 1, 0).
					switch( direction[i] )
					{
					case Direction.DIR_X:
						appCameraOperator.instance.RequestShakeX(shakeType[i],Random.Range(-65535,65535),duration[i],new Vector3(power[i],0f,0f),hold[i]);
						break;
					case Direction.DIR_Y:
						appCameraOperator.instance.RequestShakeY(shakeType[i],Random.Range(-65535,65535),duration[i],new Vector3(0f,power[i],0f),hold[i]);
						break;
					case Direction.DIR_XY:
						appCameraOperator.instance.RequestShake(shakeType[i],Random.Range(-65535,65535),duration[i],new Vector3(power[i],power[i],0f),Vector3.up + Vector3.right,hold[i]);
						break;
					}
				}
			}

			//エンコード
			public sysJson Encode()
			{
				sysJson json = new sysJson(sysJson.Type.OBJECT);
				for( int i=0; i<PARAM_NUM; i++ )
				{
					// The "00" format gives 00, 01 and 02, so layer 2's strength is stored as
					// power02.
					string no = i.ToString("00");
					json.AddField("shakeType" + no,(int)shakeType[i]);
					json.AddField("direction" + no,(int)direction[i]);
					json.AddField("duration" + no,duration[i]);
					json.AddField("power" + no,power[i]);
					json.AddField("hold" + no,hold[i]);
				}
				return json;
			}
			//デコード
			public bool Decode(sysJson json)
			{
				if(json==null){return false;}
				for( int i=0; i<PARAM_NUM; i++ )
				{
					string no = i.ToString("00");
					// Missing keys give direction NONE, shake type 1, zero duration and power, and
					// hold 1, so a layer absent from the JSON stays inactive.
					direction[i] = (Direction)json.GetFieldInt("direction" + no,(int)Direction.NONE);
					shakeType[i] = (sysShaker.Type)json.GetFieldInt("shakeType" + no,1);
					duration[i] = json.GetFieldFloat("duration" + no,0f);
					power[i] = json.GetFieldFloat("power" + no,0f);
					hold[i] = json.GetFieldFloat("hold" + no,1f);
				}
				return true;
			}
		}

		//--------------------------------------------------
		// 生成器
		//--------------------------------------------------
		public class GeneratorParam
		{
			/// <summary>生成後の向き</summary>
			public enum DstDirection
			{
				NONE = 0,
				UP = 1,
				DOWN = 2,
				RIGHT = 3,
				LEFT = 4,
				RIGHT_UP = 5,
				LEFT_UP = 6,
				RIGHT_DOWN = 7,
				LEFT_DOWN = 8,
				CROSS = 9,
				SPREAD = 10,
				SPREAD_CIRCLE = 11,
				FOLLOW_PARENT = 12,
			}

			/// <summary>発射方法</summary>
			public enum FireType
			{
				/// <summary>
				/// CreateOffsetTable has patterns for RANDOM_X, RANDOM_X_ARROUND, RANDOM_Y,
				/// RANDOM_XY, ARROUND_X, FAR2NEAR_X, NEAR2FAR_X, CIRCLE and VARIANCE. For NONE,
				/// DEFAULT, ENEMY_POS and TARGET_ENEMY it returns null.
				/// </summary>
				NONE = 0,
				DEFAULT = 1,
				RANDOM_X = 2,
				RANDOM_X_ARROUND = 3,
				ARROUND_X = 4,
				FAR2NEAR_X = 5,
				NEAR2FAR_X = 6,
				VARIANCE = 7,
				ENEMY_POS = 8,
				RANDOM_Y = 9,
				RANDOM_XY = 10,
				CIRCLE = 11,
				TARGET_ENEMY = 12,
			}

			/// <summary>
			/// The id looked up in the shared projectile table. 0 means none, and then IsEnable is
			/// false.
			/// </summary>
			public long projectileId;						//生成する飛び道具ID
			public float damageRate;						//ダメージ倍率
			public float fireDelay;							//発射遅延
			public FireType fireType;						//発射方法
			/// <summary>
			/// How var1 to var4 are read depends on fireType. Most offset patterns use var1 and
			/// var2 as the ends of a range and var3 as the fixed other coordinate, RANDOM_XY uses
			/// var3 and var4 as a second range, and CIRCLE uses var1 as the radius.
			/// </summary>
			public float var1;								//発射パラメータ1
			public float var2;								//発射パラメータ2
			public float var3;								//発射パラメータ3
			public float var4;								//発射パラメータ4
			public DstDirection dstDir;						//生成後の向き
			public float dstValue1;
			public float dstValue2;
			public string dstValue3;
			public int fireNum;								//発射数
			public int projectileIdNum;

			/// <summary>
			/// Defaults: damage rate 1 and var3 1. projectileId 0 and fireNum 0 keep the generator
			/// disabled. Decode's fallback for a missing fireVal3 is 0, not the 1 set here.
			/// </summary>
			public GeneratorParam()
			{
				projectileId = 0;
				damageRate = 1f;
				fireDelay = 0f;
				fireType = FireType.NONE;
				var1 = 0f;
				var2 = 0f;
				var3 = 1f;
				var4 = 0f;
				dstDir = DstDirection.NONE;
				dstValue1 = 0f;
				dstValue2 = 0f;
				dstValue3 = string.Empty;
				fireNum = 0;
			}
			public GeneratorParam( GeneratorParam src )
			{
				// With a null source, every field stays at its plain C# default, such as 0, null
				// or NONE, rather than the values the parameterless constructor sets.
				if( src == null ) return;
				projectileId = src.projectileId;
				damageRate = src.damageRate;
				fireDelay = src.fireDelay;
				fireType = src.fireType;
				var1 = src.var1;
				var2 = src.var2;
				var3 = src.var3;
				var4 = src.var4;
				dstDir = src.dstDir;
				dstValue1 = src.dstValue1;
				dstValue2 = src.dstValue2;
				dstValue3 = src.dstValue3;
				fireNum = src.fireNum;
			}

			/// <summary>利用可能か</summary>
			public bool IsEnable(){ return projectileId != 0 && fireNum > 0; }

			/// <summary> 生成する飛び道具がホーミングを持つか </summary>
			public bool haveHoming
			{
				get
				{
					Data data = null;
					// The lookup goes through the shared table, so the answer is false until Load
					// has filled it, or whenever the id is unknown.
					if( appProjectileParam.datas.TryGetValue(projectileId,out data) ) return data.haveHoming;
					return false;
				}
			}

			//--------------------------------------------------
			// 発射位置のオフセットテーブルを作成
			//--------------------------------------------------
			public Vector3[] CreateOffsetTable( bool isLeft )
			{
				// Builds one offset per shot, fireNum in all. isLeft sets dir to -1, which mirrors
				// the varying coordinate; RANDOM_XY mirrors both x and y.
				Vector3[] offsets = null;
				float dir = isLeft ? -1f : 1f;
				switch( fireType )
				{
				case FireType.RANDOM_X:
				case FireType.RANDOM_X_ARROUND:
					{
						// A random table for width var2 - var1 is shifted by var1 and then
						// mirrored by dir. With var1 = 2 and var2 = 6, each x is sysHelper's value
						// for width 4 plus 2. y is fixed at var3.
						float[] rand = sysHelper.GetRandomOffsetTbl(fireNum,var2 - var1);
						offsets = new Vector3[fireNum];
						for( int i=0; i<fireNum; i++ )
						{
							offsets[i] = Vector3.zero;
							offsets[i].x = (var1 + rand[i]) * dir;
							offsets[i].y = var3;
						}
					}
					break;
				case FireType.RANDOM_Y:
					{
						// The same as RANDOM_X with the axes swapped: the random value goes to y,
						// still multiplied by dir, and x is fixed at var3 without mirroring.
						float[] rand = sysHelper.GetRandomOffsetTbl(fireNum,var2 - var1);
						offsets = new Vector3[fireNum];
						for( int i=0; i<fireNum; i++ )
						{
							offsets[i] = Vector3.zero;
							offsets[i].y = (var1 + rand[i]) * dir;
							offsets[i].x = var3;
						}
					}
					break;
				case FireType.RANDOM_XY:
					{
						// x takes random values over var1 to var2 and y over var3 to var4, each
						// from its own table, and both are multiplied by dir.
						float[] randX = sysHelper.GetRandomOffsetTbl(fireNum,var2 - var1);
						float[] randY = sysHelper.GetRandomOffsetTbl(fireNum,var4 - var3);
						offsets = new Vector3[fireNum];
						for( int i=0; i<fireNum; i++ )
						{
							offsets[i] = Vector3.zero;
							offsets[i].x = (var1 + randX[i]) * dir;
							offsets[i].y = (var3 + randY[i]) * dir;
						}
					}
					break;
				case FireType.ARROUND_X:
					{
						// 中央から左右交互に並べる
						float[] tbl = sysHelper.GetOffsetTbl(fireNum,var2 - var1);
						// Works outward from index center = fireNum >> 1, taking the lower index
						// and then the higher one on each round. For fireNum = 5 the table indices
						// come out as 2, 1, 3, 0, 4. For fireNum = 4 they are 2, 1, 3, 0, because
						// the high index 4 is past the end. z stays 0 from the new array.
						int center = fireNum >> 1;
						offsets = new Vector3[fireNum];
						int count = 0;
						for( int n=0; center - n >= 0; n++ )
						{
							int low = center - n;
							int high = center + n;
							offsets[count].x = dir * (tbl[low] + var1);
							offsets[count].y = var3;
							count++;
							// low equals high only on the first round, which keeps the centre shot
							// from being added twice.
							if( low != high && high < offsets.Length )
							{
								offsets[count].x = dir * (tbl[high] + var1);
								offsets[count].y = var3;
								count++;
							}
						}
					}
					break;
				case FireType.FAR2NEAR_X:
					{
						float[] tbl = sysHelper.GetOffsetTbl(fireNum,var2 - var1);
						offsets = new Vector3[fireNum];
						for( int i=0; i<fireNum; i++ )
						{
							offsets[i] = Vector3.zero;
							// Reads the table backwards: for fireNum = 3 the shots use tbl[2],
							// tbl[1] and tbl[0]. NEAR2FAR_X below reads it in order. Both add var1
							// before mirroring, and y is var3.
							offsets[i].x = dir * (tbl[fireNum - i - 1] + var1);
							offsets[i].y = var3;
						}
					}
					break;
				case FireType.NEAR2FAR_X:
					{
						float[] tbl = sysHelper.GetOffsetTbl(fireNum,var2 - var1);
						offsets = new Vector3[fireNum];
						for( int i=0; i<fireNum; i++ )
						{
							offsets[i] = Vector3.zero;
							offsets[i].x = dir * (tbl[i] + var1);
							offsets[i].y = var3;
						}
					}
					break;
				case FireType.CIRCLE:
					{
						offsets = new Vector3[fireNum];
						// The angle step is 360 / fireNum degrees, converted to radians. The first
						// shot is straight up (sin 0 = 0, cos 0 = 1), and later shots turn toward
						// +x when not mirrored. For fireNum = 4 and var1 = 2 the offsets are (0,
						// 2), (2, 0), (0, -2) and (-2, 0), up to float rounding. fireNum 0 gives
						// an empty array.
						float step = 360f / fireNum * Mathf.Deg2Rad;
						for( int i=0; i<fireNum; i++ )
						{
							float angle = i * step;
							Vector3 pos = Vector3.zero;
							pos.x = dir * Mathf.Sin(angle) * var1;
							pos.y = Mathf.Cos(angle) * var1;
							pos.z = 0f;
							offsets[i] = pos;
						}
					}
					break;
				case FireType.VARIANCE:
					{
						offsets = new Vector3[fireNum];
						// With var3 above float.Epsilon, the spacing follows the squared distance
						// of each point from the middle of var1 to var2. Otherwise the plain table
						// is used, without var1 added.
						if( var3 > float.Epsilon )
						{
							// 中央からの距離の二乗で間隔を分配する
							float[] tbl = sysHelper.GetOffsetTbl(fireNum - 1,var2 - var1);
							float width = var2 - var1;
							float total = 0f;
							float center = (var2 + var1) * 0.5f;
							for( int i=0; i<fireNum; i++ )
							{
								offsets[i] = Vector3.zero;
								if( i == 0 ) continue;
								float diff = center - (tbl[i - 1] + var1);
								offsets[i].x = diff * diff;
								total += offsets[i].x;
							}
							// Shot 0 stays at 0. Each later shot first holds the squared distance
							// of its table point from the centre. It then takes the running share
							// of the total, times width. If those squares were 4, 1 and 4 (total
							// 9), the x values become 4/9, 5/9 and 9/9 of width. Every x then lies
							// between 0 and width, the last one at width, all times dir.
							float rate = 0f;
							for( int i=1; i<fireNum; i++ )
							{
								rate += offsets[i].x / total;
								offsets[i].x = width * rate * dir;
							}
						}
						else
						{
							float[] tbl = sysHelper.GetOffsetTbl(fireNum,var2 - var1);
							// Here each x is a raw table value times dir, and y stays 0 from the
							// new array.
							for( int i=0; i<fireNum; i++ ) offsets[i].x = tbl[i] * dir;
						}
						// 並びをシャッフル
						for( int i=0; i<fireNum; i++ )
						{
							// Only x is shuffled, and y stays 0 for every shot in this pattern.
							// Each slot swaps with a random slot from 0 to fireNum - 1, since the
							// integer Range excludes its upper bound.
							int swap = Random.Range(0,fireNum);
							float tmp = offsets[i].x;
							offsets[i].x = offsets[swap].x;
							offsets[swap].x = tmp;
						}
					}
					break;
				}
				return offsets;
			}

			//エンコード
			public sysJson Encode()
			{
				sysJson json = new sysJson(sysJson.Type.OBJECT);
				json.AddField("projId",projectileId);
				json.AddField("dmgRate",damageRate);
				json.AddField("delay",fireDelay);
				json.AddField("fireType",(int)fireType);
				json.AddField("fireVal1",var1);
				json.AddField("fireVal2",var2);
				json.AddField("fireVal3",var3);
				json.AddField("fireVal4",var4);
				json.AddField("dstDir",(int)dstDir);
				json.AddField("dstVal1",dstValue1);
				json.AddField("dstVal2",dstValue2);
				json.AddField("dstVal3",dstValue3);
				json.AddField("fireNum",fireNum);
				json.AddField("projectileIdNum",projectileIdNum);
				return json;
			}
			//デコード
			public bool Decode(sysJson json)
			{
				if(json==null){return false;}
				// A missing projId or fireNum leaves the generator disabled. The damage rate falls
				// back to 1, and the other values fall back to 0, NONE or an empty string.
				projectileId = json.GetFieldLong("projId",0);
				damageRate = json.GetFieldFloat("dmgRate",1f);
				fireDelay = json.GetFieldFloat("delay",0f);
				fireType = (FireType)json.GetFieldInt("fireType",(int)FireType.NONE);
				var1 = json.GetFieldFloat("fireVal1",0f);
				var2 = json.GetFieldFloat("fireVal2",0f);
				var3 = json.GetFieldFloat("fireVal3",0f);
				var4 = json.GetFieldFloat("fireVal4",0f);
				dstDir = (DstDirection)json.GetFieldInt("dstDir",(int)DstDirection.NONE);
				dstValue1 = json.GetFieldFloat("dstVal1",0f);
				dstValue2 = json.GetFieldFloat("dstVal2",0f);
				dstValue3 = json.GetFieldString("dstVal3",string.Empty);
				fireNum = json.GetFieldInt("fireNum",0);
				projectileIdNum = json.GetFieldInt("projectileIdNum",0);
				return true;
			}
		}

		//--------------------------------------------------
		// サウンドパラメータ
		//--------------------------------------------------
		public class SoundParam
		{
			public string sound;							//サウンドID
			public float delay;								//初回再生までの待ち
			/// <summary>
			/// The constructor starts this at 1, while Decode falls back to 0 when the key is
			/// absent.
			/// </summary>
			public int repeatCount;							//繰り返し回数
			public float playWait;							//2回目以降の再生間隔
			public float volume;							//ボリューム
			public bool loop;								//ループ
			/// <summary>
			/// Up to five names, one per attribute, indexed by attribute value minus 1 in
			/// GetSoundId. Decode always fills all five.
			/// </summary>
			public string[] attrSound;						//属性別のサウンド
			public float pitch;								//ピッチ
			/// <summary>
			/// When true, GetSoundId appends a four-digit index to the chosen name.
			/// </summary>
			public bool baseString;							//IDに番号を付けるか

			public SoundParam() : this( string.Empty , 0f ){}
			/// <summary>
			/// The parameterless constructor passes volume 0, so a default SoundParam is disabled
			/// until it is decoded or given a volume.
			/// </summary>
			public SoundParam( string id , float vol )
			{
				sound = id;
				volume = vol;
				repeatCount = 1;
				loop = false;
			}

			/// <summary>利用可能か</summary>
			public bool IsEnable(){ return !string.IsNullOrEmpty(sound) && volume > 0f; }

			/// <summary>再生タイミングか</summary>
			public bool CheckSEPlay( float elapse , int playCnt )
			{
				// playCnt 0 compares elapse with delay, and every later play compares it with
				// playWait. With delay 0.5 and playWait 0.2, the first play is due once elapse
				// reaches 0.5 and each later one once it reaches 0.2, as measured by the caller.
				if( playCnt == 0 ) return elapse >= delay;
				return elapse >= playWait;
			}

			/// <summary>属性と番号からサウンドIDを取得</summary>
			public string GetSoundId( appCommonParam.AttrType attr , int index )
			{
				string id = sound;
				// Attributes 1 to 5 pick attrSound[attr - 1]. 0, 6 and above keep the base name,
				// and so does an empty entry. With attr 3 the name comes from attrSound[2].
				if( attrSound != null && attrSound.Length > 0 && 0 < (int)attr && (int)attr < 6 )
				{
					string attrId = attrSound[(int)attr - 1];
					if( !string.IsNullOrEmpty(attrId) ) id = attrId;
				}
				// The index is padded to four digits: base name hit with index 7 gives hit_0007,
				// and index 12345 stays 12345. A negative index adds no suffix.
				if( baseString && index >= 0 ) id += string.Format("_{0:0000}",index);
				return id;
			}

			//エンコード
			public sysJson Encode()
			{
				sysJson json = new sysJson(sysJson.Type.OBJECT);
				json.AddField("sound",sound);
				json.AddField("delay",delay);
				json.AddField("repeatCount",repeatCount);
				json.AddField("playWait",playWait);
				json.AddField("volume",volume);
				json.AddField("loop",loop);
				json.AddField("pitch",pitch);
				json.AddField("baseString",baseString);
				// Uses the same rule as the other attribute arrays: written only if one name is
				// set, with empty objects keeping positions.
				if( attrSound != null && attrSound.Length > 0 )		//属性別サウンド保存
				{
					bool isSave = false;
					sysJson arrSound = new sysJson(sysJson.Type.ARRAY);
					for( int i=0; i<attrSound.Length; i++ )
					{
						if( !string.IsNullOrEmpty(attrSound[i]) )
						{
							arrSound.Add(attrSound[i]);
							isSave = true;
						}
						else
						{
							arrSound.Add( new sysJson(sysJson.Type.OBJECT) );	// nullは入れられないので
						}
					}
					if( isSave ) json.AddField("attrSound",arrSound);
				}
				return json;
			}
			//デコード
			public bool Decode(sysJson json)
			{
				if(json==null){return false;}
				// A missing volume reads as 1, so a decoded entry that has a name is enabled even
				// without a volume key.
				sound = json.GetFieldString("sound",string.Empty);
				delay = json.GetFieldFloat("delay",0f);
				repeatCount = json.GetFieldInt("repeatCount",0);
				playWait = json.GetFieldFloat("playWait",0f);
				volume = json.GetFieldFloat("volume",1f);
				loop = json.GetFieldBool("loop",false);
				pitch = json.GetFieldFloat("pitch",0f);
				baseString = json.GetFieldBool("baseString",false);
				if( json.HasField("attrSound") )		//属性別サウンド取得
				{
					sysJson jsonArrSound = json.GetField("attrSound");
					if( jsonArrSound != null && jsonArrSound.count > 0 )
					{
						sysJson[] arrSound = jsonArrSound.ToArray();
						attrSound = new string[5];
						for( int i=0; i<attrSound.Length; i++ )
						{
							sysJson jsonSound = i < arrSound.Length ? arrSound[i] : null;
							attrSound[i] = string.Empty;
							if( jsonSound != null ) attrSound[i] = jsonSound.str;
						}
					}
				}
				return true;
			}
		}

		//--------------------------------------------------
		// アクション共通データ
		//--------------------------------------------------
		public class ActionParamData
		{
			/// <summary>ホーミング種類</summary>
			public enum HomingType
			{
				None = 0,
				Default = 1,
			}

			/// <summary>
			/// Display names indexed by HomingType value, 0 for None and 1 for Default.
			/// </summary>
			public static string[] ConvertHomingType = { "なし", "デフォルト" };

			/// <summary>
			/// Three animation slots, three hit slots and four generic slots, keyed in JSON as
			/// animation0, hit0, genericParam0 and so on.
			/// </summary>
			public AnimationParam[] animation = { new AnimationParam(), new AnimationParam(), new AnimationParam() };		//アニメーション
			public HitParam[] hit = { new HitParam(), new HitParam(), new HitParam() };									//当たり判定
			public BasicParam basicParam = new BasicParam();				//基本パラメータ
			public HomingParam homingParam = new HomingParam();				//ホーミング
			/// <summary>
			/// Within ActionParamData, the name EventParam means the nested
			/// ActionParamData.EventParam below, not the Data.EventParam that ProcessParam uses.
			/// </summary>
			public EventParam eventParam = new EventParam();				//イベント
			public SoundParam sound = new SoundParam();						//サウンド
			public AttackParam attack = new AttackParam();					//攻撃
			public GenericParam[] genericParam = { new GenericParam(), new GenericParam(), new GenericParam(), new GenericParam() };	//汎用パラメータ

			//エンコード
			public sysJson Encode()
			{
				sysJson json = new sysJson(sysJson.Type.OBJECT);
				for( int i=0; i<animation.Length; i++ ) if( animation[i].IsEnable() ) json.AddField("animation" + i.ToString(),animation[i].Encode());
				// Hit slots and the basic, event and attack blocks are always written. Animation,
				// homing, sound and generic blocks are written only when enabled.
				for( int i=0; i<hit.Length; i++ ) json.AddField("hit" + i.ToString(),hit[i].Encode());
				json.AddField("basicParam",basicParam.Encode());
				if( homingParam.IsEnable() ) json.AddField("homingParam",homingParam.Encode());
				json.AddField("eventParam",eventParam.Encode());
				if( sound.IsEnable() ) json.AddField("sound",sound.Encode());
				json.AddField("attack",attack.Encode());
				for( int i=0; i<genericParam.Length; i++ ) if( genericParam[i].IsEnable() ) json.AddField("genericParam" + i.ToString(),genericParam[i].Encode());
				return json;
			}
			//デコード
			public bool Decode(sysJson json)
			{
				if(json==null){return false;}
				// Each block's Decode gets whatever GetField returns. A null leaves that block at
				// its field initialisers, so missing blocks read as disabled.
				for( int i=0; i<animation.Length; i++ ) animation[i].Decode(json.GetField("animation" + i.ToString()));
				for( int i=0; i<hit.Length; i++ ) hit[i].Decode(json.GetField("hit" + i.ToString()));
				basicParam.Decode(json.GetField("basicParam"));
				homingParam.Decode(json.GetField("homingParam"));
				eventParam.Decode(json.GetField("eventParam"));
				sound.Decode(json.GetField("sound"));
				attack.Decode(json.GetField("attack"));
				for( int i=0; i<genericParam.Length; i++ ) genericParam[i].Decode(json.GetField("genericParam" + i.ToString()));
				return true;
			}

			//--------------------------------------------------
			// アニメーション
			//--------------------------------------------------
			public class AnimationParam
			{
				public string resource;						//アニメーション名
				public bool loop;							//ループ

				public AnimationParam( string res , bool lp )
				{
					resource = res;
					loop = lp;
				}
				public AnimationParam() : this( string.Empty , false ){}
				/// <summary>
				/// An animation slot counts as used only when it names an animation.
				/// </summary>
				public bool IsEnable(){ return !string.IsNullOrEmpty(resource); }

				public sysJson Encode()
				{
					sysJson json = new sysJson(sysJson.Type.OBJECT);
					json.AddField("resource",resource);
					json.AddField("loop",loop);
					return json;
				}
				//デコード
				public bool Decode(sysJson json)
				{
					if(json==null){return false;}
					resource = json.GetFieldString("resource",string.Empty);
					loop = json.GetFieldBool("loop",false);
					return true;
				}
			}

			//--------------------------------------------------
			// 当たり判定
			//--------------------------------------------------
			public class HitParam
			{
				public Vector3 radius;						//大きさ
				public Vector3 offset;						//オフセット
				public int multiHitCount;					//多段ヒット数
				public float multiHitWait;					//多段ヒット間隔
				public bool hitObject;						//オブジェクトに当たるか
				public bool hitChara;						//キャラクターに当たるか

				/// <summary>
				/// HitParam has no IsEnable, so every hit slot is encoded whatever its values.
				/// </summary>
				public sysJson Encode()
				{
					sysJson json = new sysJson(sysJson.Type.OBJECT);
					json.AddField("radius",radius);
					json.AddField("offset",offset);
					json.AddField("multiHitCount",multiHitCount);
					json.AddField("multiHitWait",multiHitWait);
					json.AddField("hitObject",hitObject);
					json.AddField("hitChara",hitChara);
					return json;
				}
				//デコード
				public bool Decode(sysJson json)
				{
					if(json==null){return false;}
					// Decode defaults: radius (1, 1, 1), one hit, no wait between hits, and
					// hitting neither objects nor characters.
					radius = json.GetFieldVector3("radius",Vector3.one);
					offset = json.GetFieldVector3("offset",Vector3.zero);
					multiHitCount = json.GetFieldInt("multiHitCount",1);
					multiHitWait = json.GetFieldFloat("multiHitWait",0f);
					hitObject = json.GetFieldBool("hitObject",false);
					hitChara = json.GetFieldBool("hitChara",false);
					return true;
				}
			}

			//--------------------------------------------------
			// 基本パラメータ
			//--------------------------------------------------
			public class BasicParam
			{
				public float startVelocity;					//初速
				public float timeScale;						//時間スケール
				public float slowScale;						//スロー時のスケール
				public float additionalSpeed;				//加速
				public float brakeRate;						//減速率
				public float gravityRate;					//重力係数
				public bool isOverrideStartVel;				//初速を上書きするか
				public bool isOverrideDirection;			//向きを上書きするか
				public Vector3 targetOffsetMin;				//ターゲットオフセット最小
				public Vector3 targetOffsetMax;				//ターゲットオフセット最大
				/// <summary>
				/// Exposes appProjectile.UITypes.NONE under the shorter name
				/// BasicParam.UIType.NONE.
				/// </summary>
				public static class UIType { public const appProjectile.UITypes NONE = appProjectile.UITypes.NONE; }
				public appProjectile.UITypes uiType;		//UI種類
				public Vector3 uiOffset;					//UIオフセット

				public sysJson Encode()
				{
					sysJson json = new sysJson(sysJson.Type.OBJECT);
					json.AddField("startVelocity",startVelocity);
					json.AddField("timeScale",timeScale);
					json.AddField("slowScale",slowScale);
					json.AddField("additionalSpeed",additionalSpeed);
					json.AddField("brakeRate",brakeRate);
					json.AddField("gravityRate",gravityRate);
					// The two override flags are stored under the keys overRideSVel and
					// overrideDir, which differ from the field names.
					json.AddField("overRideSVel",isOverrideStartVel);
					json.AddField("overrideDir",isOverrideDirection);
					json.AddField("targetOffsetMin",targetOffsetMin);
					json.AddField("targetOffsetMax",targetOffsetMax);
					json.AddField("uiType",(int)uiType);
					json.AddField("uiOffset",uiOffset);
					return json;
				}
				//デコード
				public bool Decode(sysJson json)
				{
					if(json==null){return false;}
					// Missing keys give zero start velocity, time and slow scales of 1,
					// acceleration 1, brake rate 0.5 and gravity 1. The target and UI offsets fall
					// back to zero.
					startVelocity = json.GetFieldFloat("startVelocity",0f);
					timeScale = json.GetFieldFloat("timeScale",1f);
					slowScale = json.GetFieldFloat("slowScale",1f);
					additionalSpeed = json.GetFieldFloat("additionalSpeed",1f);
					brakeRate = json.GetFieldFloat("brakeRate",0.5f);
					gravityRate = json.GetFieldFloat("gravityRate",1f);
					isOverrideStartVel = json.GetFieldBool("overRideSVel",false);
					isOverrideDirection = json.GetFieldBool("overrideDir",false);
					targetOffsetMin = json.GetFieldVector3("targetOffsetMin",Vector3.zero);
					targetOffsetMax = json.GetFieldVector3("targetOffsetMax",Vector3.zero);
					uiType = (appProjectile.UITypes)json.GetFieldInt("uiType",0);
					uiOffset = json.GetFieldVector3("uiOffset",Vector3.zero);
					return true;
				}
			}

			//--------------------------------------------------
			// ホーミング
			//--------------------------------------------------
			public class HomingParam
			{
				public HomingType homingType;				//ホーミング種類
				public float homingHorizonal;				//水平方向の追従
				public float homingVertical;				//垂直方向の追従
				public string homingTarget;					//ターゲット
				public bool homingTargetUpdate;				//ターゲットを更新するか
				public Vector3 homingOffset;				//オフセット
				public float homingViewRange;				//視野範囲

				public HomingParam()
				{
					homingType = HomingType.None;
				}
				/// <summary>
				/// Homing counts as set only when its type is not None. ActionParam.haveHoming and
				/// ActionParamData.Encode both rely on this check.
				/// </summary>
				public bool IsEnable(){ return homingType != HomingType.None; }

				public sysJson Encode()
				{
					sysJson json = new sysJson(sysJson.Type.OBJECT);
					json.AddField("type",(int)homingType);
					json.AddField("horizonal",homingHorizonal);
					json.AddField("vertical",homingVertical);
					json.AddField("target",homingTarget);
					json.AddField("targetUpdate",homingTargetUpdate);
					json.AddField("offset",homingOffset);
					json.AddField("view",homingViewRange);
					return json;
				}
				//デコード
				public bool Decode(sysJson json)
				{
					if(json==null){return false;}
					// A missing type reads as None, which turns homing off whatever the other keys
					// hold.
					homingType = (HomingType)json.GetFieldInt("type",(int)HomingType.None);
					homingHorizonal = json.GetFieldFloat("horizonal",0f);
					homingVertical = json.GetFieldFloat("vertical",0f);
					homingTarget = json.GetFieldString("target",string.Empty);
					homingTargetUpdate = json.GetFieldBool("targetUpdate",false);
					homingOffset = json.GetFieldVector3("offset",Vector3.zero);
					homingViewRange = json.GetFieldFloat("view",0f);
					return true;
				}
			}

			//--------------------------------------------------
			// キャラクター関連のイベント
			//--------------------------------------------------
			public class EventParamChara
			{
				public int onHit;
				public int success;
				public int ownerDamage;
				public int failure;
				public int justGuard;
				public int attacked;
				public int ownerDead;
				public int attackEnd;
				public int actNutral;
				public int actRun;
				public int actDash;
				public int actRunReset;
				public int actBackStep;
				public int actAttack;
				public int actChargeAttack;
				public int actCritical;
				public int actCounter;
				public int actDamage;
				public int actNockBack;
				public int actBlow;
				public int actConditionDamage;
				public int actDead;
				public int actAnger;
				public int actDramaStart;
				public int actGuard;
				public int actJump;
				public int actFall;
				public int actUniqueAttack;
				public int actJumpAttack;
				public int actRevive;
				public int actWin;
				public int actAirSwap;
				public int actAirLanding;
				public int actJumpComboAttack;

				public EventParamChara()
				{
					// -1 marks every event as unset. IsEnable turns true once any of them is 0 or
					// more, and only then does EventParam write this block.
					onHit = success = ownerDamage = failure = justGuard = attacked = ownerDead = attackEnd =
					actNutral = actRun = actDash = actRunReset = actBackStep = actAttack = actChargeAttack =
					actCritical = actCounter = actDamage = actNockBack = actBlow = actConditionDamage = actDead =
					actAnger = actDramaStart = actGuard = actJump = actFall = actUniqueAttack = actJumpAttack =
					actRevive = actWin = actAirSwap = actAirLanding = actJumpComboAttack = -1;
				}
				public bool IsEnable()
				{
					return onHit >= 0 || success >= 0 || ownerDamage >= 0 || failure >= 0 || justGuard >= 0 ||
						attacked >= 0 || ownerDead >= 0 || attackEnd >= 0 || actNutral >= 0 || actRun >= 0 ||
						actDash >= 0 || actRunReset >= 0 || actBackStep >= 0 || actAttack >= 0 || actChargeAttack >= 0 ||
						actCritical >= 0 || actCounter >= 0 || actDamage >= 0 || actNockBack >= 0 || actBlow >= 0 ||
						actConditionDamage >= 0 || actDead >= 0 || actAnger >= 0 || actDramaStart >= 0 || actGuard >= 0 ||
						actJump >= 0 || actFall >= 0 || actUniqueAttack >= 0 || actJumpAttack >= 0 || actRevive >= 0 ||
						actWin >= 0 || actAirSwap >= 0 || actAirLanding >= 0 || actJumpComboAttack >= 0;
				}

				public sysJson Encode()
				{
					sysJson json = new sysJson(sysJson.Type.OBJECT);
					json.AddField("onHit",onHit);
					json.AddField("success",success);
					json.AddField("ownerDamage",ownerDamage);
					json.AddField("failure",failure);
					json.AddField("justGuard",justGuard);
					json.AddField("attacked",attacked);
					json.AddField("ownerDead",ownerDead);
					json.AddField("attackEnd",attackEnd);
					json.AddField("actNutral",actNutral);
					json.AddField("actRun",actRun);
					json.AddField("actDash",actDash);
					json.AddField("actRunReset",actRunReset);
					json.AddField("actBackStep",actBackStep);
					json.AddField("actAttack",actAttack);
					json.AddField("actChargeAttack",actChargeAttack);
					json.AddField("actCritical",actCritical);
					json.AddField("actCounter",actCounter);
					json.AddField("actDamage",actDamage);
					json.AddField("actNockBack",actNockBack);
					json.AddField("actBlow",actBlow);
					json.AddField("actConditionDamage",actConditionDamage);
					json.AddField("actDead",actDead);
					json.AddField("actAnger",actAnger);
					json.AddField("actDramaStart",actDramaStart);
					json.AddField("actGuard",actGuard);
					json.AddField("actJump",actJump);
					json.AddField("actFall",actFall);
					json.AddField("actUniqueAttack",actUniqueAttack);
					json.AddField("actJumpAttack",actJumpAttack);
					json.AddField("actRevive",actRevive);
					json.AddField("actWin",actWin);
					json.AddField("actAirSwap",actAirSwap);
					json.AddField("actAirLanding",actAirLanding);
					json.AddField("actJumpComboAttack",actJumpComboAttack);
					return json;
				}
				//デコード
				public bool Decode(sysJson json)
				{
					if(json==null){return false;}
					// Each missing key reads as -1, so events absent from the JSON stay unset.
					onHit = json.GetFieldInt("onHit",-1);
					success = json.GetFieldInt("success",-1);
					ownerDamage = json.GetFieldInt("ownerDamage",-1);
					failure = json.GetFieldInt("failure",-1);
					justGuard = json.GetFieldInt("justGuard",-1);
					attacked = json.GetFieldInt("attacked",-1);
					ownerDead = json.GetFieldInt("ownerDead",-1);
					attackEnd = json.GetFieldInt("attackEnd",-1);
					actNutral = json.GetFieldInt("actNutral",-1);
					actRun = json.GetFieldInt("actRun",-1);
					actDash = json.GetFieldInt("actDash",-1);
					actRunReset = json.GetFieldInt("actRunReset",-1);
					actBackStep = json.GetFieldInt("actBackStep",-1);
					actAttack = json.GetFieldInt("actAttack",-1);
					actChargeAttack = json.GetFieldInt("actChargeAttack",-1);
					actCritical = json.GetFieldInt("actCritical",-1);
					actCounter = json.GetFieldInt("actCounter",-1);
					actDamage = json.GetFieldInt("actDamage",-1);
					actNockBack = json.GetFieldInt("actNockBack",-1);
					actBlow = json.GetFieldInt("actBlow",-1);
					actConditionDamage = json.GetFieldInt("actConditionDamage",-1);
					actDead = json.GetFieldInt("actDead",-1);
					actAnger = json.GetFieldInt("actAnger",-1);
					actDramaStart = json.GetFieldInt("actDramaStart",-1);
					actGuard = json.GetFieldInt("actGuard",-1);
					actJump = json.GetFieldInt("actJump",-1);
					actFall = json.GetFieldInt("actFall",-1);
					actUniqueAttack = json.GetFieldInt("actUniqueAttack",-1);
					actJumpAttack = json.GetFieldInt("actJumpAttack",-1);
					actRevive = json.GetFieldInt("actRevive",-1);
					actWin = json.GetFieldInt("actWin",-1);
					actAirSwap = json.GetFieldInt("actAirSwap",-1);
					actAirLanding = json.GetFieldInt("actAirLanding",-1);
					actJumpComboAttack = json.GetFieldInt("actJumpComboAttack",-1);
					return true;
				}
			}

			//--------------------------------------------------
			// ステージ関連のイベント
			//--------------------------------------------------
			public class EventParamWorld
			{
				public int hitWall;
				public int hitPlayerWall;
				public int hitFloor;
				public int hitRoof;

				public EventParamWorld()
				{
					// All four stage-hit events start unset at -1. IsEnable is true when any is 0
					// or more.
					hitWall = hitPlayerWall = hitFloor = hitRoof = -1;
				}
				public bool IsEnable()
				{
					return hitWall >= 0 || hitPlayerWall >= 0 || hitFloor >= 0 || hitRoof >= 0;
				}

				public sysJson Encode()
				{
					sysJson json = new sysJson(sysJson.Type.OBJECT);
					json.AddField("hitWall",hitWall);
					json.AddField("hitPlayerWall",hitPlayerWall);
					json.AddField("hitFloor",hitFloor);
					json.AddField("hitRoof",hitRoof);
					return json;
				}
				//デコード
				public bool Decode(sysJson json)
				{
					if(json==null){return false;}
					hitWall = json.GetFieldInt("hitWall",-1);
					hitPlayerWall = json.GetFieldInt("hitPlayerWall",-1);
					hitFloor = json.GetFieldInt("hitFloor",-1);
					hitRoof = json.GetFieldInt("hitRoof",-1);
					return true;
				}
			}

			//--------------------------------------------------
			// タイマーイベント
			//--------------------------------------------------
			public class EventParamTimer
			{
				/// <summary>
				/// Eight timer slots, each set to -1, meaning unset, by the constructor.
				/// </summary>
				public int[] timer = new int[8];

				public EventParamTimer()
				{
					for( int i=0; i<timer.Length; i++ ) timer[i] = -1;
				}
				public bool IsEnable()
				{
					for( int i=0; i<timer.Length; i++ )
					{
						if( timer[i] >= 0 ) return true;
					}
					return false;
				}

				public sysJson Encode()
				{
					sysJson json = new sysJson(sysJson.Type.OBJECT);
					sysJson jsonTimer = new sysJson(sysJson.Type.OBJECT);
					// Nested one level deep: the block holds a timer object with the keys timer0
					// to timer7.
					for( int i=0; i<timer.Length; i++ ) jsonTimer.AddField("timer" + i.ToString(),timer[i]);
					json.AddField("timer",jsonTimer);
					return json;
				}
				//デコード
				public bool Decode(sysJson json)
				{
					if(json==null){return false;}
					sysJson jsonDecode = json.GetField("timer");
					// ForEach's index picks both the slot and the key, so the entry at position 3
					// is read from timer3. A missing key sets -1.
					sysJsonUtil.ForEach( jsonDecode , (int index , sysJson prop)=> { timer[index] = jsonDecode.GetFieldInt("timer" + index.ToString(),-1); } );
					return true;
				}
			}

			//--------------------------------------------------
			// その他のイベント
			//--------------------------------------------------
			public class EventParamOther
			{
				public int hp0;
				public int dist3D;
				public int dist2D;
				public int distHorizonal;
				public int distVertical;
				public int ownerRangeOut;
				public int animationEnd;
				public int moveEnd;
				public int generateEnd;					//生成器イベントへ移行
				public int requestOuter;
				public int touch;

				public EventParamOther()
				{
					hp0 = dist3D = dist2D = distHorizonal = distVertical = ownerRangeOut = animationEnd = moveEnd = generateEnd = requestOuter = touch = -1;
				}
				public bool IsEnable()
				{
					// generateEnd plays no part in IsEnable or Encode. EventParam.Decode copies it
					// into eventGenerator.generate00End when it is not -1.
					return hp0 >= 0 || dist3D >= 0 || dist2D >= 0 || distHorizonal >= 0 || distVertical >= 0 ||
						ownerRangeOut >= 0 || animationEnd >= 0 || moveEnd >= 0 || requestOuter >= 0 || touch >= 0;
				}

				public sysJson Encode()
				{
					sysJson json = new sysJson(sysJson.Type.OBJECT);
					json.AddField("hp0",hp0);
					json.AddField("dist3D",dist3D);
					json.AddField("dist2D",dist2D);
					json.AddField("distHorizonal",distHorizonal);
					json.AddField("distVertical",distVertical);
					json.AddField("ownerRangeOut",ownerRangeOut);
					json.AddField("animationEnd",animationEnd);
					json.AddField("moveEnd",moveEnd);
					json.AddField("requestOuter",requestOuter);
					json.AddField("touch",touch);
					return json;
				}
				//デコード
				public bool Decode(sysJson json)
				{
					if(json==null){return false;}
					hp0 = json.GetFieldInt("hp0",-1);
					dist3D = json.GetFieldInt("dist3D",-1);
					dist2D = json.GetFieldInt("dist2D",-1);
					distHorizonal = json.GetFieldInt("distHorizonal",-1);
					distVertical = json.GetFieldInt("distVertical",-1);
					ownerRangeOut = json.GetFieldInt("ownerRangeOut",-1);
					animationEnd = json.GetFieldInt("animationEnd",-1);
					moveEnd = json.GetFieldInt("moveEnd",-1);
					generateEnd = json.GetFieldInt("generateEnd",-1);
					requestOuter = json.GetFieldInt("requestOuter",-1);
					touch = json.GetFieldInt("touch",-1);
					return true;
				}
			}

			//--------------------------------------------------
			// 生成器のイベント
			//--------------------------------------------------
			public class EventParamGenerator
			{
				public int generate00End;
				public int generate01End;
				public int generate02End;
				public int generate03End;
				public int generate04End;
				public int generateAllEnd;

				public EventParamGenerator()
				{
					// All six generator events start unset at -1, following the same rule as the
					// other event blocks.
					generate00End = generate01End = generate02End = generate03End = generate04End = generateAllEnd = -1;
				}
				public bool IsEnable()
				{
					return generate00End >= 0 || generate01End >= 0 || generate02End >= 0 || generate03End >= 0 || generate04End >= 0 || generateAllEnd >= 0;
				}

				public sysJson Encode()
				{
					sysJson json = new sysJson(sysJson.Type.OBJECT);
					json.AddField("generate00End",generate00End);
					json.AddField("generate01End",generate01End);
					json.AddField("generate02End",generate02End);
					json.AddField("generate03End",generate03End);
					json.AddField("generate04End",generate04End);
					json.AddField("generateAllEnd",generateAllEnd);
					return json;
				}
				//デコード
				public bool Decode(sysJson json)
				{
					if(json==null){return false;}
					generate00End = json.GetFieldInt("generate00End",-1);
					generate01End = json.GetFieldInt("generate01End",-1);
					generate02End = json.GetFieldInt("generate02End",-1);
					generate03End = json.GetFieldInt("generate03End",-1);
					generate04End = json.GetFieldInt("generate04End",-1);
					generateAllEnd = json.GetFieldInt("generateAllEnd",-1);
					return true;
				}
			}

			//--------------------------------------------------
			// イベント
			//--------------------------------------------------
			public class EventParam
			{
				public EventParamChara eventChara = new EventParamChara();
				public EventParamWorld eventWorld = new EventParamWorld();
				public EventParamTimer eventTimer = new EventParamTimer();
				public EventParamOther eventOther = new EventParamOther();
				public EventParamGenerator eventGenerator = new EventParamGenerator();

				public sysJson Encode()
				{
					sysJson json = new sysJson(sysJson.Type.OBJECT);
					// Only blocks with at least one set entry are written. On Decode, each block
					// gets whatever GetField returns, and a null keeps its -1 defaults.
					if( eventChara.IsEnable() ) json.AddField("eventChara",eventChara.Encode());
					if( eventWorld.IsEnable() ) json.AddField("eventWorld",eventWorld.Encode());
					if( eventTimer.IsEnable() ) json.AddField("eventTimer",eventTimer.Encode());
					if( eventOther.IsEnable() ) json.AddField("eventOther",eventOther.Encode());
					if( eventGenerator.IsEnable() ) json.AddField("eventGenerator",eventGenerator.Encode());
					return json;
				}
				//デコード
				public bool Decode(sysJson json)
				{
					if(json==null){return false;}
					eventChara.Decode(json.GetField("eventChara"));
					eventWorld.Decode(json.GetField("eventWorld"));
					eventTimer.Decode(json.GetField("eventTimer"));
					eventOther.Decode(json.GetField("eventOther"));
					eventGenerator.Decode(json.GetField("eventGenerator"));
					// 旧データの生成終了イベントを生成器イベントへ移す
					if( eventOther != null && eventOther.generateEnd != -1 ) eventGenerator.generate00End = eventOther.generateEnd;
					return true;
				}
			}

			//--------------------------------------------------
			// 状態変化
			//--------------------------------------------------
			public class ConditionParam
			{
				public enum ADD_MODE
				{
					MULTIPLE = 0,
					MULTIPLEx2 = 1,
					ADD = 2,
					RATE = 3,
				}
				public enum CONDITION_ID
				{
					NONE = 0,
					LIFE = 1,
					ATK = 2,
					ATKSPEED = 3,
					DEF = 4,
					HEAL = 5,
					MOVE = 6,
					CRT = 7,
					JUMP = 8,
					WEAPON_LV_MAX = 80,
					DAMAGE_CUT = 100,
					IGNORE_DEF = 101,
					RECOVER_LIFE = 102,
					RECOVER_COND = 103,
					POISON = 200,
					SHOCK = 201,
					FREEZE = 202,
					DIZZY = 203,
					WEATHER_RAIN = 300,
				}
				public enum RANDOM_CATEGORY
				{
					A = 0,
					B = 1,
					C = 2,
					D = 3,
					E = 4,
					F = 5,
					G = 6,
					H = 7,
				}
				public enum TARGET
				{
					SELF = 0,
					ENEMY = 1,
					TEAM = 2,
				}
				public enum TIMING
				{
					IMMIDIATE = 0,
					DAMAGE = 1,
				}

				public RANDOM_CATEGORY randomCategory;		//抽選カテゴリ
				public float randomRate;					//抽選確率
				public TIMING timing;						//発動タイミング
				public TARGET target;						//対象
				public CONDITION_ID condition;				//状態
				public float time;							//効果時間
				public float interval;						//効果間隔
				public float rate;							//効果量
				public ADD_MODE addMode;					//加算方法

				/// <summary>
				/// A default condition is NONE and so disabled. AttackParam writes only enabled
				/// conditions, under the key condition plus its slot number.
				/// </summary>
				public ConditionParam() : this( CONDITION_ID.NONE ){}
				public ConditionParam( CONDITION_ID id ){ condition = id; }
				public bool IsEnable(){ return condition != CONDITION_ID.NONE; }

				public sysJson Encode()
				{
					sysJson json = new sysJson(sysJson.Type.OBJECT);
					json.AddField("randomCategory",(int)randomCategory);
					json.AddField("randomRate",randomRate);
					json.AddField("timing",(int)timing);
					json.AddField("target",(int)target);
					json.AddField("condition",(int)condition);
					json.AddField("time",time);
					json.AddField("interval",interval);
					json.AddField("rate",rate);
					json.AddField("addMode",(int)addMode);
					return json;
				}
				//デコード
				public bool Decode(sysJson json)
				{
					if(json==null){return false;}
					// Missing keys give category A, rate 1 for both the draw and the effect,
					// immediate timing, self as target, no condition, zero time and interval, and
					// ADD mode.
					randomCategory = (RANDOM_CATEGORY)json.GetFieldInt("randomCategory",(int)RANDOM_CATEGORY.A);
					randomRate = json.GetFieldFloat("randomRate",1f);
					timing = (TIMING)json.GetFieldInt("timing",(int)TIMING.IMMIDIATE);
					target = (TARGET)json.GetFieldInt("target",(int)TARGET.SELF);
					condition = (CONDITION_ID)json.GetFieldInt("condition",(int)CONDITION_ID.NONE);
					time = json.GetFieldFloat("time",0f);
					interval = json.GetFieldFloat("interval",0f);
					rate = json.GetFieldFloat("rate",1f);
					addMode = (ADD_MODE)json.GetFieldInt("addMode",(int)ADD_MODE.ADD);
					return true;
				}
			}

			//--------------------------------------------------
			// 攻撃
			//--------------------------------------------------
			public class AttackParam
			{
				public appCommonParam.AttrType attackAttribute;		//攻撃属性
				public string damageReaction;						//ダメージリアクション
				public float reactionRateHorizonal;					//リアクション水平係数
				public float reactionRateVertical;					//リアクション垂直係数
				public float damage;								//ダメージ
				public appAttackParam.EffectType damageEffect;		//ダメージエフェクト
				public string damageKind;							//ダメージ種別
				/// <summary>
				/// Not stored in JSON. It is recomputed from damageKind with
				/// appAttackParam.GetDamageKind after every Decode.
				/// </summary>
				public appAttackParam.DamageKind damageKindId;		//ダメージ種別
				public bool guard;									//ガード可能か
				public bool rangeAttack;							//遠距離攻撃か
				public appAttackParam.SeType hitSe;					//ヒットSE
				public int hitCntPerObj;							//1体あたりのヒット数
				public int hitCntTotal;								//合計ヒット数
				public float hitInterval;							//ヒット間隔
				public int hitStopAlly;								//味方側のヒットストップ
				public int hitStopEnemy;							//敵側のヒットストップ
				/// <summary>
				/// Eight condition slots. Encode writes only enabled ones, keyed condition0 to
				/// condition7 by slot.
				/// </summary>
				public ConditionParam[] condition =					//状態変化
					new ConditionParam[8] {
						new ConditionParam(), new ConditionParam(), new ConditionParam(), new ConditionParam(),
						new ConditionParam(), new ConditionParam(), new ConditionParam(), new ConditionParam()
					};

				public sysJson Encode()
				{
					sysJson json = new sysJson(sysJson.Type.OBJECT);
					json.AddField("attackAttribute",(int)attackAttribute);
					json.AddField("damageReaction",damageReaction);
					json.AddField("reactionRateHorizonal",reactionRateHorizonal);
					json.AddField("reactionRateVertical",reactionRateVertical);
					json.AddField("damage",damage);
					json.AddField("damageEffect",(int)damageEffect);
					json.AddField("dmgKind",damageKind);
					json.AddField("guard",guard);
					json.AddField("rangeAttack",rangeAttack);
					json.AddField("hitSe",(int)hitSe);
					json.AddField("hitCntPerObj",hitCntPerObj);
					json.AddField("hitCntTotal",hitCntTotal);
					json.AddField("hitInterval",hitInterval);
					json.AddField("hitStopAl",hitStopAlly);
					json.AddField("hitStopEn",hitStopEnemy);
					for( int i=0; i<condition.Length; i++ ) if( condition[i].IsEnable() ) json.AddField("condition" + i.ToString(),condition[i].Encode());
					return json;
				}
				//デコード
				public bool Decode(sysJson json)
				{
					if(json==null){return false;}
					attackAttribute = (appCommonParam.AttrType)json.GetFieldInt("attackAttribute",0);
					damageReaction = json.GetFieldString("damageReaction",string.Empty);
					reactionRateHorizonal = json.GetFieldFloat("reactionRateHorizonal",0f);
					reactionRateVertical = json.GetFieldFloat("reactionRateVertical",0f);
					// Missing keys give damage 1, damage effect 1, hit SE 1, hit counts of -1, no
					// hit stop, no guard and rangeAttack true.
					damage = json.GetFieldFloat("damage",1f);
					damageEffect = (appAttackParam.EffectType)json.GetFieldInt("damageEffect",1);
					damageKind = json.GetFieldString("dmgKind",appAttackParam.DamageKind.DEFAULT.ToString());
					hitSe = (appAttackParam.SeType)json.GetFieldInt("hitSe",1);
					hitCntPerObj = json.GetFieldInt("hitCntPerObj",-1);
					hitCntTotal = json.GetFieldInt("hitCntTotal",-1);
					hitInterval = json.GetFieldFloat("hitInterval",0f);
					hitStopAlly = json.GetFieldInt("hitStopAl",0);
					hitStopEnemy = json.GetFieldInt("hitStopEn",0);
					guard = json.GetFieldBool("guard",false);
					rangeAttack = json.GetFieldBool("rangeAttack",true);
					for( int i=0; i<condition.Length; i++ ) condition[i].Decode(json.GetField("condition" + i.ToString()));
					damageKindId = appAttackParam.GetDamageKind(damageKind);
					return true;
				}
			}

			//--------------------------------------------------
			// 汎用パラメータ
			//--------------------------------------------------
			public class GenericParam
			{
				public string name;							//名前
				public string comment;						//コメント
				public float param;							//値

				public GenericParam() : this( string.Empty ){}
				public GenericParam( string name ){ this.name = name; }
				/// <summary>
				/// A generic slot counts as used only when it has a name. ActionParamData.Encode
				/// skips unnamed ones.
				/// </summary>
				public bool IsEnable(){ return !string.IsNullOrEmpty(name); }

				public sysJson Encode()
				{
					sysJson json = new sysJson(sysJson.Type.OBJECT);
					json.AddField("name",name);
					json.AddField("comment",comment);
					json.AddField("param",param);
					return json;
				}
				//デコード
				public bool Decode(sysJson json)
				{
					if(json==null){return false;}
					name = json.GetFieldString("name",string.Empty);
					// A missing value reads as 1, not 0.
					param = json.GetFieldFloat("param",1f);
					return true;
				}
			}
		}
	}
}
