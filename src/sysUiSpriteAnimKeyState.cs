using UnityEngine;

public class sysUiSpriteAnimKeyState
{
	/// <summary>
	/// 変化させる値の種類
	/// </summary>
	public enum KeyType
	{
		POS_X,		// 位置X：ローカル。
		POS_Y,		// 位置Y：ローカル。
		SCL_X,		// スケールX。
		SCL_Y,		// スケールY。
		ROT,		// 回転角度(0-359)
		U,			// UV値のU座標。
		V,			// UV値のV座標。
	}
	/// <summary>
	/// Entry i is the JSON "type" string for KeyType value i, so this order must match the enum
	/// order.
	/// </summary>
	static string[] KEYTYPE_ID = new string[]
	{
		"px",
		"py",
		"sx",
		"sy",
		"rz",
		"u",
		"v",
	};

	public float value;							// 現在値。
	/// <summary>
	/// 変化させる値の種類
	/// </summary>
	public KeyType keyType = KeyType.U;
	public AnimationCurve curve = new AnimationCurve();		// カーブ。

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public sysUiSpriteAnimKeyState()
	{
		// -1 matches no KeyType member and marks "no key type". ImportJSON uses the same value to
		// reject unknown types.
		keyType = (KeyType)( -1 );
	}
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="_keyType"></param>
	public sysUiSpriteAnimKeyState( KeyType _keyType )
	{
		keyType = _keyType;
	}
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="src"></param>
	public sysUiSpriteAnimKeyState( sysUiSpriteAnimKeyState src )
	{
		keyType = src.keyType;
		// AnimationCurve is a class, so this shares src's curve rather than copying it. Adding
		// keys to either object changes both.
		curve = src.curve;
	}
	/// <summary>
	/// キーの最大時間[frame].
	/// </summary>
	/// <returns></returns>
	public float maxTime
	{
		get {
			// Unity keeps curve keys sorted by time, so the last key has the largest time. An
			// empty curve gives 0.
			return ( curve.length > 0 ) ? curve[curve.length-1].time : 0.0f;
		}
	}
	/// <summary>
	/// 指定時間の値を計算する。
	/// </summary>
	/// <param name="frame"></param>
	public float Update( float frame )
	{
		value = curve.Evaluate( frame );
		return value;
	}
	/// <summary>
	/// 全キーの傾きを計算する。
	/// </summary>
	public void CalcLinearTangent()
	{
		sysCurveUtil.UpdateAllLinearTangents( curve );
	}
	/// <summary>
	/// キー追加
	/// </summary>
	public void AddKey( Keyframe key )
	{
		curve.AddKey( key );
	}
	/// <summary>
	/// JSON から読込み
	/// </summary>
	/// <param name="json"></param>
	/// <returns></returns>
	public bool ImportJSON( sysJson json )
	{
		if( ( json == null ) || json.isNull || ( json.count == 0 ) ) {
			sysDebugMenu.LogError( "JSON オブジェクトが不正です" );
			return false;
		}

		string type = json.GetFieldString( "type" );
		// Reset first so that a type from an earlier import cannot survive a failed match.
		keyType = (KeyType)( -1 );
		for( int i = 0; i < KEYTYPE_ID.Length; i++ ) {
			if( type == KEYTYPE_ID[i] ) {
				keyType = (KeyType)i;
				break;
			}
		}
		if( keyType == (KeyType)( -1 ) ) {
			sysDebugMenu.LogError( "キータイプが不正です > " + type );
			return false;
		}

		sysJson array = json.GetField( "array" );
		if( ( array != null ) && ( array.count > 0 ) ) {
			foreach( var pair in array.dict )
			{
				sysJson key = pair.Value;
				// Each key needs five entries: time, value, tangent mode, in tangent and out
				// tangent. Shorter entries are skipped without an error.
				if( ( key != null ) && ( key.count > 4 ) ) {
					sysJson[] data = key.ToArray();
					Keyframe sKey = new Keyframe();
					sKey.time = data[0].f;
					sKey.value = data[1].f;
					sKey.tangentMode = data[2].i;
					sKey.inTangent = data[3].f;
					sKey.outTangent = data[4].f;
					curve.AddKey( sKey );
				}
			}
		}
		// Also returns true when "array" is missing or empty. Keys are added to the existing
		// curve, not put in place of it.
		return true;
	}
}
