using UnityEngine;

/// <summary>
/// Appドロップパラメータビヘイビア.
/// </summary>
[AddComponentMenu("Scripts/Ui/appDropParamBehavior")]
public class appDropParamBehavior : MonoBehaviour {
	
	/// <summary>
    /// ドロップ生成タイプ
	/// </summary>
    public appDropItemFactory.CreateParam.CreateType dropType;
	
	/// <summary>
    /// 初速度Y最小
	/// </summary>
    public float velYMin = 8.0f;
	
	/// <summary>
    /// 初速度Y最大
	/// </summary>
    public float velYMax = 11.0f;
	
	/// <summary>
    /// 初速度X
	/// </summary>
    public float velX = 1.5f;
	
	/// <summary>
    /// 重力係数
	/// </summary>
    public float gravityRate = 1.5f;
	
	/// <summary>
    /// 跳ね返り時の減衰率
	/// </summary>
    public Vector3 lossAtReflect = new Vector3(1.0f, 0.6f, 1.0f);
	
	/// <summary>
    /// 生存バウンド数
	/// </summary>
    public int boundCnt = 2;
	
	/// <summary>
    /// 吸着を許可するPlayerからの距離
	/// </summary>
    public float touchAllowDist = 1.0f;
	
	/// <summary>
    /// 最大(余分に掴んでいても)取得できる数
	/// </summary>
    public int touchMaxCnt = 5;
	
	/// <summary>
    /// ドロップ生成時間
	/// </summary>
    public float dropCreateTime = 2.0f;
	
	
	/// <summary>
    /// 高額コイン最低枚数
	/// </summary>
    public int largeCoinMin = 10;
	
	/// <summary>
    /// 中額コイン最低枚数
	/// </summary>
    public int middleCoinMin = 10;
	
	/// <summary>
    /// 低額コイン最低枚数
	/// </summary>
    public int smallCoinMin = 30;
	
	/// <summary>
    /// 高額コインの価値
	/// </summary>
    public int largeCoinValue = 100;
	
	/// <summary>
    /// 中額コインの価値
	/// </summary>
    public int middleCoinValue = 50;
	
	/// <summary>
    /// 低額コインの価値
	/// </summary>
    public int smallCoinValue = 10;

	/// <summary>
    /// 高額コインのエフェクトサイズ
	/// </summary>
    public float largeCoinSize = 1.9f;
	
	/// <summary>
    /// 中額コインのエフェクトサイズ
	/// </summary>
    public float middleCoinSize = 1.7f;
	
	/// <summary>
    /// 低額コインのエフェクトサイズ
	/// </summary>
    public float smallCoinSize = 1.3f;
	
	/// <summary>
    /// ドロップコインの枚数を計算する
	/// </summary>
	public int [] CalcDropCoinAmount( int total ) {
		// Splits total into value sums per coin tier, not coin counts; index 0 is large, 1 middle,
		// 2 small. With the defaults, total 1000 gives {200, 500, 300}: small takes its minimum
		// 30×10, middle its 10×50, and large only the 200 left.
		int	num = 3;
		int	[] coinMin   = { this.largeCoinMin,   this.middleCoinMin,   this.smallCoinMin   };
		int	[] coinValue = { this.largeCoinValue, this.middleCoinValue, this.smallCoinValue };

		int	[] values    = new int[num];
		// Loops until no more than one small coin's worth remains. Each pass fills the tiers'
		// minimums from small to large, then sweeps what is left from large to small.
		while( total > coinValue[coinValue.Length - 1] ) {
			for( int i = num - 1; 0 <= i; i-- ) {
				int	cnt = coinMin[i];
				// When the rest cannot cover this tier's minimum, the count drops to as many whole
				// coins as fit, possibly zero.
				if( total < cnt * coinValue[i] ) {
					cnt = ( total != 0 ) ? ( total / coinValue[i] ) : 0;
				}
				
				values[i]		+= coinValue[i] * cnt;
				total	-= coinValue[i] * cnt;
			}

			// 色々足りなくて残ったら、かき集める
			for( int i = 0; i < num; ++i ) {
				int	cnt = coinMin[i];
				if( total < cnt * coinValue[i] ) {
					cnt = total / coinValue[i];
				}

				values[i]		+= coinValue[i] * cnt;
				total	-= coinValue[i] * cnt;
			}
		}
		
		// 最終残りはオマケしてもらう
		if( 0 < total ) {
			values[values.Length - 1] += total;
			total = 0;
		}
		
		return	values;
	}
}
