/*==========================================================================================================*\

	appScoreParam.cs (スコア関連のパラメータ)
		スコア関連のパラメータ格納クラス。
		Resource/Params/scores.jsonを読み込みます。

\*==========================================================================================================*/
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//==============================================================================
//クラス
//==============================================================================
public static class appScoreParam
{
//==============================================================================
//定義
//==============================================================================
	public enum PlayType
	{
		SINGLE = 0,	//シングル
		MULTI,		//マルチ
		MAX,
	}

	//クリスタル⇔欠片変換情報
	public class CrystalPiece
	{
		int m_Id = 0;							//ID
		PlayType m_PlayType = PlayType.SINGLE;	//プレイタイプ
		int m_Crystal;							//クリスタル数
		int m_PieceCountSum;					//クリスタルの数に対応する欠片の合計

		/// <summary>
		/// Builds the row straight from one JSON object; a null or empty object leaves the defaults
		/// (ID 0, SINGLE, both counts 0).
		/// </summary>
		public CrystalPiece( System.Collections.IDictionary json )
		{
			Decode( json );
		}

		public int GetId() { return m_Id; }
		public PlayType GetPlayType() { return m_PlayType; }	//プレイタイプを取得
		public int GetCrystal() { return m_Crystal; }			//クリスタル数を取得
		public int GetPieceCountSum(){ return m_PieceCountSum; }//欠片の合計を取得

		/// <summary>
		/// Each key is read only if present, so a missing "play_type" keeps the row as SINGLE and
		/// missing counts keep their current values instead of being zeroed.
		/// </summary>
		public void Decode( System.Collections.IDictionary json )
		{
			if( json == null || json.Count == 0 ) return;

			m_Id = MiniJSONUtil.GetSafeInt( json, "id" );

			if( json.Contains("play_type") )
			{
				// The integer is cast without a range check, so a value other than 0 or 1 gives a
				// PlayType that the table's Decode files in neither list.
				m_PlayType = (PlayType)MiniJSONUtil.GetSafeInt( json, "play_type" );
			}

			if( json.Contains("crystal_piece_cnt") )
			{
				m_PieceCountSum = MiniJSONUtil.GetSafeInt( json, "crystal_piece_cnt" );
			}

			if( json.Contains("crystal_cnt") )
			{
				m_Crystal = MiniJSONUtil.GetSafeInt( json, "crystal_cnt" );
			}
		}
	}


//==============================================================================
//変数
//==============================================================================
	static List<CrystalPiece> m_CrystalConvTblSingle = null;	//クリスタル⇔欠片の変換情報(シングル)
	static List<CrystalPiece> m_CrystalConvTblMulti = null;		//クリスタル⇔欠片の変換情報(マルチ)
	static bool	m_Loaded = false;								//ロード済みフラグ

//==============================================================================
//関数
//==============================================================================
//--------------------------------------------------------------------
//!@breif プロパティ
//--------------------------------------------------------------------
	public static bool isLoaded { get { return( m_Loaded ); } }	//ロード済み？
	/// <summary>
	/// True only when both the single and the multi tables hold at least one row; a null table
	/// counts as empty.
	/// </summary>
	public static bool isValid { get{ return( isValidSingle && isValidMulti ); } } //有効？
	public static bool isValidSingle { get{ return( (m_CrystalConvTblSingle != null)? (m_CrystalConvTblSingle.Count > 0) : false ); } } //有効？(シングル)
	public static bool isValidMulti { get{ return( (m_CrystalConvTblMulti != null)? (m_CrystalConvTblMulti.Count > 0) : false ); } } //有効？(マルチ)

//--------------------------------------------------------------------
//!@breif データクリア
//--------------------------------------------------------------------
	public static void Clear()
	{
		// Empties the existing lists but keeps them allocated, so a later Decode can still add to
		// them; Initialize instead replaces them with new lists.
		m_Loaded = false;

		if( m_CrystalConvTblSingle != null ) m_CrystalConvTblSingle.Clear();
		if( m_CrystalConvTblMulti != null ) m_CrystalConvTblMulti.Clear();

		//セーフモード時はGCを実行
		if( appPlayerPrefs.GetSafeMode() )
		{
			GC.Collect();
		}
	}

//--------------------------------------------------------------------
//!@breif 初期化
//--------------------------------------------------------------------
	public static void Initialize()
	{
		m_Loaded = false;

		// These lists must exist before Load, because the table's Decode adds to them without a
		// null check.
		m_CrystalConvTblSingle = new List<CrystalPiece>();
		m_CrystalConvTblMulti = new List<CrystalPiece>();

		//セーフモード時はGCを実行
		if( appPlayerPrefs.GetSafeMode() )
		{
			GC.Collect();
		}
	}

	/// <summary>
	/// Coroutine that loads the scores text asset, parses the JSON, then fills the two tables. Each
	/// wait yields one frame per poll. On any failure it logs and then yields forever, so the
	/// coroutine never finishes and isLoaded stays false.
	/// </summary>
	public static IEnumerator Load()
	{
		var req = appAsset.loader.Load( "params/scores" );
		while( req.isBusy ) yield return null;

		var decode = new MiniJSONUtil.ThreadObject();
		decode.text = req.GetText();

		if( string.IsNullOrEmpty( decode.text ) == false )
		{
			// A null job means no wait, and the code goes straight on to read decode.obj.
			sysThreadManager.Job job = MiniJSONUtil.DecodeThread( decode );
			if( job != null ){ while( job.isEnd == false ) yield return null; }
		}
		else
		{
			appDebugMenu.LogError( "ファイルロードに失敗 > " + req.name );
			while(true) yield return null;
		}

		// Table building runs as a thread job when the thread manager exists, and otherwise runs
		// inline on the calling frame; both paths use the same static Decode.
		if( sysThreadManager.HasInstance() )
		{
			sysThreadManager.Job job
				= sysThreadManager.instance.AddJob( "score param decode", Thread_Decode, decode );

			if( job != null )
			{
				while( job.isEnd == false ) yield return null;

				if( string.IsNullOrEmpty(job.error) == false )
				{
					appDebugMenu.LogError( "score param param error > " + job.error );
					while( true ) yield return null;
				}
			}
		}
		else
		{
			string error = Decode( (IList)decode.obj );
			if( string.IsNullOrEmpty(error) == false )
			{
				appDebugMenu.LogError( "score param error > " + error );
				while( true ) yield return null;
			}
		}

		// Drops the raw text and unloads the request only after the tables are built, and sets the
		// loaded flag last.
		decode.text = null;

		if( appPlayerPrefs.GetSafeMode() )
		{
			GC.Collect();
		}

		req.Unload();

		m_Loaded = true;
		appDebugMenu.Log( "score param > loaded" );
	}

	/// <summary>
	/// Relies on the ascending sort by piece total done in Decode: it walks rows until one needs
	/// more pieces than held, keeping the last reached crystal count. With rows (1 crystal, 10),
	/// (2, 25), (3, 45), piece 30 returns 2 and piece 5 returns 0.
	/// </summary>
	public static int GetCrystalSingle( int piece )
	{
		CrystalPiece[] tbl = m_CrystalConvTblSingle.ToArray();

		int calc = 0;
		for( int i = 0; i < tbl.Length; ++ i )
		{
			CrystalPiece params_ = tbl[i];
			int sum = params_.GetPieceCountSum();
			if( piece < sum ) break;
			calc = params_.GetCrystal();
		}
		return calc;
	}

	public static int GetCrystalMulti( int piece )
	{
		CrystalPiece[] tbl = m_CrystalConvTblMulti.ToArray();

		int calc = 0;
		for( int i = 0; i < tbl.Length; ++ i )
		{
			CrystalPiece params_ = tbl[i];
			int sum = params_.GetPieceCountSum();
			if( piece < sum ) break;
			calc = params_.GetCrystal();
		}
		return calc;
	}


	/// <summary>
	/// Looks for the row whose crystal count equals crystalCnt exactly and returns its piece total;
	/// a negative count gives 0 and a count with no row gives int.MaxValue.
	/// </summary>
	public static int GetCrystalPieceSumSingle( int crystalCnt )
	{
		if( crystalCnt < 0 ) return 0;

		CrystalPiece[] tbl = m_CrystalConvTblSingle.ToArray();
		foreach( var param in tbl )
		{
			int crystal = param.GetCrystal();
			if( crystalCnt == crystal ) return param.GetPieceCountSum();
		}
		return int.MaxValue;
	}

	public static int GetCrystalPieceSumMulti( int crystalCnt )
	{
		if( crystalCnt < 0 ) return 0;

		CrystalPiece[] tbl = m_CrystalConvTblMulti.ToArray();
		foreach( var param in tbl )
		{
			int crystal = param.GetCrystal();
			if( crystalCnt == crystal ) return param.GetPieceCountSum();
		}
		return int.MaxValue;
	}

	//指定クリスタルのカウント〜クリスタルの変換時のピースカウントを取得
	public static int GetCrystalPieceSum( PlayType type, int crystalCnt )
	{
		switch( type )
		{
		case PlayType.SINGLE:	return GetCrystalPieceSumSingle( crystalCnt );
		case PlayType.MULTI:	return GetCrystalPieceSumMulti( crystalCnt );
		}
		// PlayType.MAX or any other value falls through to int.MaxValue.
		return int.MaxValue;
	}

	//指定クリスタルの間のピースカウントを取得
	public static int GetCrystalPieceSub( PlayType type, int crystalCnt )
	{
		int pieceSumBefore = GetCrystalPieceSum( type, crystalCnt - 1 );
		int pieceSumAfter = GetCrystalPieceSum( type, crystalCnt );
		return pieceSumAfter - pieceSumBefore;
	}

	public static float GetCrystalRate( PlayType type, int crystalCnt )
	{
		int sub = GetCrystalPieceSub( type, crystalCnt );
		// A non-positive gap gives a rate of 1; a gap of 15 gives 1/15.
		if( sub <= 0 ) return 1.0f;
		return 1.0f / sub;
	}

	//クリスタル抽選(シングル)
	public static bool LotSingle( int crystal, int shared )
	{
		// Counts at or past the number of single rows never win a draw.
		if( crystal >= m_CrystalConvTblSingle.Count ) return false;

		int sub = GetCrystalPieceSub( PlayType.SINGLE, crystal );

		// Chance is shared pieces over the pieces in this crystal's gap. With shared 3 and a gap
		// of 15, the rate is 0.2, and a draw from Random.Range(0, 1) below that wins.
		float rate = (float)shared / (float)sub;
		float rateLot = UnityEngine.Random.Range( 0.0f, 1.0f );
		return rateLot < rate;
	}

	//クリスタル抽選(マルチ)
	public static bool LotMulti( int crystal, int shared )
	{
		if( crystal >= m_CrystalConvTblMulti.Count ) return false;

		int sub = GetCrystalPieceSub( PlayType.MULTI, crystal );

		float rate = (float)shared / (float)sub;
		float rateLot = UnityEngine.Random.Range( 0.0f, 1.0f );
		return rateLot < rate;
	}


	/// <summary>
	/// Thread job body: the JSON tree parsed earlier sits in job.work, and any error text is handed
	/// back through job.error for Load to check.
	/// </summary>
	private static void Thread_Decode( sysThreadManager.Job job )
	{
		MiniJSONUtil.ThreadObject param = job.work as MiniJSONUtil.ThreadObject;
		if( param == null ) return;

		job.error = Decode( (IList)param.obj );
		if( string.IsNullOrEmpty(job.error) == false ) return;
	}

	/// <summary>
	/// Expects a JSON array of objects and appends each object as a row to the table for its play
	/// type. It returns an error string on an empty array or an empty element, and null on success.
	/// It does not clear the tables first, so repeated calls add duplicate rows unless Clear or
	/// Initialize runs in between.
	/// </summary>
	public static string Decode( IList json )
	{
		if( json == null || json.Count == 0 ) return "decode error!";

		for( int i = 0; i < json.Count; ++ i )
		{
			// The cast throws if an element is not an object.
			var dict = (IDictionary)json[i];
			if( dict == null || dict.Count == 0 ) return "decode error!";

			CrystalPiece crystal = new CrystalPiece( dict );
			switch( crystal.GetPlayType() )
			{
			// Rows with any other play type are skipped.
			case PlayType.SINGLE:	m_CrystalConvTblSingle.Add( crystal ); break;
			case PlayType.MULTI:	m_CrystalConvTblMulti.Add( crystal ); break;
			}
		}

		//クリスタル⇔ピースの数で昇順ソート
		m_CrystalConvTblSingle.Sort(
			(CrystalPiece a, CrystalPiece b) =>
			{ return a.GetPieceCountSum().CompareTo( b.GetPieceCountSum() ); }
		);

		//クリスタル⇔ピースの数で昇順ソート
		m_CrystalConvTblMulti.Sort(
			(CrystalPiece a, CrystalPiece b) =>
			{ return a.GetPieceCountSum().CompareTo( b.GetPieceCountSum() ); }
		);

		// Both tables are sorted ascending by piece total before returning, which GetCrystalSingle
		// and GetCrystalMulti need for their early break.
		return null;
	}
}
