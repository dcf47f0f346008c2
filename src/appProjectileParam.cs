/*
 * Loads the projectile parameter table and holds it in one static dictionary keyed by id, which
 * every lookup method reads. The Load coroutine reads a text file from an asset pack and parses it
 * as JSON. It then turns each top-level entry into a Data object. Both steps can run as
 * thread-manager jobs that the coroutine polls each frame. Data and its nested classes each pair
 * an Encode that builds a sysJson object with a Decode that reads the same keys back, and most
 * slots count as present only when their IsEnable check passes. When reloading, call Clear or
 * Initialize before Load, since decoding adds to the existing table.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//--------------------------------------------------
// 飛び道具パラメータ(コード化済み)
//--------------------------------------------------
public static partial class appProjectileParam
{
	/// <summary>
	/// The one table that all static members share. DecodeParam adds to it and never empties it, so
	/// a second Load without Clear reports every id as a duplicate and replaces the old entries.
	/// </summary>
	private static Dictionary<long, Data> m_Datas = new Dictionary<long, Data>();	//読み込んだ飛び道具データ

	/// <summary>データが読み込まれているか</summary>
	public static bool isValid { get{ return m_Datas.Count > 0; } }
	/// <summary>全データ</summary>
	public static Dictionary<long, Data> datas { get{ return m_Datas; } }

	//--------------------------------------------------
	// クリア
	//--------------------------------------------------
	public static void Clear()
	{
		// Has the same effect as Initialize: only the table is emptied, and nothing else here
		// holds state.
		m_Datas.Clear();
	}

	//--------------------------------------------------
	// 初期化
	//--------------------------------------------------
	public static void Initialize()
	{
		// Leaves the table empty, exactly like Clear; Load does not call either one itself.
		m_Datas.Clear();
	}

	//--------------------------------------------------
	// 読み込み
	//--------------------------------------------------
	public static IEnumerator Load()
	{
		// Starts an asynchronous read of the projectile text from its pack and polls isBusy once
		// per frame. The request stays loaded until the Unload at the end, which runs only when
		// every later step succeeds.
		sysAssetLoader.RequestInfo req = appAsset.loader.LoadPack("pack_projectile","projectiles.txt",null);
		while( req.isBusy ) yield return null;

		DecodeObject decode = new DecodeObject();
		string text = req.GetText();
		// An empty or missing text is treated as a failed load, and the else branch below handles
		// it.
		if( !string.IsNullOrEmpty(text) )
		{
			decode.json_param = new sysJson();
			// Parses the raw text into decode.json_param, as a thread job when one is returned. A
			// null job is not waited on, and the coroutine moves on at once.
			sysThreadManager.Job jsonJob = sysJsonUtil.DecodeThread(decode.json_param,text);
			if( jsonJob != null )
			{
				while( !jsonJob.isEnd ) yield return null;
			}
		}
		else
		{
			// On a failed file read the error is logged and the coroutine then yields forever, so
			// anything waiting for Load to finish never resumes.
			appDebugMenu.LogError("ファイルロードに失敗 > " + req.name);
			while( true ) yield return null;
		}

		// Second stage: turns the parsed tree into Data entries. The DecodeObject carries the tree
		// in and the error text back out, shared between this coroutine and the job.
		sysThreadManager.Job decodeJob = DecodeThread(decode);
		if( decodeJob != null )
		{
			while( !decodeJob.isEnd ) yield return null;
			// Only checked when a job ran. A duplicate-id report or the empty-input message stops
			// loading the same way a missing file does: logged, then an endless yield.
			if( !string.IsNullOrEmpty(decode.error) )
			{
				appDebugMenu.LogError("projectile param error > " + decode.error);
				while( true ) yield return null;
			}
		}
		// Reached only on the success path, after both stages have finished.
		req.Unload();
	}

	/// <summary>データ数</summary>
	public static int GetDataNum()
	{
		// Gives the entry count that GetDataId uses to size its array.
		if( m_Datas != null ) return m_Datas.Count;
		return 0;
	}

	/// <summary>全データのID</summary>
	public static long[] GetDataId()
	{
		// The ids come out in the dictionary's enumeration order, not sorted by value.
		long[] ids = new long[GetDataNum()];
		m_Datas.Keys.CopyTo(ids,0);
		return ids;
	}

	/// <summary>データ取得</summary>
	public static Data GetData( long projectileId )
	{
		Data data = null;
		// An unknown id gives null rather than an exception. DecodeParam also uses this lookup to
		// spot duplicate ids.
		if( m_Datas.TryGetValue(projectileId,out data) ) return data;
		return null;
	}

	//--------------------------------------------------
	// デコードをスレッドで行う
	//--------------------------------------------------
	public static sysThreadManager.Job DecodeThread( DecodeObject work )
	{
		// With a thread manager present, the decode is queued as a job named projectile_decode and
		// the caller must poll it. Without one, DecodeParam runs right here, work.error is filled,
		// and null is returned so the caller has nothing to wait for.
		if( sysThreadManager.HasInstance() )
		{
			return sysMonoSingleton<sysThreadManager>.instance.AddJob("projectile_decode",Thread_Decode,work);
		}
		work.error = DecodeParam(work.json_param);
		return null;
	}

	private static void Thread_Decode( sysThreadManager.Job job )
	{
		// This is the job body: it recovers the DecodeObject from job.work and stores
		// DecodeParam's result in it. Work of any other type is ignored, and its error stays
		// unset.
		DecodeObject work = job.work as DecodeObject;
		if( work == null ) return;
		work.error = DecodeParam(work.json_param);
	}

	//--------------------------------------------------
	// パラメータのデコード
	//--------------------------------------------------
	public static string DecodeParam( sysJson json )
	{
		// A null or empty tree returns a fixed message, which Load logs and then stops on.
		if( json == null || json.count == 0 ) return "decode param error!";

		string error = string.Empty;
		// Each top-level entry describes one projectile. Entries that are null or empty are
		// skipped without adding to the error text.
		sysJson[] list = json.ToArray();
		for( int i=0; i<list.Length; i++ )
		{
			sysJson jsonData = list[i];
			if( jsonData == null || jsonData.count == 0 ) continue;

			long id = jsonData.GetFieldLong("id");
			// On a duplicate id, the earlier Data is dropped, the later one is stored, and the id
			// is appended to the error. For ids 10, 20, 10 the table ends with two entries, the
			// second 10 wins, and the returned text is the duplicate message, then 10, then a
			// comma and a space.
			if( GetData(id) != null )
			{
				error += "飛び道具IDのだぶりがあります > " + id + ", ";
				m_Datas.Remove(id);
			}
			// Decode's return value is not checked. A fresh Data supplies the defaults for any
			// field the entry leaves out.
			Data data = new Data();
			data.Decode(jsonData);
			m_Datas.Add(id,data);
		}
		// Returns null rather than an empty string when nothing went wrong, which is what Load's
		// IsNullOrEmpty check expects.
		return string.IsNullOrEmpty(error) ? null : error;
	}

	/// <summary>有効なIDか</summary>
	public static bool CheckValidId( long projId )
	{
		// Gives the same answer as GetData(projId) != null, without fetching the entry.
		return m_Datas.ContainsKey(projId);
	}

	// デコードオブジェクト
	public class DecodeObject
	{
		/// <summary>
		/// Hand-off object between Load and the decode job: json_param goes in, error comes out and
		/// stays null on success.
		/// </summary>
		public DecodeObject(){}
		public string error;
		public sysJson json_param;
	}

	//--------------------------------------------------
	// フィールド
	//--------------------------------------------------
	public partial class Data
	{
		//共通パラメータ
		public long ownIdentifier;							//自身のID
		/// <summary>
		/// Three resource slots, written as resource0 to resource2. Only slots whose resType is not
		/// None are encoded, and each goes back to the slot of the same number on Decode.
		/// </summary>
		public ResourceParam[] resourceParam =				//自身のリソース
			{ new ResourceParam(),new ResourceParam(),new ResourceParam() };
		/// <summary>
		/// Three effect slots keyed effect0 to effect2. A slot counts only when it names an effect.
		/// </summary>
		public Effect[] effectParam = 						//エフェクトパラメータ	
			{ new Effect(),new Effect(),new Effect() };
		/// <summary>
		/// Three collider slots keyed collider0 to collider2. A slot counts only when its type is
		/// not None.
		/// </summary>
		public ColliderParam[] colliderParam = 				//コライダーパラメータ
			{ new ColliderParam(),new ColliderParam(),new ColliderParam() };
		public appProjectileParam.Data.ResourceParam[] attrResourceParam	= null;	//属性それぞれのリソースパラメータ

		public bool worldHit;								//ステージのコリジョンには当たるか
		public bool reflect;								//コリジョンに当たったら反射するか
		/// <summary>
		/// When this is false, Encode writes neither bound nor boundRate.
		/// </summary>
		public bool bound;									//床・天井・壁のコリジョンに当たったら跳ね返るか
		public float boundRate;								//跳ね返り係数
		
		public bool hitStop;										//ヒットストップさせる
		/// <summary>
		/// An index into the eight action slots below.
		/// </summary>
		public int startAction;									//開始時アクションインデックス
		/// <summary>
		/// Eight action slots. A slot is in use when its type is not Null, and Null is what the
		/// parameterless constructor sets.
		/// </summary>
		public ActionParam[] action = 							//アクションパラメータ
			new ActionParam[8] { 
				new ActionParam(), new ActionParam(), new ActionParam(), new ActionParam(), 
				new ActionParam(), new ActionParam(), new ActionParam(), new ActionParam() 
			};
		/// <summary>
		/// Sixteen condition-action slots. Unused ones keep type Null and are left out of Encode.
		/// </summary>
		public ProcessParam[] process = 							//条件ごとの動作
			new ProcessParam[16] { 
				new ProcessParam(), new ProcessParam(), new ProcessParam(), new ProcessParam(), 
				new ProcessParam(), new ProcessParam(), new ProcessParam(), new ProcessParam(),
				new ProcessParam(), new ProcessParam(), new ProcessParam(), new ProcessParam(),
				new ProcessParam(), new ProcessParam(), new ProcessParam(), new ProcessParam(),
			};
		public appCommonParam.AttrType	mainAttr;		//メイン属性
		public appAttackParam.DamageKind mainDmgKindId;	//メインダメージ種別
		/// <summary>
		/// The damage kind in string form, as stored in JSON. Decode derives mainDmgKindId from it
		/// with appAttackParam.GetDamageKind, and Encode writes only this string.
		/// </summary>
		public string mainDmgKind = appAttackParam.DamageKind.DEFAULT.ToString();						//メインダメージ種別
		public SoundParam soundOnStart = new SoundParam();			//生成時のサウンド
		public SoundParam soundOnDead = new SoundParam();			//消滅時のサウンド
		public Shake shake = new Shake();							//カメラゆれ
		/// <summary>
		/// Five generator slots. The default GeneratorParam has projectileId 0 and fireNum 0, so
		/// every slot starts disabled.
		/// </summary>
		public GeneratorParam[] generators = 						//生成器
			new GeneratorParam[5] { 
				new GeneratorParam(), new GeneratorParam(), new GeneratorParam(),
				new GeneratorParam(), new GeneratorParam() 
			};
		public HitTarget hitTarget = new HitTarget();				//当たり先ターゲットの情報

		/// <summary> ホーミング設定され る可能性のあるアクションがあるか </summary>
		public bool haveHoming
		{
			get
			{
				// Counts only enabled actions, so homing set up on an action whose type is Null
				// does not count. GeneratorParam.haveHoming calls this on the projectile it
				// spawns, so one level of generated projectiles is checked too.
				if( action != null )
				{
					for( int i=0,max=action.Length; i<max; i++ )
					{
						ActionParam data = action[i];
						if( data.IsEnable() && data.haveHoming ) return true;
					}
				}
				return false;
			}
		}
		

		//--------------------------------------------------
		// エンコード
		//--------------------------------------------------
		public sysJson Encode()
		{
			// Slot-based blocks are keyed by their slot number, such as resource1 or effect2, so
			// Decode puts each one back into the same slot.
			sysJson json = new sysJson(sysJson.Type.OBJECT);
			json.AddField("id",ownIdentifier);					//自身のID
			for (int i=0; i<resourceParam.Length; i++ )			//自身のリソース
				if( resourceParam[i].IsEnable() ) json.AddField("resource" + i.ToString(),resourceParam[i].Encode());
			for (int i=0; i<effectParam.Length; i++ )			//エフェクトパラメータ	
				if( effectParam[i].IsEnable() ) json.AddField("effect" + i.ToString(),effectParam[i].Encode());
			for (int i=0; i<colliderParam.Length; i++ )			//コライダーパラメータ
				if( colliderParam[i].IsEnable() ) json.AddField("collider" + i.ToString(),colliderParam[i].Encode());

			json.AddField("worldHit",worldHit);					//ステージのコリジョンには当たるか
			json.AddField("reflect",reflect);					//コリジョンに当たったら反射するか
			// bound and boundRate are written together and only when bound is set.
			if( bound )
			{
				json.AddField("bound",bound);					//床・天井・壁のコリジョンに当たったら跳ね返るか
				json.AddField("boundRate",boundRate);			//跳ね返り係数
			}
			
			json.AddField("hitStop",hitStop);					//ヒットストップさせる
			json.AddField("startAction",startAction);			//開始時アクションインデックス

			sysJson jsonAction = new sysJson(sysJson.Type.ARRAY);//アクションは飛ばす物では無くなった なのでブランクだったら書き出さない
			// Disabled actions are skipped rather than written as blanks, so the array is packed.
			// With enabled slots 0 and 3, the JSON holds two entries in slot order, and Decode
			// places entries by their position in that array.
			for( int i=0; i<action.Length; i++ ) if( action[i].IsEnable() ) jsonAction.Add(action[i].Encode());
			json.AddField("action",jsonAction);
			jsonAction = new sysJson(sysJson.Type.ARRAY);//条件動作
			// The condition actions are packed the same way, keeping only slots whose type is not
			// Null.
			for( int i=0; i<process.Length; i++ ) if( process[i].IsEnable() ) jsonAction.Add(process[i].Encode());
			json.AddField("process",jsonAction);
			
			if( soundOnStart != null && soundOnStart.IsEnable() ) json.AddField("sound",soundOnStart.Encode());	//生成時のサウンド
			if( soundOnDead != null && soundOnDead.IsEnable() ) json.AddField("soundOnDead",soundOnDead.Encode());	//消滅時のサウンド
			if( shake.IsEnable() ) json.AddField("shake",shake.Encode());		//カメラゆれ
			// The array is written even when every generator is disabled, in which case it is
			// empty.
			if( generators != null && generators.Length > 0 )
			{
				sysJson jsonGens = new sysJson(sysJson.Type.ARRAY);
				for( int i=0,max=generators.Length; i<max; i++ )
				{
					GeneratorParam gen = generators[i];
					if( gen == null || ! gen.IsEnable() ) continue;
					jsonGens.Add(gen.Encode());
				}
				json.AddField("generators",jsonGens);
			}

			// The attribute is stored as its integer value and cast back on Decode.
			json.AddField("mainAttr",(int)mainAttr);			//メイン属性
			json.AddField("mainDmgKind",mainDmgKind);
			if( hitTarget != null )
			{
				json.AddField("hitTarget",hitTarget.Encode());			//当たり先ターゲットの情報
			}
			return json;
		}

		//--------------------------------------------------
		// デコード
		//--------------------------------------------------
		public bool Decode(sysJson json)
		{
			// Reads back the keys that Encode writes. Slots are not reset first, so this relies on
			// being called on a fresh Data, as DecodeParam does.
			ownIdentifier = json.GetFieldLong("id");					//自身のID
			// For a missing resourceN key, the slot's Decode gets whatever GetField returns. When
			// that is null, the slot keeps its constructor values, which are disabled.
			for (int i=0; i<resourceParam.Length; i++ )					//自身のリソース
				resourceParam[i].Decode(json.GetField("resource" + i.ToString()));
			for (int i=0; i<effectParam.Length; i++ )					//エフェクトパラメータ	
				effectParam[i].Decode(json.GetField("effect" + i.ToString()));
			for (int i=0; i<colliderParam.Length; i++ )					//コライダーパラメータ
				colliderParam[i].Decode(json.GetField("collider" + i.ToString()));

			worldHit = json.GetFieldBool("worldHit");					//ステージのコリジョンには当たるか
			reflect = json.GetFieldBool("reflect");						//コリジョンに当たったら反射するか
			bound = json.GetFieldBool("bound");							//床・天井・壁のコリジョンに当たったら跳ね返るか
			boundRate = json.GetFieldFloat("boundRate");				//跳ね返り係数

			hitStop = json.GetFieldBool("hitStop");						//ヒットストップさせる
			startAction = json.GetFieldInt("startAction");				//開始時アクションインデックス
			// ForEach passes each entry's position, and that position picks the action slot. There
			// are eight slots, 0 to 7.
			sysJsonUtil.ForEach( json.GetField("action") , (int index , sysJson prop)=> { action[index].Decode(prop); } );	//アクションパラメータ
			sysJsonUtil.ForEach( json.GetField("process") , (int index , sysJson prop)=> { process[index].Decode(prop); } );	//条件ごとの動作

			// The sounds are only decoded when their keys exist, so an absent sound keeps the
			// default, which has volume 0 and is therefore disabled.
			if( json.HasField("sound") ) soundOnStart.Decode(json.GetField("sound"));					//生成時のサウンド
			if( json.HasField("soundOnDead") ) soundOnDead.Decode(json.GetField("soundOnDead"));		//消滅時のサウンド
			// Called even without a shake key; Shake.Decode returns false on null and leaves every
			// layer at direction NONE.
			shake.Decode(json.GetField("shake"));						//カメラゆれ

			// The generators list is filled into slots from 0 in the order its entries are
			// enumerated. A single generate object fills slot 0 only. Slots that are not reached
			// keep their default disabled GeneratorParam.
			if( json.HasField("generators") )
			{
				sysJson jsonGens = json.GetField("generators");
				if( jsonGens != null && jsonGens.count > 0 )
				{
					int cnt = 0;
					foreach( KeyValuePair<string, sysJson> pair in jsonGens.dict )
					{
						GeneratorParam data = new GeneratorParam();
						data.Decode(pair.Value);
						generators[cnt] = data;
						cnt ++;
					}
				}
			}
			else if( json.HasField("generate") )
			{
				GeneratorParam data = new GeneratorParam();
				data.Decode(json.GetField("generate"));
				generators[0] = data;
			}

			mainAttr = (appCommonParam.AttrType)json.GetFieldInt("mainAttr");		//メイン属性
			// Falls back to the name of the DEFAULT kind when absent. The enum value is then
			// looked up from that string.
			mainDmgKind = json.GetFieldString("mainDmgKind",appAttackParam.DamageKind.DEFAULT.ToString());
			mainDmgKindId = appAttackParam.GetDamageKind(mainDmgKind);

			if( json.HasField("hitTarget") )
			{
				// Recreated if hitTarget was set to null, so Decode can always fill it.
				if( hitTarget == null ) hitTarget = new HitTarget();
				hitTarget.Decode(json.GetField("hitTarget"));				//当たり先ターゲットの情報
			}
			return true;
		}

		//--------------------------------------------------
		/// <summary> 当たり先ターゲットの情報を保存する </summary>
		public class HitTarget
		{
			public appProjectile.HitTargetSide hitTargetSide = default(appProjectile.HitTargetSide);			/// <summary>当たったのが誰側の当たり判定かを保存 ターゲットが誰側はこれを使用する</summary>
			public HitTarget(){}
			public sysJson Encode()
			{
				sysJson json = new sysJson(sysJson.Type.OBJECT);
				// The side is stored as its integer value under the key side.
				json.AddField("side",(int)hitTargetSide);
				return json;
			}

			//デコード
			public bool Decode(sysJson json)
			{
				// A null object leaves the side unchanged and returns false.
				if(json==null){return false;}

				hitTargetSide = (appProjectile.HitTargetSide)json.GetFieldInt("side");
				return true;
			}
		}

		//--------------------------------------------------
		/// <summary> リソースパラメータ </summary>
		public class ResourceParam
		{
			public ResourceType resType;					//リソースタイプ
			public sysUtil.RenderQueue effectPriority;		//エフェクト優先度
			public EffectAttachType effectAttach;			//エフェクト配置方法タイプ
			public string resName;							//リソースの名前	ポリゴンは階層以下　テクスチャは横フォルダ
			public bool isHaveAnm;							//アニメーションを持つか　あるならオブジェクトのクローンを作る
			public string rotateTarget;						//自身の前方向を取るターゲット　このターゲット源に向いて回転する
			public float rotateSpeed;						//回転スピード 0でターゲット固定
			public float baseSpeed;							//回転ベーススピード 0だとターゲット角度に一瞬で向く
			public Vector3 scale;							//モデルのスケール
			public float scaleTime;							//モデルのスケール
			public string[] attrModel;						//属性別のモデルとテクスチャを取り替えたい場合にナンバリングをしてそれに付き従った属性モデルを保存する

			/// <summary>
			/// A default slot has type None, so it is disabled and Data.Encode skips it.
			/// </summary>
			public ResourceParam() : this( ResourceType.None ){	}
			public ResourceParam( ResourceType type )
			{
				resType = type;
				// Defaults: front render queue, no attachment, empty name, no animation and no
				// attribute models. scale is not set here, so a slot that is never decoded keeps
				// the zero vector.
				effectPriority = sysUtil.RenderQueue.FRONT;
				effectAttach = EffectAttachType.NONE;
				resName = string.Empty;
				isHaveAnm = false;
				attrModel = null;
			}
			/// <summary>利用可能か</summary>
			public bool IsEnable(){ return resType != ResourceType.None; }
			/// <summary>利用可能が回転可能か</summary>
			public bool IsEnableRotate(){ return !string.IsNullOrEmpty(rotateTarget); }
			/// <summary>エンコード</summary>
			public sysJson Encode()
			{
				sysJson json = new sysJson(sysJson.Type.OBJECT);
				json.AddField("resourceType",(int)resType);
				json.AddField("effectPri",(int)effectPriority);
				json.AddField("effectAttach",(int)effectAttach);
				json.AddField("resource",resName);					//リソースの名前	ポリゴンは階層以下　テクスチャは横フォルダ
				if( isHaveAnm ) json.AddField("haveAnm",isHaveAnm);	//アニメーションを持つか　あるならオブジェクトのクローンを作る
				// The two speeds are written only when a rotation target exists. Decode reads them
				// back only in the same case, and otherwise they keep their earlier values.
				if( IsEnableRotate() )
				{
					json.AddField("rotTarget",rotateTarget);		//自身の前方向を取るターゲット　このターゲット源に向いて回転する
					json.AddField("rotSpd",rotateSpeed);			//回転スピード 0でターゲット固定
					json.AddField("baseSpd",baseSpeed);				//回転ベーススピード 0だとターゲット角度に一瞬で向く
				}
				json.AddField("scale",scale);						//モデルのスケール
				json.AddField("scaleTime",scaleTime);				//モデルのスケールタイム
				// Written only when at least one attribute model name is set. Empty names become
				// empty objects, so each name keeps its position in the array.
				if( attrModel != null && attrModel.Length > 0 )		//属性別モデルテクスチャ
				{
					bool isSave = false;
					sysJson arrModel = new sysJson(sysJson.Type.ARRAY);
					for( int i=0; i<attrModel.Length; i++ )
					{
						if( !string.IsNullOrEmpty(attrModel[i]) )
						{
							arrModel.Add(attrModel[i]);
							isSave = true;
						}
						else
						{
							arrModel.Add( new sysJson(sysJson.Type.OBJECT) );	// nullは入れられないので
						}
					}
					if( isSave ) json.AddField("attrModel",arrModel);
				}
				return json;
			}
			//デコード
			public bool Decode(sysJson json)
			{
				if(json==null){return false;}

				resType = (ResourceType)json.GetFieldInt("resourceType");
				effectPriority = (sysUtil.RenderQueue)json.GetFieldInt("effectPri");
				effectAttach = (EffectAttachType)json.GetFieldInt("effectAttach");
				resName = json.GetFieldString("resource");
				isHaveAnm = json.GetFieldBool("haveAnm");
				rotateTarget = json.GetFieldString("rotTarget");
				if( IsEnableRotate() )
				{
					rotateSpeed = json.GetFieldFloat("rotSpd");
					baseSpeed = json.GetFieldFloat("baseSpd");
				}
				// A missing scale reads as (1, 1, 1), not zero.
				scale = json.GetFieldVector3("scale",Vector3.one);
				scaleTime = json.GetFieldFloat("scaleTime");
				if( json.HasField("attrModel") )
				{
					sysJson jsonArrModel = json.GetField("attrModel");
					if( jsonArrModel != null && jsonArrModel.count > 0 )
					{
						sysJson[] arrModel = jsonArrModel.ToArray();
						// Five slots are read regardless of what the file holds; slots past the end
						// of a shorter array are left empty.
						attrModel = new string[5];
						for( int i=0; i<attrModel.Length; i++ )
						{
							sysJson jsonModel = i < arrModel.Length ? arrModel[i] : null;
							attrModel[i] = string.Empty;
							if( jsonModel != null ) attrModel[i] = jsonModel.str;
						}
					}
				}
				return true;
			}
		}

		//--------------------------------------------------
		/// <summary> コライダーパラメータ </summary>
		public class ColliderParam
		{
			public ColliderType colType;					//コライダータイプ
			public bool isEnableStart;						//生成時に有効にするか
			public bool isOBB;								//球・箱コライダーを回転させるか
			public bool isRotFix;							//回転補正をするか

			/// <summary>
			/// A default collider has type None, so it is disabled, and it is not active at
			/// creation.
			/// </summary>
			public ColliderParam() : this(ColliderType.None){}
			public ColliderParam( ColliderType type )
			{
				colType = type;
				isEnableStart = false;
			}
			/// <summary>利用可能か</summary>
			public bool IsEnable(){ return colType != ColliderType.None; }
			/// <summary>エンコード</summary>
			public sysJson Encode()
			{
				sysJson json = new sysJson(sysJson.Type.OBJECT);
				json.AddField("colType",(int)colType);				//コライダータイプ
				json.AddField("enable",isEnableStart);				//生成時に有効にするか
				// OBB is written only when true, while rotFix is always written.
				if( isOBB ) json.AddField("OBB",isOBB);				//球・箱コライダーを回転させるか
				json.AddField("rotFix",isRotFix);					//回転補正をするか
				return json;
			}
			//デコード
			public bool Decode(sysJson json)
			{
				if(json==null){return false;}
				// The type is cast from its stored integer without a range check.
				colType = (ColliderType)json.GetFieldInt("colType");
				isEnableStart = json.GetFieldBool("enable");
				isOBB = json.GetFieldBool("OBB");
				isRotFix = json.GetFieldBool("rotFix");
				return true;
			}
		}

		//--------------------------------------------------
		// アクション
		//--------------------------------------------------
		public class ActionParam
		{
			/// <summary>
			/// The movement pattern from ActionType. Null disables the slot.
			/// </summary>
			public ActionType type;
			/// <summary>
			/// val01 to val08 are plain numbers whose meaning depends on type. Encode and Decode
			/// pass them through unchanged.
			/// </summary>
			public float val01;									//値1
			public float val02;									//値2
			public float val03;									//値3
			public float val04;									//値4
			public float val05;									//値5
			public float val06;									//値6
			public float val07;									//値7
			public float val08;									//値8
			/// <summary>
			/// The shared per-action block: animation, hit, movement, homing, events, sound, attack
			/// and generic values.
			/// </summary>
			public ActionParamData data = new ActionParamData();		//共通データ

			public ActionParam( ActionType actType ){ type = actType; }
			/// <summary>
			/// A default action has type Null and so is disabled.
			/// </summary>
			public ActionParam() : this( ActionType.Null ){}

			public bool IsEnable()
			{
				return type!=ActionType.Null;
			}
			
			/// <summary> ホーミングを行うか </summary>
			public bool haveHoming
			{
				get
				{
					// True only when homingParam exists and its type is not None.
					return data.homingParam != null && data.homingParam.IsEnable();
				}
			}

			//エンコード
			public sysJson Encode()
			{
				sysJson json = new sysJson(sysJson.Type.OBJECT);
				json.AddField("type",(int)type);
				json.AddField("val01",val01);
				json.AddField("val02",val02);
				json.AddField("val03",val03);
				json.AddField("val04",val04);
				json.AddField("val05",val05);
				json.AddField("val06",val06);
				json.AddField("val07",val07);
				json.AddField("val08",val08);
				json.AddField("data",data.Encode());
				return json;
			}
			//デコード
			public bool Decode(sysJson json)
			{
				if(json==null){return false;}

				// A missing type reads as 1, which is Straight in ActionType. So an action object
				// without a type key comes back enabled.
				type = (ActionType)json.GetFieldInt("type",1);
				val01 = json.GetFieldFloat("val01");
				val02 = json.GetFieldFloat("val02");
				val03 = json.GetFieldFloat("val03");
				val04 = json.GetFieldFloat("val04");
				val05 = json.GetFieldFloat("val05");
				val06 = json.GetFieldFloat("val06");
				val07 = json.GetFieldFloat("val07");
				val08 = json.GetFieldFloat("val08");
				data.Decode(json.GetField("data"));
				return true;
			}
		}


		//--------------------------------------------------
		//--------------------------------------------------
		//--------------------------------------------------
		// 条件｢開始時・ヒットした・メッセージあり｣で取り扱うコマンド
		//--------------------------------------------------
		//--------------------------------------------------
		//--------------------------------------------------
		public class ProcessParam
		{
			//--------------------------------------------------
			/// <summary>条件動作の種類</summary>
			public enum ProcessType
			{
				/// <summary>
				/// Null, -1, disables the slot. The other values count up from 0 in the order
				/// listed.
				/// </summary>
				Null = -1,				//定義なし
				Dead,					//終了
				ChangeAction,			//アクションの変更
				GeneratorAction,		//生成器で生成
				AttackLoopDisabled,		//弾なのに殺傷判定が残ってるなら消し続ける
				EventOnly,				//イベントだけを発生させる
			}
			/// <summary>生成方法の種類</summary>
			public enum GeneretorCreateType
			{
				None,					//なし
				EraseOther,				//他は消去
			}

			/// <summary>
			/// Chooses what happens for this entry. Encode writes it as an integer.
			/// </summary>
			public ProcessType type;									//モード
			public int typeParam;
			/// <summary>
			/// -1 means no generator is chosen. Decode turns a missing genId into 0 for
			/// GeneratorAction entries.
			/// </summary>
			public int targetGenIdx = -1;								//利用する生成器IDをここに保存する
			public GeneretorCreateType genCreateType;					//生成するタイプ
			/// <summary>
			/// Two effect slots, keyed effect0 and effect1. Each is written only when it names an
			/// effect.
			/// </summary>
			public Effect[] effect = new Effect[2] { new Effect() , new Effect() };	// 減らなそうなので2つに増やした
			public float timer;											//タイマー
			public float dist;											//指定の距離に達している ウチも使えるかと思ったが指定の距離に行った物が動き始めるくらいなら平べったいのとで代用してもいい気がする
			/// <summary>
			/// Flags that switch attacks off or on when this entry fires, three of each.
			/// </summary>
			public HitActivate hitActivate = new HitActivate();			//アクティベートパラメータ
			public bool isClearResourceEffect;							//リソースに設定されたエフェクトをクリアするか　→　前処理感覚で持ちたい

			public Shake shake = new Shake();							//カメラゆれ
			public EventParam procEvent = new EventParam();				//発動イベント

			public ProcessParam( ProcessType procType ){ type = procType; }
			public ProcessParam() : this(ProcessType.Null){}

			public bool IsEnable()
			{
				return type != ProcessType.Null;
			}
			//--------------------------------------------------
			// ヒット時のアクティベートを設定
			//--------------------------------------------------
			public class HitActivate
			{
				/// <summary>
				/// Three disable flags and three enable flags, flattened in JSON to atkDisable0 to
				/// atkDisable2 and atkEnable0 to atkEnable2.
				/// </summary>
				public bool[] atkDisable = new bool[3] {false,false,false};
				public bool[] atkEnable = new bool[3] {false,false,false};
			}


			//エンコード
			public sysJson Encode()
			{
				sysJson json = new sysJson(sysJson.Type.OBJECT);
				json.AddField("type",(int)type);
				json.AddField("typeParam",typeParam);
				json.AddField("timer",timer);
				json.AddField("dist",dist);
				for( int i=0; i<effect.Length; i++ ) if( effect[i].IsEnable() ) json.AddField("effect" + i.ToString(),effect[i].Encode());
				json.AddField("clearResEff",isClearResourceEffect);

				{	// ヒットアクティベートを追加する
					json.AddField("atkDisable0",hitActivate.atkDisable[0]);
					json.AddField("atkDisable1",hitActivate.atkDisable[1]);
					json.AddField("atkDisable2",hitActivate.atkDisable[2]);
					json.AddField("atkEnable0",hitActivate.atkEnable[0]);
					json.AddField("atkEnable1",hitActivate.atkEnable[1]);
					json.AddField("atkEnable2",hitActivate.atkEnable[2]);
				}
				if( shake != null && shake.IsEnable() ) json.AddField("shake",shake.Encode());	//カメラゆれ
				// The event is written only when its type is not None.
				if( procEvent.isValid ) json.AddField("event",procEvent.Encode());
				// genId is always written, -1 included, so a saved -1 is read back as -1 and is
				// not replaced by the GeneratorAction fallback.
				json.AddField("genId",this.targetGenIdx);
				json.AddField("genType",(int)this.genCreateType);
				return json;
			}
			//デコード
			public bool Decode(sysJson json)
			{
				if(json==null){return false;}
				// A missing type reads as Null, so an entry without one stays disabled.
				this.type = (ProcessType)json.GetFieldInt("type",(int)ProcessType.Null);
				this.typeParam = json.GetFieldInt("typeParam",0);
				this.timer = json.GetFieldFloat("timer");
				this.dist = json.GetFieldFloat("dist");
				// The loop runs over both effect slots; an absent effectN gives its Decode
				// whatever GetField returns.
				for( int i=0; i<effect.Length; i++ ) effect[i].Decode(json.GetField("effect" + i.ToString()));
				this.isClearResourceEffect = json.GetFieldBool("clearResEff");

				this.hitActivate.atkDisable[0] = json.GetFieldBool("atkDisable0");
				this.hitActivate.atkDisable[1] = json.GetFieldBool("atkDisable1");
				this.hitActivate.atkDisable[2] = json.GetFieldBool("atkDisable2");
				this.hitActivate.atkEnable[0] = json.GetFieldBool("atkEnable0");
				this.hitActivate.atkEnable[1] = json.GetFieldBool("atkEnable1");
				this.hitActivate.atkEnable[2] = json.GetFieldBool("atkEnable2");

				this.shake.Decode( json.GetField("shake") );		//カメラゆれ
				this.procEvent.Decode(json.GetField("event"));

				this.targetGenIdx = json.GetFieldInt("genId",-1);
				// Example: for a GeneratorAction entry without genId, GetFieldInt returns -1, so
				// the index becomes 0 and the first generator is used. For any other type, -1 is
				// kept.
				if( this.targetGenIdx == -1 && this.type==ProcessType.GeneratorAction ){ this.targetGenIdx = 0; }
				// With no genType key, the value is the result of GetFieldInt's own default.
				this.genCreateType = (GeneretorCreateType)json.GetFieldInt( "genType" );
				return true;
			}
		}

		//--------------------------------------------------
		//--------------------------------------------------
		//--------------------------------------------------
		// エフェクトパラメータ
		//--------------------------------------------------
		//--------------------------------------------------
		//--------------------------------------------------
		public class Effect
		{
			public string effect;								//エフェクト名
			public Vector3 offset;								//エフェクトオフセット
			public Vector3 scale;								//エフェクトスケール
			public float scaleTime;								//エフェクトスケールタイム
			public sysUtil.RenderQueue renderQueue;				//描画優先度
			public EffectAttachType attachType;					//配置方法タイプ
			public string[] attrEffect;							// 属性別のエフェクト

			public Effect() : this( string.Empty ){}
			public Effect( string id ){ effect = id; }
			/// <summary>
			/// An effect slot counts as used only when it has a name.
			/// </summary>
			public bool IsEnable(){ return !string.IsNullOrEmpty(effect); }
			public sysJson Encode()
			{
				sysJson json = new sysJson(sysJson.Type.OBJECT);
				json.AddField("effect",effect);
				// The attribute array follows the same rule as in ResourceParam: written only if
				// one name is set, with empty objects keeping positions.
				json.AddField("offset",offset);
				json.AddField("scale",scale);
				json.AddField("scaleTime",scaleTime);
				json.AddField("renderQ",(int)renderQueue);
				json.AddField("attachType",(int)attachType);
				if( attrEffect != null && attrEffect.Length > 0 )		//属性別エフェクト保存
				{
					bool isSave = false;
					sysJson arrEffectName = new sysJson(sysJson.Type.ARRAY);
					for( int i=0; i<attrEffect.Length; i++ )
					{
						if( !string.IsNullOrEmpty(attrEffect[i]) )
						{
							arrEffectName.Add(attrEffect[i]);
							isSave = true;
						}
						else
						{
							arrEffectName.Add( new sysJson(sysJson.Type.OBJECT) );	// nullは入れられないので
						}
					}
					if( isSave ) json.AddField("attrEffect",arrEffectName);
				}
				return json;
			}
			//デコード
			public bool Decode(sysJson json)
			{
				if(json==null){return false;}
				this.effect = json.GetFieldString("effect");
				// Missing offset reads as zero and missing scale as (1, 1, 1).
				this.offset = json.GetFieldVector3("offset",Vector3.zero);
				this.scale = json.GetFieldVector3("scale",Vector3.one);
				this.scaleTime = json.GetFieldFloat("scaleTime");
				this.renderQueue = (sysUtil.RenderQueue)json.GetFieldInt("renderQ");
				this.attachType = (EffectAttachType)json.GetFieldInt("attachType");
				if( json.HasField("attrEffect") )		//属性別エフェクト取得
				{
					sysJson jsonArrEffectName = json.GetField("attrEffect");
					if( jsonArrEffectName != null && jsonArrEffectName.count > 0 )
					{
						sysJson[] arrEffectName = jsonArrEffectName.ToArray();
						this.attrEffect = new string[5];
						for( int i=0; i<attrEffect.Length; i++ )
						{
							sysJson jsonEffectName = i < arrEffectName.Length ? arrEffectName[i] : null;
							attrEffect[i] = string.Empty;
							if( jsonEffectName != null ) attrEffect[i] = jsonEffectName.str;
						}
					}
				}
				return true;
			}
		}

		//--------------------------------------------------
		// イベントパラメータ
		//--------------------------------------------------
		public class EventParam
		{
			//--------------------------------------------------
			// イベント種類
			//--------------------------------------------------
			public enum EventType
			{
				None,
				CreateObject,		// オブジェクトを生成するイベント
			}

			//--------------------------------------------------
			public enum CreateObjectType
			{
				None,
				Chara,		// キャラクター
				Gimmick,	// ギミック
				/// <summary>
				/// NONE is only an alias of None; both are 0.
				/// </summary>
				NONE = None,
			}

			/// <summary>
			/// The level of the created object starts at 1 before any Decode.
			/// </summary>
			public int createObjLv = 1;
			public EventType type;
			public CreateObjectType createObjType;	// 生成タイプ
			public long createObjId;				// 生成するID

			/// <summary>
			/// An event takes part only when its type is not None. ProcessParam.Encode uses this to
			/// decide whether to write it.
			/// </summary>
			public bool isValid { get{ return type != EventType.None; } }


			public EventParam() : this( EventType.None ){}
			public EventParam( EventType _type )
			{
				type = _type;
			}

			public sysJson Encode()
			{
				sysJson json = new sysJson(sysJson.Type.OBJECT);
				json.AddField("type",(int)type);
				json.AddField("objType",(int)createObjType);
				json.AddField("objId",createObjId);
				json.AddField("objLv",createObjLv);
				return json;
			}
			//デコード
			public bool Decode(sysJson json)
			{
				// An empty object is treated like null: false is returned and every field keeps
				// its value.
				if(json==null || json.count == 0 ){return false;}
				type = (EventType)json.GetFieldInt("type",(int)EventType.None);
				createObjType = (CreateObjectType)json.GetFieldInt("objType",(int)CreateObjectType.None);
				createObjId = json.GetFieldLong("objId",0);
				// A missing level reads as 1, the same as the field initialiser.
				createObjLv = json.GetFieldInt("objLv",1);
				return true;
			}
		}
	}
}
