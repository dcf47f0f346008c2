using UnityEngine;
public static partial class appProjectileParam
{
	public partial class Data
	{
		//--------------------------------------------------
		// アクションタイプ
		//--------------------------------------------------
		public enum ActionType
		{
			/// <summary>
			/// Stored as its number; new members go at the end so saved values keep their meaning.
			/// </summary>
			Null = -1 ,//指定なし
			Stop = 0 ,	//壁をチェックして止まる
			Straight,	//指定の方向に直進する
			UpDown,		//上下を往復する
			FloorMove,	//地面を走る
			Parabola,	//指定の方向に飛ぶ
			Parabola2,
			Parabola3,
			TopScreenMove,//上部の追跡
			AutoSearch,	//周囲の敵を探して向かってゆく
			Hermite,	//エルミート関数を使ったベジェ曲線
			Bezier,		//ベジェ曲線
			Geometric,	//幾何学模様に動く
			ScreenBound,//上下に壁をつくるか　double字で作る
			Warp,		//跳ね返りながら拡散してゆく
			Warp2,
			SinCurve,	//周期的に移動を加える
			CosCurve,
			SinCosCurve,
			RandomTarget,//完全にランダムにターゲットを決める
			TouchTracking,//プレイヤーのついた座標まで行き続ける
		}
		//--------------------------------------------------
		// リソースタイプ
		//--------------------------------------------------
		public enum ResourceType
		{
			/// <summary>
			/// Stored as its number; None (0) marks a slot as unused.
			/// </summary>
			None,						//なしは除く
			Model,						//モデル
			Texture,					//テクスチャ
		}
		//--------------------------------------------------
		// コライダータイプ
		//--------------------------------------------------
		public enum ColliderType
		{
			/// <summary>
			/// Stored as its number; None (0) marks a slot as unused.
			/// </summary>
			None = 0,				//なしは除く
			Sphere = 1,				//球
			Cube,					//立方体
			SphereRec,				//球 再計算インスタンス
			CubeRec,				//立方体 再計算インスタンス
		}
		//--------------------------------------------------
		// エフェクト配置の仕方タイプ
		//--------------------------------------------------
		public enum EffectAttachType
		{
			/// <summary>
			/// Stored as its number; add new members at the end only.
			/// </summary>
			NONE = 0,				//配置しない
			ATTACH_POS,				//座標軸だけを追従
			ATTACH_ROT,				//回転だけを合わせる
			ATTACH_POS_ROT,			//座標軸・回転を合わせる
			ATTACH_POS_DIR,			//座標軸と回転はそのままでシーン座標での向き
			REVERSEDIR,				//座標軸そのままだがオブジェクトの向きと逆
			ATTACH_POS_REVERSEDIR,	//座標軸同期 回転オブジェクトの向きと逆
		}
	}
}
