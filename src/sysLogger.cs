/*
 * Keeps a fixed-size ring buffer of log entries for display, plus a separate list of fatal
 * entries. Initialize must run before Add. Add fills the slot at m_Last, splits long lines, then
 * advances m_Last, and pushes m_Top forward once the buffer is full. The slot after the newest
 * entry is then marked TYPE_NONE as an end marker, so at most max-1 entries are kept. The other
 * Add overloads fill in the default type and white.
 */
using UnityEngine;

public class sysLogger
{
	public static int TYPE_ALL	= 0;
	public static int TYPE_NONE	= -1;	// ログタイプ無し

	protected virtual int defaultType { get{ return 1; } }	// デフォルト
	protected virtual int fatalType   { get{ return 999; } }	// ログタイプ：致命的な情報

	// ログの情報
	public class LogInfo
	{
		public int		num			= 0;				// アップデートカウンタ
		public string[]	texts		= null;				// 文章（複数行対応）
		public int		type		= TYPE_NONE;		// ログ情報のタイプ
		public Color	color		= Color.white;		// 色
	}


	protected LogInfo[]		m_Log	= null;					// ログ情報

	protected System.Collections.Generic.List<LogInfo>	m_LogFatal = null;	// 致命的な情報ログ

	protected int m_Top		= 0;	// ログ情報： 先頭
	protected int m_Last	= 0;	// ログ情報： 末尾
	protected bool m_Rev	= false;	// 最新ログ順に表示するか？
	protected Vector2 m_View = Vector2.zero;	// 画面

	protected string[] m_Labels = new string[]{ "全て" };

	// コンストラクタ
	public sysLogger()
	{
	}

	// コンストラクタ
	public sysLogger(int max, bool rev)
	{
		Initialize(max, rev);
	}

	// 初期化
	public virtual void Initialize(int max, bool rev)
	{
		// ログ情報初期化
		m_Log = new LogInfo[max];
		m_LogFatal = new System.Collections.Generic.List<LogInfo>();
		for(int i = 0; i < m_Log.Length; ++i)
		{
			m_Log[i] = new LogInfo();
		}
		m_Top = 0;
		m_Last = 0;
		m_Rev = rev;
	}

	// クリア
	public virtual void Clear()
	{
		// ログ情報初期化
		if(m_Log != null)
		{
			m_Top = 0;
			m_Last = 0;
			// Only the type field is reset here; old texts stay in the slots, but TYPE_NONE at the
			// start marks the buffer as empty.
			m_Log[0].type = TYPE_NONE;
			m_Log[m_Log.Length-1].type = TYPE_NONE;
		}
	}

	// 致命的な情報をクリア
	public virtual void FatalClear()
	{
		if(m_LogFatal != null)
		{
			m_LogFatal.Clear();
		}
	}

	// ラベル設定
	public virtual void SetLabel(string[] labels)
	{
		m_Labels = labels;
	}

	// ログ追加
	public virtual void Add(int type, string log, Color color)
	{
		if(m_Log == null || m_Log[0] == null){ return; }	// 空っぽならば後始末！

		// 表示用テキスト作成
		m_Log[m_Last].type = type;

		// テキスト分割
		int limit = 1500;	// １行あたりの文字数
		string[] logs = log.Split('\n');
		System.Collections.Generic.List<string> linelog = new System.Collections.Generic.List<string>();
		for(int i = 0; i < logs.Length; ++i)
		{
			if(logs[i].Length > limit)
			{
				// A 3200-character line gives 3200/1500+1 = 3 chunks of 1500, 1500 and 200
				// characters.
				int l = (logs[i].Length/limit)+1;
				int remain = logs[i].Length;
				for(int j=0; j<l; ++j)
				{
					linelog.Add(logs[i].Substring(j*limit, (remain > limit)?limit:remain));
					remain-=limit;
				}
			}
			else
			{
				linelog.Add(logs[i]);
			}
		}

		// ログ代入
		m_Log[m_Last].num = Time.frameCount;
		m_Log[m_Last].color = color;
		m_Log[m_Last].texts = linelog.ToArray();

		if(type == fatalType)
		{
			// The fatal list holds the same LogInfo object as the ring slot, not a copy, so a
			// later Add that reuses this slot also changes the listed entry.
			m_LogFatal.Add(m_Log[m_Last]);
		}

		// ポインタを進める
		m_Last++;

		// 限界まで進んだので先頭へ
		if(m_Last >= m_Log.Length)
		{
			m_Last = 0;
		}

		// 追いついたので前回の先頭も進める
		if(m_Last == m_Top)
		{
			// With max 3, the third add wraps m_Last to 0, where it meets m_Top 0. m_Top then
			// moves to 1, so the oldest entry drops out.
			m_Top++;

			// 限界まで進んだので先頭へ
			if(m_Top >= m_Log.Length)
			{
				m_Top = 0;
			}
		}

		// ログ情報終了表示用にタイプを初期化しておく
		m_Log[m_Last].type = TYPE_NONE;
	}

	public virtual void Add(int type, string log)
	{
		Add (type, log, Color.white);
	}
	public virtual void Add(string log, Color color)
	{
		Add(this.defaultType, log, color);
	}
	public virtual void Add(string log)
	{
		Add(this.defaultType, log, Color.white);
	}
	public virtual void AddFatal(string log, Color color)
	{
		Add(this.fatalType, log, color);
	}
	public virtual void AddFatal(string log)
	{
		Add(this.fatalType, log, Color.white);
	}
}
