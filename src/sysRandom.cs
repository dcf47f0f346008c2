/// <summary>
/// ランダム
/// 実装をUnity3Dから直接呼ぶかたちに変更
/// </summary>
public class sysRandom
{
    /// <summary>
    /// Xorshift generator over the four 32-bit words in Seed; it keeps its own state and never
    /// touches UnityEngine.Random.
    /// </summary>
    public class Xor128
    {
        /// <summary>
        /// シード構造体
        /// </summary>
        public class Seed
        {
            public uint x = 0;
            public uint y = 0;
            public uint z = 0;
            public uint w = 0;

            public Seed(uint _x, uint _y, uint _z, uint _w)
            {
                this.x = _x;
                this.y = _y;
                this.z = _z;
                this.w = _w;
            }
        }

        private Seed m_Seed;
        private uint m_T = 0;

        /// <summary>
        /// Starts from fixed words, so every default-built instance yields the same sequence.
        /// </summary>
        public Xor128() { this.m_Seed = new Seed(521288629, 123456789, 88675123, 362436069); }

        public Xor128(Seed _seed) { this.m_Seed = _seed; }

        /// <summary>
        /// = XOR
        /// </summary>
        public uint Get()
        {
            // Each call shifts the four words down one place and builds a new w from the old x and
            // w; that w is also the result.
            m_T = m_Seed.x ^ (m_Seed.x << 11);
            m_Seed.x = m_Seed.y;
            m_Seed.y = m_Seed.z;
            m_Seed.z = m_Seed.w;
            m_Seed.w = (m_Seed.w ^ (m_Seed.w >> 19)) ^ (m_T ^ (m_T >> 8));
            return m_Seed.w;
        }

        /// <summary>
        /// 範囲を指定して乱数取得
        /// </summary>
        public int Range(int min, int max)
        {
            uint seed = Get();
            // Gives a value from min to max-1 by remainder; max must exceed min, as equal bounds
            // divide by zero.
            return min + (int)(seed % (max - min));
        }
    }


	///////////////////////////////////////
	// 定義

	public sysRandom()
	{
		this.Fixation = false;

		// newSeed advances the shared global stream, so instances created one after another get
		// different seeds, all following from globalSeed.
		this.SetSeed(newSeed);
	}

	
	///////////////////////////////////////
	// 定義

	// メンバ変数
	private int m_Seed;    //乱数シード格納用

	// ユーザーが直接セットができないようにする
	static int m_GlobalSeed = 0;

	
	///////////////////////////////////////
	// メンバ関数

	/// <summary>
	/// Seedを固定化するフラグ
	/// trueだと、各メソッドを実行してもSeed値が更新されずに保持される
	/// </summary>
	public bool Fixation
	{
		set;
		get;
	}

    /// <summary>
	/// 乱数の複製
	/// 配列などを利用して、同じ値が続くことを防ぐときに利用
	/// </summary>
	/// <param name="rand">複製元の乱数</param>
    public void Duplicate(sysRandom rand)
    {
        // Takes the next draw of rand as this seed, which also advances rand unless its Fixation
        // is set.
        this.m_Seed = rand.Range(int.MinValue, int.MaxValue);
    }

	/// <summary>
	/// 固有シードの設定
	/// </summary>
	public void SetSeed(int seed) { this.m_Seed = seed; }

	/// <summary>
	/// 固有シードの取得
	/// </summary>
	public int GetSeed() { return this.m_Seed; }


	/// <summary>
	/// 乱数取得（整数）
	/// </summary>
	public int Range(int min, int max)
	{
		// 乱数が持っている固有のシードを再現
		UnityEngine.Random.seed = m_Seed;

		int ret = UnityEngine.Random.Range(min, max);

        // Keeps the seed Unity reports after the draw so the next call continues from it; with
        // Fixation true the old seed stays, so the same bounds give the same value again.
        if (this.Fixation == false)
            this.m_Seed = UnityEngine.Random.seed;

		return ret;
	}

	/// <summary>
	/// 乱数取得（浮動小数）
	/// </summary>
	public float Range(float min, float max)
	{
		// 乱数が持っている固有のシードを再現
		UnityEngine.Random.seed = m_Seed;

		float ret = UnityEngine.Random.Range(min, max);

        // Same seed handling as the integer overload.
        if (this.Fixation == false)
            this.m_Seed = UnityEngine.Random.seed;

		return ret;
	}

	
	/// <summary>
	/// グローバルシードの設定
	/// </summary>
	/// <value>The global seed.</value>
	static public int globalSeed
	{
		set
		{
			m_GlobalSeed = value;
		}
		get
		{
			return m_GlobalSeed;
		}
	}

	/// <summary>
	/// 新しい固有シードを作る
	/// </summary>
	/// <value>The new seed.</value>
	static public int newSeed
	{
		// Runs the global stream the way Range runs an instance's seed and leaves
		// UnityEngine.Random reseeded as a side effect.
		get
		{
			// グローバルシードを再現する
			UnityEngine.Random.seed = m_GlobalSeed;

            // 新しい固有シードを取得
			int ret = UnityEngine.Random.Range(int.MinValue, int.MaxValue);

			// グローバルシードを書き戻しておく
			m_GlobalSeed = UnityEngine.Random.seed;

			return ret;
		}
	}

}
