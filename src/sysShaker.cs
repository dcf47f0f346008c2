/*
 * Builds one combined position offset from several simultaneous shakes, each kept as a Param
 * entry. Shake normalizes its inputs and queues an entry. Each Update call clears the offset, lets
 * every entry add its contribution by type, and drops entries whose time has run out. It then
 * passes the result to the registered callback, so callers read offset after Update or inside the
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class sysShaker
{
	// 振動の種類
	public enum Type : int {
		SHAKE		= 0,		// 単純な振動
		RANDOM,					// ランダムな振動
		SPRING,					// 跳ね返り
	}

	public delegate void	UpdateCallback( sysShaker shaker );
	private UpdateCallback	m_UpdateCallback;

	private bool				m_Lock;
	private List<Param>			m_Params	= new List<Param>();
	private Vector3				m_Offset	= Vector3.zero;		// 振動結果


	public Vector3 offset{
		get { return m_Offset; }
	}

	public bool isShaking{
		get { return (m_Params.Count > 0)? true : false; }
	}


	// 初期化
	public void Initialize(){
		m_Offset = Vector3.zero;
		m_Params.Clear();
	}

	// リセット
	public void Reset(){
		m_Lock		= false;
		m_Offset	= Vector3.zero;
		m_Params.Clear();
	}


	// 更新
	public void Update () {
		// The offset is rebuilt from zero on every call, so with no entries it reads as zero and
		// the callback is not invoked.
		m_Offset = Vector3.zero;

		if( m_Params.Count > 0 ){
			for( int i=0; i<m_Params.Count; i++ ){
				if( UpdateParam( m_Params[i] ) == false ){
					m_Params.RemoveAt(i);
					// Stepping the index back after RemoveAt keeps the next entry from being
					// skipped.
					i--;
				}
			}

			// 振動結果を反映
			if( m_UpdateCallback != null ){
				m_UpdateCallback( this );
			}
		}
	}


	// パラメータ
	private class Param
	{
		public Type		type;
		public int		seed;
		public bool		infinity;		// 無限
		public float	quakeTime;		// 揺れる時間 (秒)
		public float	elapsedTime;	// 経過時間(秒)
		public Vector3	pow;			// 揺れる大きさ
		public Vector3	powMin;			// 揺れる大きさ(最低値)
		public Vector3	vec;			// 揺れる方向(単位ベクトル)
		public float	hold;			// 徐々に揺れが小さくなる割合
	}


	// 更新
	private bool UpdateParam ( Param param ) {
		switch( param.type ){
			case Type.SHAKE: {
				return UpdateParamShake( param );
			}
			case Type.RANDOM: {
				return UpdateParamRandom( param );
			}
			case Type.SPRING: {
				return UpdateParamSpring( param );
			}
		}
		return false;
	}

	// 更新 - Shake
	private bool UpdateParamShake ( Param param ) {
		// 範囲外だったら、更新終了
		if( param.infinity == true || param.quakeTime > param.elapsedTime ) {
			float	time 	= 0;

			// 無限以外であれば計算
			if( param.infinity == false ){
				time	= param.elapsedTime / param.quakeTime;
			}

			// range is 7200 degrees per second of quakeTime, so speed equals 7200 times
			// elapsedTime. That gives twenty full sine cycles per second whatever the duration;
			// for example, quakeTime 0.5 gives 3600 degrees, or ten cycles.
			float	range	= 360 * param.quakeTime * 2 * 10;
			float	speed	= range * time;
			float	sin		= Mathf.Sin( Mathf.Deg2Rad * speed );

			Vector3	pow		= param.pow;
			pow *= sin;
			pow.x *= param.vec.x;
			pow.y *= param.vec.y;
			pow.z *= param.vec.z;

			// 結果加算
			m_Offset += pow;

			// 次回更新のために計算
			param.pow *= param.hold;

			// 無限以外で経過時間を加算
			if( param.infinity == false ){
				param.elapsedTime += sysTimerManager.DeltaTime;
			}
		}else{
			return false;
		}
		return true;
	}

	// 更新 - Random
	private bool UpdateParamRandom( Param param ) {
		// 範囲外だったら、更新終了
		if( param.infinity == true || param.quakeTime > param.elapsedTime ) {
			float	time = 0;
			// 無限以外であれば計算
			if( param.infinity == false ){
				time = param.elapsedTime / param.quakeTime;
			}

			// 現在の値を計算

			// cosカーブ
			float	x	= 90.0f * time;
			float	cos	= Mathf.Cos( Mathf.Deg2Rad * x );

			// 鼓動するようなカーブ
			time		= Mathf.Cos( Mathf.Deg2Rad * (cos * x) ) * cos;

			// 時間を考慮して値を求める
			Vector3	pow = param.pow;
			pow		*= time;

			// 最小値より小さかったら変更
			if( param.powMin.x > pow.x ){ pow.x = param.powMin.x; }
			if( param.powMin.y > pow.y ){ pow.y = param.powMin.y; }
			if( param.powMin.z > pow.z ){ pow.z = param.powMin.z; }

			// Halving here means the final magnitude, after the sign handling below, lies between
			// half of and all of the enveloped amplitude.
			pow		*= 0.5f;

			// 値正負を保持して、乱択
			Random.seed = param.seed;

			float	rx	= Random.Range( -pow.x, pow.x );
			float	ry	= Random.Range( -pow.y, pow.y );
			float	rz	= Random.Range( -pow.z, pow.z );

			param.seed	= Random.seed;

			// 値が正負あって乱択された値なので、負数だった場合は負数にする
			if( rx < 0 ){	pow.x = -( pow.x - rx ); }else{	pow.x = ( pow.x + rx ); }
			if( ry < 0 ){	pow.y = -( pow.y - ry ); }else{	pow.y = ( pow.y + ry ); }
			if( rz < 0 ){	pow.z = -( pow.z - rz ); }else{	pow.z = ( pow.z + rz ); }

			// 座標の長さ(Vec3)に方向(Vec3)を乗算して適用する
			pow.x *= param.vec.x;
			pow.y *= param.vec.y;
			pow.z *= param.vec.z;

			// 結果加算
			m_Offset += pow;

			// 次回更新のために計算
			param.pow *= param.hold;

			// 無限以外で経過時間を加算
			if( param.infinity == false ){
				param.elapsedTime += sysTimerManager.DeltaTime;
			}
		}else{
			// 振動終了
			return false;
		}
		return true;
	}

	// 更新 - Spring
	private bool UpdateParamSpring ( Param param ) {
		// 範囲外だったら、更新終了
		if( param.infinity == true || param.quakeTime > param.elapsedTime ) {
			float	time 	= 0;

			// 無限以外であれば計算
			if( param.infinity == false ){
				time	= param.elapsedTime / param.quakeTime;
			}

			// A half sine over the whole duration: zero at the start and end, and full pow at the
			// midpoint. For example, elapsed 0.5 of quakeTime 1 gives sin 90 degrees.
			float	range	= 180;
			float	speed	= range * time;
			float	sin		= Mathf.Sin( Mathf.Deg2Rad * speed );

			Vector3	pow		= param.pow;
			pow *= sin;
			pow.x *= param.vec.x;
			pow.y *= param.vec.y;
			pow.z *= param.vec.z;

			// 結果加算
			m_Offset += pow;

			// 次回更新のために計算
			param.pow *= param.hold;

			// 無限以外で経過時間を加算
			if( param.infinity == false ){
				param.elapsedTime += sysTimerManager.DeltaTime;
			}
		}else{
			return false;
		}
		return true;
	}


	// 更新で呼び出されるコールバックを設定
	public void SetUpdateCallback( UpdateCallback callback ){
		m_UpdateCallback = callback;
	}

	// ロックを設定
	// ※破棄処理などと連動して振動のセットを行う場合など、振動は行えているのに、まだ処理が残っていて終了していない場合、
	//   ロック機能をオンにして、セットを禁止しておく
	public void SetLock( bool sw ){
		m_Lock	= sw;
	}

	// 振動開始
	public void Shake( Type type, int seed, float time, Vector3 pow, Vector3 powMin, Vector3 vec, float hold ) {
		Param	param	= new Param();

		param.type		= type;
		param.seed		= seed;
		// A time of zero marks the entry as endless, so it runs until Reset or Initialize clears
		// the list.
		param.infinity	= (time == 0)? true : false;
		param.quakeTime	= time;
		param.elapsedTime	= 0;
		param.pow		= pow;
		param.powMin	= powMin;
		param.vec		= Vector3.Normalize( vec );
		param.hold		= hold;

		// 負数の場合は正数に変換して0.1倍する
		if( param.pow.x < 0 ){	param.pow.x = param.pow.x * -0.1f;	}
		if( param.pow.y < 0 ){	param.pow.y = param.pow.y * -0.1f;	}
		if( param.pow.z < 0 ){	param.pow.z = param.pow.z * -0.1f;	}

		if( param.powMin.x < 0 ){	param.powMin.x = param.powMin.x * -0.1f;	}
		if( param.powMin.y < 0 ){	param.powMin.y = param.powMin.y * -0.1f;	}
		if( param.powMin.z < 0 ){	param.powMin.z = param.powMin.z * -0.1f;	}

		// 振動開始
		m_Params.Add( param );
	}

	// 振動開始
	public void Shake( Type type, int seed, float time, Vector3 pow, Vector3 vec, float hold ) {
		Shake( type, seed, time, pow, Vector3.zero, vec, hold );
	}

	// X軸のみの振動
	public void ShakeX( Type type, int seed, float time, Vector3 pow, Vector3 powMin, float hold ) {
		Shake( type, seed, time, pow, powMin, Vector3.right, hold );
	}

	// X軸のみの振動
	public void ShakeX( Type type, int seed, float time, Vector3 pow, float hold ) {
		Shake( type, seed, time, pow, Vector3.zero, Vector3.right, hold );
	}



	// ロックはされているか
	public bool IsLock(){
		return m_Lock;
	}
}
