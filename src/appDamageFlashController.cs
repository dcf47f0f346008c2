/*
 * Gathers damage-flash requests during a frame and, once per Update, merges them into one red
 * sysFlash request while tracking damage inside a one-second window. Add only queues requests;
 * Update first clears last frame's flags, then sums the queued damage and alpha, and either starts
 * a flash or adds alpha to a running flash whose id is "dmg". IsDamage and IsMaxmumDamage are set
 * by one Update and cleared at the start of the next.
 */
using System.Collections.Generic;
using UnityEngine;

public static class appDamageFlashController
{
    public static bool IsDamage { get { return m_IsDamage; } }
    public static bool IsMaxmumDamage { get { return m_IsMaxmumDamage; } }

    // 適用リクエスト
    static List<sysFlash.RequestParams> m_Requests = new List<sysFlash.RequestParams>();

    static bool m_Enable = true;

    // ダメージ受けているかどうか
    static bool m_IsDamage = false;
    // 上限ダメージを受けたかどうか
    static bool m_IsMaxmumDamage = false;
    // 累積したダメージ
    static float m_AccumlateDamage = 0f;
    // 累積判定する時間
    static float m_AccumlateTime = 1f;
    // ダメージ演出が累積判定するまで経過した時間
    static float m_ElapsedTime = 0f;

    public static void Update()
    {
        // 上限ダメージかどうか判定する演出をリセットする
        if (m_IsMaxmumDamage)
        {
            // Reaching the threshold restarts accumulation, so the next max-damage signal needs
            // another full 5% of life max.
            m_IsMaxmumDamage = false;
            // 累積ダメージをリセット
            m_AccumlateDamage = 0f;
            m_ElapsedTime = 0f;
        }

        // ダメージ受けているかどうか演出の判定をリセットする
        if (m_IsDamage)
        {
            m_IsDamage = false;
        }

        // ダメージ受けているかどうか演出の累積リセット判定用
        m_ElapsedTime += sysTimerManager.DeltaTime;

        // 経過時間累積リセット判定
        if (m_ElapsedTime > m_AccumlateTime)
        {
            // 経過時間リセット
            m_ElapsedTime = 0f;
            // 累積ダメージリセット
            m_AccumlateDamage = 0f;
        }

        // The flag resets and the window timer above still run while disabled.
        if (!m_Enable) return;

        if (0 < m_Requests.Count)
        {
            // The first request becomes the merged one: its alpha grows by the other requests'
            // alphas, while damage is summed from every request's work. For example, works 10 and
            // 20 with alphas 0.2 and 0.4 give damage 30 and alpha 0.6.
            sysFlash.RequestParams p = m_Requests[0];
            float work = (float)p.work;

            for (int i = 1; i < m_Requests.Count; i++)
            {
                work += (float)m_Requests[i].work;

                p.alpha += m_Requests[i].alpha;
            }

            // ダメージ演出有効
            m_IsDamage = true;

            // 最大HPから5%とかフラッシュのダメージ値が大きかった場合
            m_AccumlateDamage += work;
            // For example, life max 1000 gives a threshold of 50, so hits of 30 and then 25 within
            // one window set the flag on the second hit.
            m_IsMaxmumDamage = m_AccumlateDamage >= appTeamManager.localPlayer.GetLifeMax() * 0.05f;

            bool running = sysFlash.IsRunning;
            // If a flash with another id is running, this frame's damage produces no flash.
            if (!running || sysFlash.CurrentId == "dmg")
            {
                if (!running)
                {
                    sysFlash.RequestFlash(p);
                }
                else
                {
                    sysFlash.ReqestAdd(p.alpha);
                }
            }
        }

        m_Requests.Clear();
    }

    // 有効化
    public static void Enable()
    {
        SetEnable(true);
    }
    // 無効化
    public static void Disable()
    {
        SetEnable(false);

        m_IsDamage = false;
        m_IsMaxmumDamage = false;
    }
    // 有効設定
    // @param	value	有効設定
    public static void SetEnable(bool value)
    {
        m_Enable = value;
        m_Requests.Clear();
    }

    // フラッシュのダメージ値を追加
    // @param	dmgValue ダメージ値
    // @param	alphaMax 最大透明度
    public static void Add(float dmgValue, float alphaMax)
    {
        // Damage equal to 5% of life max maps to alphaMax. For example, life max 2000, dmgValue 50
        // and alphaMax 0.8 give a threshold of 100 and an alpha of 0.4.
        float threshold = appTeamManager.localPlayer.GetLifeMax() * 0.05f;
        float alpha = dmgValue / threshold * alphaMax;
        sysFlash.RequestParams p = new sysFlash.RequestParams();
        p.id = "dmg";
        p.alpha = alpha;
        p.color = Color.red;
        p.alphaMax = alphaMax;
        p.time = 0.25f;
        p.work = dmgValue;
        m_Requests.Add(p);
    }
}
