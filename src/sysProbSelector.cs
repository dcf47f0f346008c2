/*
 * Picks one id at random from a list of weighted entries. Initialize builds a working list of
 * copies of a source table, so Add, Remove, SetProb, AddProb and MulProb change only the copies,
 * and Reset restores them. Select draws a number between 0 and the sum of the weights and walks
 * the list subtracting weights, using the sysRandom from SetRandom or UnityEngine.Random when none
 * is set. Every lookup by id goes through the Compare delegate given to the constructor.
 */
using System.Collections.Generic;

public class sysProbSelector<T>
{
	///////////////////////////////////////
	// 定義

	public class Prob
	{
		public T id;

		/// <summary>
		/// A weight, not necessarily a fraction; Select only needs the weights relative to their
		/// sum.
		/// </summary>
		public float prob;

		public Prob(T _id, float _prob)
		{
			id = _id;

			prob = _prob;
		}
	}

	/// <summary>
	/// Equality test used by every lookup; with a null delegate no id is ever found, so each Add
	/// appends and the id-based getters return null or 0.
	/// </summary>
	public delegate bool Compare(T a, T b);

	
	///////////////////////////////////////
	// メンバ変数

	private sysRandom m_Random;

	/// <summary>
	/// Source table; Reset copies from it and never writes to it.
	/// </summary>
	private List<Prob> m_ProbTblOrg;
	/// <summary>
	/// Null until Initialize; count and ToArray check for that, while Select, Add and the lookups
	/// dereference it.
	/// </summary>
	private List<Prob> m_ProbTbl;
	private Compare m_CompareFunc;


	///////////////////////////////////////
	// メンバ関数

	public sysProbSelector(Compare compareFunc)
	{
		m_ProbTblOrg = null;
		m_ProbTbl = null;
		m_CompareFunc = compareFunc;
	}

	public sysProbSelector(List<Prob> tbl, Compare compareFunc)
	{
		m_ProbTblOrg = tbl;
		m_ProbTbl = null;
		m_CompareFunc = compareFunc;
	}

	public T this[int index] { get { return m_ProbTbl[index].id; } }

	public int count { get { return (m_ProbTbl != null) ? m_ProbTbl.Count : 0; } }

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		m_ProbTbl = new List<Prob>();
		Reset();
	}

	/// <summary>
	/// Fills the working list from tbl without storing tbl, so a later Reset() restores the
	/// constructor's table instead.
	/// </summary>
	public void Initialize(List<Prob> tbl)
	{
		m_ProbTbl = new List<Prob>();
		Reset(tbl);
	}

	/// <summary>
	/// Initialize must run again before any lookup or Select.
	/// </summary>
	public void Release()
	{
		m_ProbTblOrg = null;
		m_ProbTbl = null;
	}

	/// <summary>
	/// エントリリセット
	/// </summary>
	public void Reset()
	{
		Reset(m_ProbTblOrg);
	}

	private void Reset(List<Prob> tbl)
	{
		// Clears first; a null table leaves the list empty, and each entry is copied into a new
		// Prob so weight changes stay in the working list.
		m_ProbTbl.Clear();

		if (tbl == null)
		{
			return;
		}

		for (int i = 0, count = tbl.Count; i < count; ++i)
		{
			m_ProbTbl.Add(new Prob(tbl[i].id, tbl[i].prob));
		}
	}


	/// <summary>
	/// 配列変換
	/// </summary>
	public Prob[] ToArray()
	{
		return (m_ProbTbl != null) ? m_ProbTbl.ToArray() : null;
	}

	/// <summary>
	/// エントリの情報を取得
	/// </summary>
	public Prob GetParam(T id)
	{
		int index = _Search(id);
		if (index >= 0)
		{
			return m_ProbTbl[index];
		}

		return null;
	}

	/// <summary>
	/// 抽選オブジェクトの設定
	/// </summary>
	public void SetRandom(sysRandom random)
	{
		m_Random = random;
	}

	public void SetRandom(int seed)
	{
		m_Random = new sysRandom();
		m_Random.SetSeed(seed);
	}

	/// <summary>
	/// 現在のキーからtotalを割り出して、各々の確率に展開する
	/// </summary>
	public void ConvertRatio()
	{
		// Divides each weight by the sum: weights 2, 3 and 5 become 0.2, 0.3 and 0.5, and Select's
		// odds stay the same.
		float total = 0.0f;

		for (int i = 0; i < m_ProbTbl.Count; ++i)
		{
			total += m_ProbTbl[i].prob;
		}

		// With a zero or negative sum, every weight is set to 0 instead of dividing.
		if (total <= 0.0f)
		{
			for (int i = 0; i < m_ProbTbl.Count; ++i)
			{
				m_ProbTbl[i].prob = 0.0f;
			}
			return;
		}

		for (int i = 0; i < m_ProbTbl.Count; ++i)
		{
			m_ProbTbl[i].prob = m_ProbTbl[i].prob / total;
		}
	}


	/// <summary>
	/// テーブルに登録されているプロパビリティーを使って抽選する
	/// </summary>
	public T Select()
	{
		if (m_ProbTbl.Count == 0)
		{
			return default(T);
		}

		// A single entry is returned whatever its weight, even 0.
		if (m_ProbTbl.Count == 1)
		{
			return m_ProbTbl[0].id;
		}

		float total = 0.0f;

		for (int i = 0; i < m_ProbTbl.Count; ++i)
		{
			total += m_ProbTbl[i].prob;
		}

		if (total <= 0.0f)
		{
			return default(T);
		}

		// On the sysRandom path, the draw also replaces the shared UnityEngine.Random state with
		// that instance's seed.
		float val = UnityEngine.Mathf.Abs(m_Random != null ? m_Random.Range(0.0f, total) : UnityEngine.Random.Range(0.0f, total));

		// Weights 1 and 3 with val 2.5 leave 1.5 after the first and -1.5 after the second, so the
		// second id is chosen.
		for (int i = 0; i < m_ProbTbl.Count; ++i)
		{
			val -= m_ProbTbl[i].prob;

			if (val <= 0.0f)
			{
				return m_ProbTbl[i].id;
			}
		}

		// Reached only if float rounding leaves val above 0 after the last weight.
		return default(T);
	}

	/// <summary>
	/// エントリの追加
	/// </summary>
	public void Add(T id, float prob)
	{
		// An id already present keeps its entry and weight.
		int index = _Search(id);
		if (index == -1)
		{
			m_ProbTbl.Add(new Prob(id, prob));
		}
	}

	/// <summary>
	/// エントリの排除
	/// </summary>
	public void Remove(T id)
	{
		int index = _Search(id);
		if (index != -1)
		{
			m_ProbTbl.RemoveAt(index);
		}
	}

	/// <summary>
	/// プロパビリティーの設定
	/// </summary>
	public void SetProb(T id, float prob)
	{
		int index = _Search(id);
		if (index >= 0)
		{
			m_ProbTbl[index].prob = prob;
		}
	}

	/// <summary>
	/// プロパビリティーの取得
	/// </summary>
	public float GetProb(T id)
	{
		int index = _Search(id);
		if (index >= 0)
		{
			return m_ProbTbl[index].prob;
		}

		// A missing id reads as weight 0, the same as a present zero-weight entry.
		return 0.0f;
	}

	/// <summary>
	/// プロパビリティーの加算
	/// </summary>
	public void AddProb(T id, float prob)
	{
		int index = _Search(id);
		if (index >= 0)
		{
			m_ProbTbl[index].prob += prob;
			// Clamped so a negative delta can't leave a negative weight.
			if (m_ProbTbl[index].prob < 0f)
			{
				m_ProbTbl[index].prob = 0f;
			}
		}
	}

	/// <summary>
	/// プロパビリティーの乗算
	/// </summary>
	public void MulProb(T id, float rate)
	{
		int index = _Search(id);
		if (index >= 0)
		{
			m_ProbTbl[index].prob *= rate;
			// A negative rate would flip the sign, so the result is clamped to 0.
			if (m_ProbTbl[index].prob < 0f)
			{
				m_ProbTbl[index].prob = 0f;
			}
		}
	}


	/// <summary>
	/// サーチ
	/// </summary>
	private int _Search(T id)
	{
		if (m_CompareFunc == null)
		{
			return -1;
		}

		// Returns the first match in list order.
		for (int i = 0; i < m_ProbTbl.Count; ++i)
		{
			if (m_CompareFunc(m_ProbTbl[i].id, id))
			{
				return i;
			}
		}

		return -1;
	}

}
