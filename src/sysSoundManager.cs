/*
 * Plays background music, sound effects and voices through AudioSource components that Awake adds
 * to this object: one looping BGM source, 32 SE channels and 8 voice channels. Callers name a
 * sound by key or pass a clip. The Search methods turn keys into SourceInfo entries from the
 * active sysSoundSource. An entry without a clip is loaded from an asset bundle: each BGM track
 * asynchronously, and SE and voices synchronously from the bundles that LoadSe and LoadVoice
 * store. SE and voice playback pick a channel through a selection pass that honours reservations,
 * pauses and each entry's maxPlay limit. BGM volume is the product of entry volume, BGM master
 * volume and a fade rate that Update advances each frame.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// BGM/SEサウンドの管理クラス
/// </summary>
[AddComponentMenu("Scripts/System/Sound/sysSoundManager")]
public class sysSoundManager : sysMonoSingleton<sysSoundManager>
{
    /// <summary>
    /// 定数
    /// </summary>
    static readonly int SE_CHANNEL_N = 32;
    /// <summary>
    /// Size of the voice channel pool. Awake fills m_SourcesVOICE and m_ReserveVOICE to this
    /// length, alongside the 32-entry SE arrays.
    /// </summary>
    static readonly int VOICE_CHANNEL_N = 8;
    /// <summary>
    /// Returned by the channel APIs when no channel is available or the request is rejected. The
    /// string-keyed PlaySE overloads return a literal -1, which equals it, and FreeChannelSE and
    /// StopChannelSE treat it as no channel.
    /// </summary>
    public static readonly int INVALID_CHANNEL = -1;

    #region プロパティ
    /// ソースアクセサ
    public sysSoundSource source { get { return m_SourceUsed; } }
    #endregion

    #region 変数(staticではない)
    /// サウンドソース
    [SerializeField]
    protected sysSoundSource m_Source = null;
    /// 使用しているサウンドソース
    protected sysSoundSource m_SourceUsed = null;

    /// 停止したBGM
    protected AudioSource m_SuspendBGM = null;

    /// マスターボリュームBGM
    [SerializeField]
    protected float m_MasterVolumeBGM = 1.0f;
    /// マスターボリュームSE
    [SerializeField]
    protected float m_MasterVolumeSE = 1.0f;
    /// マスターボリュームVOICE
    [SerializeField]
    protected float m_MasterVolumeVOICE = 1.0f;

    /// フェードフェイズ
    protected FadePhase m_FadePhase = FadePhase.Normal;
    /// フェード経過時間
    protected float m_FadeElapse = 0.0f;

    /// BGMのクリアボリューム
    protected float m_InfoVolumeBGM = 1.0f;

    /// BGM管理用のオーディオソース
    protected AudioSource m_SourceBGM = new AudioSource();

    /// SE管理用のオーディオソース
    protected bool[] m_PauseSE = new bool[SE_CHANNEL_N];
    /// <summary>
    /// Indexed in step with m_PauseSE and m_ReserveSE; the index into these arrays is the channel
    /// number handed back to callers.
    /// </summary>
    protected AudioSource[] m_SourcesSE = new AudioSource[SE_CHANNEL_N];
        
    /// <summary>
    /// Set by ReserveChannelSE and cleared by FreeChannelSE or Reset. Automatic channel selection
    /// never picks a reserved slot, even when it is idle.
    /// </summary>
    protected bool[] m_ReserveSE = new bool[SE_CHANNEL_N];

    /// ボイス管理用のオーディオソース
    protected AudioSource[] m_SourcesVOICE = new AudioSource[VOICE_CHANNEL_N];

    /// <summary>
    /// Read by GetPlayableVOICESourceIndex, which skips any slot flagged here; Awake and Reset
    /// clear it.
    /// </summary>
    protected bool[] m_ReserveVOICE = new bool[VOICE_CHANNEL_N];

    /// フェードタイム
    protected float m_FadeTime = 1.0f;

    /// フェードボリューム率
    protected float m_FadeVolumeRate = 1.0f;

    /// SEバンドル
    protected sysAssetLoader.LoadedInfo m_SeBundle = null;
    /// ボイスバンドル
    protected sysAssetLoader.LoadedInfo m_VoiceBundle = null;
    #endregion

    #region 関数(static)
    /// <summary>
    /// インスタンスはあるか？
    /// </summary>
    public static bool HasInstance()
    {
        // Checks the singleton slot directly rather than going through the instance property.
        return m_Instance != null;
    }
    #endregion

    #region 関数
    /// <summary>
    /// Override of the base scene-load hook; it resets m_Task, the same task object that Update
    /// advances every frame.
    /// </summary>
    public override void OnSceneLoaded(int level)
    {
		// タスク解放して次のシーンに備える
		m_Task.Reset();
    }

    /// <summary>
    /// アプリポーズ関数
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        // Unity calls this with true when the app goes to the background and false when it
        // returns. Only the BGM is suspended and resumed; SE and voice channels are left as they
        // are.
        if (pauseStatus)
        {
            // Goes through the singleton slot rather than this, so nothing happens when no
            // instance is registered.
            if (m_Instance != null)
            {
                m_Instance.Suspend();
            }
        }
        else
        {
            if (m_Instance != null)
            {
                m_Instance.Resume();
            }
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        // BGM
        m_SourceBGM = gameObject.AddComponent<AudioSource>();
        // Only the BGM source loops by default; SE and voice sources get their loop flag on each
        // play call. The AudioSource from the field initializer is replaced here by a component
        // added to this object.
        m_SourceBGM.loop = true;

        // SE
        for (int i = 0; i < m_SourcesSE.Length; i++)
        {
            // Every channel starts unreserved and unpaused, and the array index is the channel
            // number used by all SE methods.
            m_SourcesSE[i] = gameObject.AddComponent<AudioSource>();
            m_ReserveSE[i] = false;
            m_PauseSE[i] = false;
        }

        // VOICE
        for (int i = 0; i < m_SourcesVOICE.Length; i++)
        {
            // Voice channels get the same setup without a pause flag, since voices have no pause
            // API.
            m_SourcesVOICE[i] = gameObject.AddComponent<AudioSource>();
            m_ReserveVOICE[i] = false;
        }
    }

    public override void Initialize()
    {           
        // Runs once. Later calls return before touching the sound source, so a source set through
        // SetSource is not overwritten by a second Initialize.
        if (isInitialized)
        {
            return;
        }

        // After base initialization, the serialized m_Source becomes the active source. Until this
        // or SetSource runs, every Search method returns null.
        base.Initialize();
        // ソースを登録（一旦直接ソースを使用）
        this.m_SourceUsed = m_Source;
    }

    /// <summary>
    /// SEロード
    /// </summary>
    /// <returns></returns>
    public IEnumerator LoadSe()
    {
        // Requests the shared SE bundle with no callback and polls isBusy once per frame. A caller
        // must run this as a coroutine to completion before m_SeBundle is set.
        sysAssetLoader.RequestInfo req_se = sysMonoSingleton<sysAsset>.instance.GetLoader().LoadAssetBundle(
                                                "sounds/se/se_all", null);

	    while (req_se.isBusy)
	    {
		    yield return null;
	    }

        m_SeBundle = req_se.info;
        // m_SeBundle is the bundle LoadSE reads clips from; it is kept until ClearSeBundle unloads
        // it.
        m_SeBundle.dontDestroy = true;

    }

    /// <summary>
    /// ボイスロード
    /// </summary>
    /// <returns></returns>
    public IEnumerator LoadVoice()
    {
        // Same polling pattern as LoadSe, for the bundle LoadVOICE reads from.
        sysAssetLoader.RequestInfo req_voice = sysMonoSingleton<sysAsset>.instance.GetLoader().LoadAssetBundle(
                                                        "sounds/voice/voice_all", null);

	    while (req_voice.isBusy)
	    {
		    yield return null;
	    }

        m_VoiceBundle = req_voice.info;
        m_VoiceBundle.dontDestroy = true;
    }


    /// <summary>
    /// リセット
    /// </summary>    
    public override void Reset()
    {
        // Works on the singleton instance rather than this, and returns quietly when none exists.
        var instance = sysMonoSingleton<sysSoundManager>.instance;
        if (instance == null)
        {
            return;
        }

        // Stops the BGM and every SE and voice channel that has a clip, and clears all reservation
        // and pause flags, so channels handed out by ReserveChannelSE become selectable again.
        // Fade state, master volumes and the suspend marker are left unchanged.
        if (instance.m_SourceBGM != null && instance.m_SourceBGM.clip != null)
        {
		instance.m_SourceBGM.Stop();
        }

        for (int i = 0; i < instance.m_SourcesSE.Length; i++)
        {
            if (instance.m_SourcesSE[i] != null && instance.m_SourcesSE[i].clip != null)
            {
		instance.m_SourcesSE[i].Stop();
            }
            instance.m_ReserveSE[i] = false;
            instance.m_PauseSE[i] = false;
        }

        for (int i = 0; i < instance.m_SourcesVOICE.Length; i++)
        {
            if (instance.m_SourcesVOICE[i] != null && instance.m_SourcesVOICE[i].clip != null)
            {
		instance.m_SourcesVOICE[i].Stop();
            }
            instance.m_ReserveVOICE[i] = false;
        }
    }

    /// <summary>
    /// サスペンド(レジューム用のデータを格納)
    /// </summary>
    public void Suspend()
    {
        // Uses Stop rather than Pause. m_SuspendBGM only remembers that the BGM source was playing
        // and refers to the same object as m_SourceBGM. If the BGM was not playing, nothing is
        // recorded and Resume does nothing.
        if (m_SourceBGM.isPlaying)
        {
            m_SourceBGM.Stop();
            m_SuspendBGM = m_SourceBGM;
        }
    }

    /// <summary>
    /// レジューム(レジューム用のデータから再生する)
    /// </summary>
    public void Resume()
    {
        // Plays the remembered source once and clears the marker, so a second Resume without a
        // Suspend in between has no effect.
        if (m_SuspendBGM != null)
        {
            m_SuspendBGM.Play();
            m_SuspendBGM = null;
        }
    }

    /// <summary>
    /// 毎フレームの状態更新
    /// </summary>
    void Update()
    {
        // タスク更新
        m_Task.Update();
        
        // フェードイン・フェードアウトの経過時間をチェック
        if (m_SourceBGM.isPlaying && m_FadePhase != FadePhase.Normal)
        {
            // Fading advances only while the BGM source is playing, so a fade requested during a
            // load waits until PlayBGMInLoaded starts the track. Example: with m_FadeTime 2 and
            // 0.5 s elapsed, fadeRate is 0.25, giving a volume factor of 0.25 for a fade-in and
            // 0.75 for a fade-out.
            m_FadeElapse += sysTimerManager.DeltaTimeSystem;
            float fadeRate = Mathf.Clamp01(m_FadeElapse / m_FadeTime);

            if (m_FadePhase == FadePhase.Fadein)
            {
                // フェードイン
                m_FadeVolumeRate = fadeRate;
            }
            else if (m_FadePhase == FadePhase.Fadeout)
            {
                // フェードアウト
                m_FadeVolumeRate = 1.0f - fadeRate;
            }

            // フェードボリュームを考慮して更新
            UpdateBGMVolume();

            // フェード完了
            if (fadeRate >= 1.0f)
            {
                // フェードアウトの時は再生終了
                if (m_FadePhase == FadePhase.Fadeout)
                {
                    // A finished fade-out stops the track. The phase then returns to Normal and
                    // m_FadeVolumeRate stays at 0 until the next play call resets it through
                    // ResetFadeBGM.
                    this.StopBGM();
                }
                // 通常状態に
                m_FadePhase = FadePhase.Normal;
            }
        }
    }

    void LateUpdate()
    {

    }

    /// <summary>
    /// SEバンドルをクリアする
    /// </summary>
    public void ClearSeBundle()
    {
        // Unloads the SE bundle with true and forgets it; does nothing when no bundle is stored.
        if (m_SeBundle != null)
        {
            sysMonoSingleton<sysAsset>.instance.GetLoader().Unload(m_SeBundle, true);
            m_SeBundle = null;
        }
    }

    /// <summary>
    /// ボイスバンドルをクリアする
    /// </summary>
    public void ClearVoiceBundle()
    {
        // Voice counterpart of ClearSeBundle.
        if (m_VoiceBundle != null)
        {
            sysMonoSingleton<sysAsset>.instance.GetLoader().Unload(m_VoiceBundle, true);
            m_VoiceBundle = null;
        }
    }

    /// <summary>
    /// SEバンドルは登録済みか
    /// </summary>
    /// <returns></returns>
    public bool IsSeBundle()
    {
        // True only after LoadSe has stored a bundle and ClearSeBundle has not cleared it since.
        return (m_SeBundle != null);
    }

    /// <summary>
    /// ボイスバンドルは登録済みか
    /// </summary>
    /// <returns></returns>
    public bool IsVoiceBundle()
    {
        return (m_VoiceBundle != null);
    }

    /// <summary>
    /// サウンドソースの指定
    /// </summary>
    /// <param name="source"></param>
    public void SetSource(sysSoundSource source)
    {
        // Replaces the active source for every Search method. Only later lookups are affected;
        // sounds already playing keep their clips.
        m_SourceUsed = source;
    }

    /// <summary>
    /// マスターボリュームBGMの設定
    /// </summary>
    /// <param name="volume"></param>
    public void SetMasterVolumeBGM(float volume)
    {
        // If BGM is playing and its clip is found in the plain BGM list, m_InfoVolumeBGM is reset
        // to that entry's volume. Example: a track started with entry volume 0.8 and call volume
        // 0.5 runs at 0.4 times master; after this call m_InfoVolumeBGM is 0.8, so the call volume
        // no longer applies. If the clip is not found, the new master takes effect at the next
        // volume update.
        m_MasterVolumeBGM = volume;

        if (m_SourceBGM != null && m_SourceBGM.isPlaying)
        {
            var infoBGM = this.SearchBGM(m_SourceBGM.clip);
            if (infoBGM != null)
            {
                m_InfoVolumeBGM = infoBGM.volume;
                this.UpdateBGMVolume();
            }
        }
    }

    public float GetMasterVolumeBGM()
    {
        return m_MasterVolumeBGM;
    }

    /// <summary>
    /// BGMのボリュームを更新する(マスター・フェードを考慮)
    /// </summary>
    private void UpdateBGMVolume()
    {
        if (m_SourceBGM != null)
        {
            // Final BGM volume is entry volume × master × fade rate; for example, 0.8 × 0.5 × 0.25
            // gives 0.1. Every write to the BGM source's volume in this class happens here.
            m_SourceBGM.volume = m_InfoVolumeBGM * m_MasterVolumeBGM * m_FadeVolumeRate;
        }
    }

    /// <summary>
    /// マスターボリュームSEの設定
    /// </summary>
    /// <param name="volume"></param>
    public void SetMasterVolumeSE(float volume)
    {
        // Refreshes each playing SE channel to entry volume × master, looking up the clip in the
        // plain SE list. The per-call volume given to PlaySE is not kept, so a channel started at
        // call volume 0.5 goes back to full entry volume. Paused channels report not playing and
        // keep their old volume.
        m_MasterVolumeSE = volume;

        for (int i = 0; i < m_SourcesSE.Length; i++)
        {
            if (m_SourcesSE[i] != null && m_SourcesSE[i].isPlaying)
            {
                var infoBGM = this.SearchSE(m_SourcesSE[i].clip);
                if (infoBGM != null)
                {
                    m_SourcesSE[i].volume = infoBGM.volume * m_MasterVolumeSE;
                }
            }
        }
    }

    public float GetMasterVolumeSE()
    {
        return m_MasterVolumeSE;
    }

    /// <summary>
    /// マスターボリュームVOICEの設定
    /// </summary>
    /// <param name="volume"></param>
    public void SetMasterVolumeVOICE(float volume)
    {
        // Voice counterpart of SetMasterVolumeSE, with the same recomputation that leaves out the
        // per-call factor. Voices started from a bare AudioClip have no entry and keep their old
        // volume.
        m_MasterVolumeVOICE = volume;

        for (int i = 0; i < m_SourcesVOICE.Length; i++)
        {
            if (m_SourcesVOICE[i] != null && m_SourcesVOICE[i].isPlaying)
            {
                var infoBGM = this.SearchVOICE(m_SourcesVOICE[i].clip);
                if (infoBGM != null)
                {
                    m_SourcesVOICE[i].volume = infoBGM.volume * m_MasterVolumeVOICE;
                }
            }
        }
    }

    public float GetMasterVolumeVOICE()
    {
        return m_MasterVolumeVOICE;
    }


    //==========================================================================


    #region BGM
    
    /// <summary>
    /// BGMロード(ファイルから読み込むバージョン)
    /// </summary>
    /// <param name="info"></param>
    public void LoadBGM(sysSoundSource.SourceInfo info, float volume, float fadeTime)
    {
        // A null entry is ignored. If the entry already holds a clip, it plays at once, with a
        // fade-in when fadeTime is positive. Otherwise the bundle named after info.name is loaded
        // asynchronously and the clip info.file is taken from it in the callback.
        if(info == null)
        {
            return;
        }

        // クリップがあれば即再生
        if (info.clip != null)
        {
            if (fadeTime > 0.0f)
            {
                this.FadeinBGM(info, volume, fadeTime);
            }
            else
            {
                this.PlayBGM(info, volume);
            }
            return;
        }

        //---
        if (string.IsNullOrEmpty(info.file))
        {
            return;
        }

        // ロード処理
        sysAsset.Callback callback = new sysAsset.Callback(
                                        (sysAsset.IRequestInfo req, sysError error) =>
                                        {
                                            // Any request other than a sysAssetLoader.RequestInfo
                                            // skips playback but is still unloaded. The clip is
                                            // played at info.volume × volume because the clip
                                            // overloads do not multiply by the entry volume
                                            // themselves.
                                            sysAssetLoader.RequestInfo loadedReq = req as sysAssetLoader.RequestInfo;
                                            if (loadedReq != null)
                                            {
                                                var clip = loadedReq.LoadObject<AudioClip>(info.file);
                                                if (clip != null)
                                                {
                                                    // フェードタイムがあればフェード処理を行う
                                                    if (fadeTime > 0.0f)
                                                    {
                                                        this.FadeinBGM(clip, info.volume * volume, fadeTime);
                                                    }
                                                    else
                                                    {
                                                        // PlayBGMInLoaded keeps any fade phase that was set
                                                        // while the load was pending; PlayBGM would reset
                                                        // it.
                                                        this.PlayBGMInLoaded(clip, info.volume * volume);
                                                    }
                                                }
                                            }
                                            // Unload(false) runs whether or not a clip was found.
                                            req.Unload(false);
                                        });

        sysMonoSingleton<sysAsset>.instance.GetLoader().LoadAssetBundle("sounds/bgm/"+info.name, callback);
        
    }

    /// <summary>
    /// BGM再生（音量調整）
    /// </summary>
    /// <param name="clip"></param>
    /// <param name="volume"></param>
    public void PlayBGM(AudioClip clip, float volume)
    {
        // Null clips are ignored. Any fade in progress is cancelled first. A same-named track that
        // is already playing keeps playing and only its volume changes; otherwise the old track
        // stops and the new one starts.
        if(clip == null)
        {
            return;
        }
        
        // フェードのリセット
        this.ResetFadeBGM();

        AudioSource source = m_SourceBGM;
        // The comparison is by clip name, so two different clip objects with the same name count
        // as the same track.
        if (source.clip != null && source.isPlaying && source.clip.name == clip.name)
        {
            m_InfoVolumeBGM = volume;
            this.UpdateBGMVolume();   // 同じBGMならボリュームのみ設定を変えて抜ける
            return;
        }

        // 違うBGMなら曲が切り替わる
        if (source.isPlaying)
        {
            source.Stop();
        }

        // The volume is stored before Play so the track starts at entry × master, with the fade
        // rate reset to 1 above.
        m_InfoVolumeBGM = volume;
        source.clip = clip;
        this.UpdateBGMVolume();
        source.Play();
    }

    /// <summary>
    /// BGM再生（ロード中に呼ばれる専用）
    /// </summary>
    /// <param name="clip"></param>
    /// <param name="volume"></param>
    public void PlayBGMInLoaded(AudioClip clip, float volume)
    {
        if (clip == null)
        {
            return;
        }

        // フェードのリセットはフェードイン中は行わない
        if (m_FadePhase == FadePhase.Normal)
        {
            this.ResetFadeBGM();
        }

        AudioSource source = m_SourceBGM;
        // A same-named track that is already playing is left untouched, volume included.
        if (source.clip != null && source.isPlaying && source.clip.name == clip.name)
        {            
            return;   // 同じBGMなら抜ける
        }

        // 違うBGMなら曲が切り替わる
        if (source.isPlaying)
        {
            source.Stop();
        }
        
        m_InfoVolumeBGM = volume;
        source.clip = clip;
        this.UpdateBGMVolume();
        source.Play();

        // In safe mode, a full garbage collection follows each newly started track.
        if (appPlayerPrefs.GetSafeMode())
        {
            System.GC.Collect();
        }
    }

    /// <summary>
    /// BGM再生（音量調整）
    /// </summary>
    /// <param name="info"></param>
    /// <param name="volume"></param>
    public void PlayBGM(sysSoundSource.SourceInfo info, float volume)
    {
        // Here the call volume is multiplied by the entry volume. When the entry has no clip,
        // LoadBGM starts an asynchronous load with no fade; the PlayBGM(AudioClip) call below then
        // returns at its null check while info.clip is still null, and playback comes from the
        // load callback.
        if(info == null)
        {
            return;
        }

        if (info.clip == null)
        {
            this.LoadBGM(info, volume, 0.0f);
        }

        this.PlayBGM(info.clip, info.volume * volume);
    }

    /// <summary>
    /// BGM再生（音量指定）
    /// </summary>
    /// <param name="name"></param>
    public void PlayBGM(string name, float volume)
    {
        // An unknown key resolves to null, which PlayBGM(info) ignores without logging, unlike the
        // SE overloads.
        this.PlayBGM(this.SearchBGM(name), volume);
    }

    /// <summary>
    /// BGM再生（音量なし）
    /// </summary>
    /// <param name="name"></param>
    public void PlayBGM(string name)
    {
        this.PlayBGM(this.SearchBGM(name), 1.0f);
    }

    /// <summary>
    /// BGM再生（名前指定でフェードキャンセル付）
    /// </summary>
    /// <param name="name"></param>
    public void PlayBGMCancelFade(string name)
    {
        // Clears the fade phase before PlayBGM so that, on the loading path, PlayBGMInLoaded sees
        // Normal and also resets the fade rate. On the direct path, PlayBGM resets it again.
        this.ResetFadeBGM();
        this.PlayBGM(this.SearchBGM(name), 1.0f);
    }

    /// <summary>
    /// BGM停止
    /// </summary>
    public void StopBGM()
    {
        // The clip stays assigned. A later PlayBGM of the same name starts it again instead of
        // treating it as already playing, because that check also requires isPlaying.
        AudioSource source = m_SourceBGM;
        if (source.isPlaying)
        {
            source.Stop();
        }
    }

    /// <summary>
    /// 指定BGM再生中か
    /// </summary>
    public bool IsPlayBGM(string name)
    {
        // True only when the key's entry has a clip, that exact clip object is on the BGM source,
        // and the source is playing. A track started from a clip loaded in LoadBGM's callback
        // counts only if the same object is also stored in info.clip.
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }

        sysSoundSource.SourceInfo info = this.SearchBGM(name);
        if (info != null && info.clip != null && m_SourceBGM.clip == info.clip)
        {
            // 再生中かどうか
            return m_SourceBGM.isPlaying;
        }

        return false;
    }

    /// <summary>
    /// フェードアウト開始
    /// </summary>
    /// <param name="fadeTime"></param>
    public void FadeoutBGM(float fadeTime)
    {
        // A fade-out starts when the track is playing with no fade active, or when nothing is
        // playing but the asset system is busy, which is taken as a BGM load in progress. A
        // running fade-in blocks it: calling this mid fade-in leaves the fade-in running.
        bool isStart = false;

        if (m_SourceBGM.isPlaying && m_FadePhase == FadePhase.Normal)
        {
            isStart = true;
        }
        else if(m_SourceBGM.isPlaying == false && sysMonoSingleton<sysAsset>.instance.IsBusy())
        {
            // ロード中
            isStart = true;
        }

        if (isStart)
        {
            m_FadePhase = FadePhase.Fadeout;
            m_FadeTime = fadeTime;
            m_FadeElapse = 0.0f;
            // Elapsed time restarts from 0 and the rate from 1, so the fade runs the full fadeTime
            // from full volume down to silence.
            m_FadeVolumeRate = 1.0f;
        }
    }

    private void _StartFadeinBGM(float fadeTime)
    {
        // Same start conditions as FadeoutBGM. Callers run a play method first, and PlayBGM resets
        // the phase to Normal, so a track it has just started always qualifies.
        bool isStart = false;

        if (m_SourceBGM.isPlaying && m_FadePhase == FadePhase.Normal)
        {
            isStart = true;
        }
        else if (m_SourceBGM.isPlaying == false && sysMonoSingleton<sysAsset>.instance.IsBusy())
        {
            // ロード中
            isStart = true;
        }

        if (isStart)
        {
            m_FadePhase = FadePhase.Fadein;
            m_FadeTime = fadeTime;
            m_FadeElapse = 0.0f;
            // The rate drops to 0, but the volume is written on the next Update, or right away by
            // PlayBGMInLoaded on the loading path.
            m_FadeVolumeRate = 0.0f;
        }
    }

    /// <summary>
    /// フェードイン開始(再生開始)
    /// </summary>
    /// <param name="clip"></param>
    /// <param name="volume"></param>
    public void FadeinBGM(AudioClip clip, float volume, float fadeTime)
    {
        // Playback starts before the fade; the other order would let PlayBGM's ResetFadeBGM cancel
        // the fade just set.
        this.PlayBGM(clip, volume);
        this._StartFadeinBGM(fadeTime);
    }

    /// <summary>
    /// フェードイン開始(再生開始)
    /// </summary>
    /// <param name="info"></param>
    /// <param name="volume"></param>
    public void FadeinBGM(sysSoundSource.SourceInfo info, float volume, float fadeTime)
    {
        this.PlayBGM(info, volume);
        this._StartFadeinBGM(fadeTime);
    }

    /// <summary>
    /// フェードイン開始(再生開始)
    /// </summary>
    /// <param name="info"></param>
    /// <param name="fadeTime"></param>
    public void FadeinBGM(sysSoundSource.SourceInfo info, float fadeTime)
    {
        this.FadeinBGM(info, 1.0f, fadeTime);
    }

    /// <summary>
    /// フェードイン開始(再生開始)
    /// </summary>
    /// <param name="name"></param>
    /// <param name="volume"></param>
    public void FadeinBGM(string name, float volume, float fadeTime)
    {
        // A key that resolves to nothing plays nothing. The fade then starts only if a track is
        // already playing with no fade active, and that track fades in from silence.
        this.PlayBGM(name, volume);
        this._StartFadeinBGM(fadeTime);
    }

    /// <summary>
    /// フェードイン開始(再生開始)
    /// </summary>
    /// <param name="name"></param>
    /// <param name="fadeTime"></param>
    public void FadeinBGM(string name, float fadeTime)
    {
        this.FadeinBGM(name, 1.0f, fadeTime);
    }

    /// <summary>
    /// Called by PlayBGM, by PlayBGMCancelFade, and by PlayBGMInLoaded when no fade is active.
    /// m_FadeElapse is left as is because each fade start resets it.
    /// </summary>
    private void ResetFadeBGM()
    {
        m_FadePhase = FadePhase.Normal;
        m_FadeVolumeRate = 1.0f;
    }

    /// <summary>
    /// フェードアウト中かどうか
    /// </summary>
    /// <returns></returns>
    public bool IsFadeoutBGM()
    {
        // False once a finished fade-out has stopped the track, and false for a fade-out still
        // waiting on a load.
        return m_SourceBGM.isPlaying && m_FadePhase == FadePhase.Fadeout;
    }

    #endregion

    #region SE
    /// <summary>
    /// 再生予約されているサウンドチャンネルを取得する。
    /// </summary>
    /// <returns></returns>
    public int ReserveChannelSE()
    {
        // Reserves the lowest free slot and returns its index, or INVALID_CHANNEL when all 32 are
        // reserved. It does not check whether the slot is playing; it only hides the slot from
        // automatic selection.
        for (int i = 0; i < this.m_ReserveSE.Length; i++)
        {
            if (this.m_ReserveSE[i] == false)
            {
                this.m_ReserveSE[i] = true;
                return i;
            }
        }

        return INVALID_CHANNEL;
    }

    /// <summary>
    /// 予約されている指定のサウンドチャンネルを解放する。
    /// </summary>
    /// <param name="channel"></param>
    public void FreeChannelSE(int channel)
    {
        // INVALID_CHANNEL and indices at or past the array length are ignored.
        if (channel != INVALID_CHANNEL && channel < this.m_ReserveSE.Length)
        {
            this.m_ReserveSE[channel] = false;
        }
    }

    /// <summary>
    /// 即時で再生せずにロードする
    /// </summary>
    /// <param name="info"></param>
    /// <param name="pos"></param>
    /// <param name="volume"></param>
    /// <param name="pitch"></param>
    /// <param name="pan"></param>
    /// <param name="loop"></param>
    /// <returns></returns>
    public int LoadSE(sysSoundSource.SourceInfo info, Vector3 pos, float volume, float pitch, float pan, bool loop)
    {
        // Plays an entry whose clip must come from the SE bundle. info.cache is tried first;
        // otherwise info.file is read synchronously from m_SeBundle and stored in info.cache, so
        // later calls skip the load. Returns the channel used, or INVALID_CHANNEL for a null
        // entry, a missing file name, a failed load or no available channel.
        if (info == null)
        {
            return INVALID_CHANNEL;
        }

        // PlaySE only comes back here when the clip is null, and this branch needs a non-null
        // clip, so the two methods never call each other in a loop.
        if (info.clip != null)
        {
            // クリップがあれば即再生
            return this.PlaySE(info, pos, volume, pitch, pan, loop);
        }

        if (string.IsNullOrEmpty(info.file))
        {
            return INVALID_CHANNEL;
        }

        // ロード読み込み
        AudioClip clip = info.cache;
        if (clip == null)
        {
            clip = sysMonoSingleton<sysAsset>.instance.GetLoader().LoadObject<AudioClip>(m_SeBundle, info.file);
        }

        if (clip != null)
        {
            if (info.cache == null)
            {
                info.cache = clip;
            }

            // サウンドチャンネルの取得
            int index = this.GetPlayableSESourceIndex(info, clip, pos);
            if (index == INVALID_CHANNEL || index >= m_SourcesSE.Length)
            {
                return INVALID_CHANNEL;
            }

            AudioSource source = m_SourcesSE[index];

            // The chosen channel may still be sounding: either an older copy of this clip that
            // reached maxPlay, or the same channel reused under ableSameChannel. It is stopped
            // before being reconfigured.
            if (source.isPlaying)
            {
                source.Stop();
            }
            
            source.transform.position = pos;
            source.pitch = pitch;
            source.panStereo = pan;
            source.clip = clip;
            source.loop = loop;
            // Volume is entry × SE master × call volume, for example 0.8 × 0.5 × 0.5 = 0.2. The
            // pause flag is not cleared here, but selection skips paused channels, so the chosen
            // one is never flagged.
            source.volume = info.volume * m_MasterVolumeSE * volume;
            source.Play();

            return index;
        }

        return INVALID_CHANNEL;
    }

    /// <summary>
    /// Plays an entry that already has a clip on the selected channel and returns that channel, so
    /// the caller can pause, stop or query it later.
    /// </summary>
    public int PlaySE(sysSoundSource.SourceInfo info, Vector3 pos, float volume, float pitch, float pan, bool loop)
    {
        if (info == null)
        {
            return INVALID_CHANNEL;
        }

        if (info.clip == null)
        {
            // クリップがなければロード処理
            return this.LoadSE(info, pos, volume, pitch, pan, loop);
        }

        // サウンドチャンネルの取得
        int index = this.GetPlayableSESourceIndex(info, info.clip, pos);
        if (index == INVALID_CHANNEL || index >= m_SourcesSE.Length)
        {
            return INVALID_CHANNEL;
        }

        if (index < m_SourcesSE.Length)
        {
            AudioSource source = m_SourcesSE[index];
            if (source.isPlaying)
            {
                source.Stop();
            }

            source.transform.position = pos;
            source.pitch = pitch;
            source.panStereo = pan;
            source.clip = info.clip;
            source.loop = loop;
            source.volume = info.volume * m_MasterVolumeSE * volume;
            source.Play();
            // Marks the channel as not paused for IsPauseSE and for later selection.
            m_PauseSE[index] = false;

            return index;
        }

        return index;
    }

    /// <summary>
    /// SEを再生（デフォルト値パラメータバージョン）
    /// </summary>
    /// <param name="name"></param>
    public int PlaySE(string name, bool loop)
    {
        // Each string overload resolves the key and fills in defaults: origin position, pitch 1,
        // pan 0, volume 1 unless given, no loop unless given. An unknown key logs an error and
        // returns -1.
        var info = this.SearchSE(name);
        if (info != null)
        {
            return this.PlaySE(info, Vector3.zero, 1.0f, 1.0f, 0.0f, loop);
        }

        sysDebugMenu.LogError("Sound source が見つかりません > " + name, false);
        return -1;
    }

    public int PlaySE(string name, float volume)
    {
        var info = this.SearchSE(name);
        if (info != null)
        {
            return this.PlaySE(info, Vector3.zero, volume, 1.0f, 0.0f, false);
        }

        sysDebugMenu.LogError("Sound source が見つかりません > " + name, false);
        return -1;
    }

    public int PlaySE(string name, float volume, float pitch)
    {
        var info = this.SearchSE(name);
        if (info != null)
        {
            return this.PlaySE(info, Vector3.zero, volume, pitch, 0.0f, false);
        }

        sysDebugMenu.LogError("Sound source が見つかりません > " + name, false);
        return -1;
    }

    public int PlaySE(string name, float volume, bool loop)
    {
        var info = this.SearchSE(name);
        if (info != null)
        {
            return this.PlaySE(info, Vector3.zero, volume, 1.0f, 0.0f, loop);
        }

        sysDebugMenu.LogError("Sound source が見つかりません > " + name, false);
        return -1;
    }

    public int PlaySE(string name)
    {
        var info = this.SearchSE(name);
        if (info != null)
        {            
            return this.PlaySE(info, Vector3.zero, 1.0f, 1.0f, 0.0f, false);
        }

        sysDebugMenu.LogError("Sound source が見つかりません > " + name, false);
        return -1;
    }

    /// <summary>
    /// すべての効果音を止める
    /// </summary>
    public void StopAllSE()
    {
        // Stops playing channels but leaves reservation and pause flags alone. Unity reports a
        // paused source as not playing, so a paused channel is skipped and stays paused.
        for (int i = 0; i < m_SourcesSE.Length; i++)
        {
            if (m_SourcesSE[i].isPlaying)
            {
                m_SourcesSE[i].Stop();
            }
        }
    }

    /// <summary>
    /// 指定SEのすべてのチャンネルを停止する
    /// </summary>
    /// <param name="name"></param>
    public void StopSE(string name)
    {
        // Null or empty names are ignored, and unknown keys do nothing.
        if (name == null || name.Length == 0)
        {
            return;
        }

        var info = this.SearchSE(name);
        if (info != null)
        {
            // The key is looked up with an "SE_" prefix against the clip name, and every
            // matching channel is stopped.
            int index = this.GetSESourceIndex(info.key);
            // Each pass stops the first playing match, which then reports not playing, so the next
            // search moves on. The loop ends once no channel plays a clip with that name.
            while (index != INVALID_CHANNEL)
            {
                this.StopChannelSE(index);
                index = this.GetSESourceIndex(info.key);
            }
        }
    }

    /// <summary>
    /// 指定チャンネルのSEを止める
    /// </summary>
    /// <param name="channel"></param>
    public void StopChannelSE(int channel)
    {
        // Negative channels, including INVALID_CHANNEL, and indices past the pool are ignored. The
        // clip stays assigned to the source.
        if (channel < 0)
        {
            return;
        }

        if (channel < m_SourcesSE.Length)
        {
            // 存在するスロットなら
            AudioSource source = m_SourcesSE[channel];
            if (source.isPlaying)
            {
                source.Stop();
            }
        }
    }

    public void StopChannelSE(int channel, string name)
    {
        // Stops the channel only if it still holds the key's clip, as judged by IsSameAudioClip. A
        // caller holding an old channel number therefore cannot stop a different sound that has
        // since taken that channel.
        if (channel < 0 || m_SourcesSE.Length <= channel)
        {
            return;
        }

        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        var source = m_SourcesSE[channel];
        if (source != null)
        {
            var info = this.SearchSE(name);
            if (info != null && info.IsSameAudioClip(source))
            {
                // 止める
                source.Stop();
            }         
        }
    }

    /// <summary>
    /// 指定者SE再生中か
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool IsPlaySE(string name)
    {
        // Matches by clip object against playing channels, using info.clip or else info.cache. An
        // entry that has never been loaded has neither and reports false.
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }

        sysSoundSource.SourceInfo info = this.SearchSE(name);
        if (info != null && (info.clip != null || info.cache != null))
        {  
            // 再生ソースが存在するかどうか
            if (this.GetSESourceIndex(info.clip != null ? info.clip : info.cache) != INVALID_CHANNEL)
            {
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Scans all SE channels, skipping reserved and paused ones. An idle channel is remembered, but
    /// the scan continues, so the last idle channel wins unless a playing copy of the same clip
    /// ends the scan early. When the number of copies reaches maxPlay, the longest-playing copy is
    /// returned for reuse; with ableSameChannel, the first playing copy under that limit is
    /// returned instead. Returns INVALID_CHANNEL for a null entry or when every usable channel
    /// plays other clips.
    /// </summary>
    private int GetPlayableSESourceIndex(sysSoundSource.SourceInfo info, AudioClip clip, Vector3 pos)
    {
        int index = INVALID_CHANNEL;

        if (info != null)
        {
            // Example: maxPlay 2, with channels 3 and 7 playing this clip at 1.2 s and 0.4 s and
            // channel 10 idle. Channel 3 counts 1 and is recorded; channel 7 counts 2 and reaches
            // the limit, so channel 3 is returned and idle channel 10 is never reached.
            var maxPlay = info.maxPlay;
            var playing = 0;
            float playTime = 0.0f;
            int playIndex = INVALID_CHANNEL;

            // すでに再生されているものにあらたに再生できるかどうかを判定
            for (int i = 0; i < m_SourcesSE.Length; i++)
            {
                // 全登録SE枠を調査する
                if (m_ReserveSE[i])
                {
                    // 予約済みのSlotは空いていても空きとして判定しない。
                    continue;
                }

                // ポーズ中は停止中とは判定しない
                if (m_PauseSE[i])
                {
                    continue;
                }
                
                AudioSource source = m_SourcesSE[i];
                
                if (source != null && source.isPlaying)
                {
                    // 鳴っているなら調査対象
                    if (source.clip == clip)
                    {
                        // クリップが同じなら再生数を数える            
                        playing++;

                        // 再生時間が長い物を記録しておく
                        if (playIndex == INVALID_CHANNEL || playTime < source.time)
                        {
                            // Because the comparison is strict, the earlier channel is kept when
                            // two copies have equal play times.
                            playTime = source.time;
                            playIndex = i;
                        }

                        // 規定値以上の数が同じクリップが再生されているかどうか判定
                        if (playing >= maxPlay)
                        {
                            // playIndex holds the first matching channel unless a later match
                            // has played longer.
                            index = playIndex;     // もっとも再生時間の長い物を止める
                            break;
                        }

                        // 同じチャンネル再生可能なら再生する
                        if (info.ableSameChannel)
                        {
                            // The returned channel is the one already playing this clip, so the
                            // caller stops it and restarts the sound there.
                            index = i;      // 待機中のチャンネルに設定
                            break;
                        }
                    }
                }
                else
                {
                    // 止まったのを見つけたら今回はそれを採用    
                    index = i;                        
                }
            }
        }

        return index;
    }

    /// <summary>
    /// Clip-object match used by IsPlaySE; returns the lowest-numbered playing channel holding that
    /// clip.
    /// </summary>
    private int GetSESourceIndex(AudioClip clip)
    {
        for (int i = 0; i < m_SourcesSE.Length; i++)
        {
            AudioSource source = m_SourcesSE[i];
            if (source != null && source.isPlaying)
            {
                if (source.clip != null && source.clip == clip)
                {
                    return i;
                }
            }
        }

        return INVALID_CHANNEL;
    }

    /// <summary>
    /// サウンドソースが再生中のチャンネルを取得する
    /// </summary>
    /// <param name="clipname"></param>
    /// <returns></returns>
    private int GetSESourceIndex(string clipname)
    {
        // Matches by clip name with an SE_ prefix: a key k only finds clips named SE_k. Clips
        // named otherwise are not found by StopSE even while playing.
        string name = "SE_" + clipname;

        for (int i = 0; i < m_SourcesSE.Length; i++)
        {
            AudioSource source = m_SourcesSE[i];
            if (source != null && source.isPlaying)
            {
                if (source.clip != null && source.clip.name == name)
                {
                    return i;
                }
            }
        }

        return INVALID_CHANNEL;
    }

    /// <summary>
    /// 指定のチャンネルで再生中のSEか
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool IsPlayingSE(int channel, string name)
    {
        // True only when the channel is in range, holds the key's clip according to
        // IsSameAudioClip, and is playing. A paused channel reports false here and true in
        // IsPauseSE.
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }

        if (0 <= channel && channel < m_SourcesSE.Length)
        {
            var source = m_SourcesSE[channel];
            if (source != null)
            {
                var info = this.SearchSE(name);
                if (info != null && info.IsSameAudioClip(source))
                {
                    return source.isPlaying;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 指定のチャンネルでポーズ中のSEか
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool IsPauseSE(int channel, string name)
    {
        // Reads the pause flag for a channel still holding the key's clip. PauseSE sets the flag;
        // ResumeSE, PlaySE and Reset clear it.
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }

        if (0 <= channel && channel < m_SourcesSE.Length)
        {
            var source = m_SourcesSE[channel];
            if (source != null)
            {
                var info = this.SearchSE(name);
                if (info != null && info.IsSameAudioClip(source))
                {
                    return this.m_PauseSE[channel];
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Pauses only when the channel still holds the key's clip. The flag keeps the selection pass
    /// from handing the paused channel to another sound.
    /// </summary>
    public void PauseSE(int channel, string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        if (0 <= channel && channel < m_SourcesSE.Length)
        {
            var source = m_SourcesSE[channel];
            if (source != null)
            {
                var info = this.SearchSE(name);
                if (info != null && info.IsSameAudioClip(source))
                {
                    source.Pause();
                    this.m_PauseSE[channel] = true;
                }
            }
        }
    }

    /// <summary>
    /// Unpauses the channel and clears its flag under the same clip check, making it eligible for
    /// selection again.
    /// </summary>
    public void ResumeSE(int channel, string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        if (0 <= channel && channel < m_SourcesSE.Length)
        {
            var source = m_SourcesSE[channel];
            if (source != null)
            {
                var info = this.SearchSE(name);
                if (info != null && info.IsSameAudioClip(source))
                {
                    source.UnPause();
                    this.m_PauseSE[channel] = false;
                }
            }
        }
    }
    #endregion

    #region VOICE

    /// <summary>
    /// 即時で再生せずにロードする
    /// </summary>
    /// <param name="info"></param>
    /// <param name="pos"></param>
    /// <param name="volume"></param>
    /// <param name="pitch"></param>
    /// <param name="pan"></param>
    /// <param name="loop"></param>
    public void LoadVOICE(sysSoundSource.SourceInfo info, Vector3 pos, float volume, float pitch, float pan, bool loop)
    {
        // Voice counterpart of LoadSE: uses info.cache or reads info.file from m_VoiceBundle
        // synchronously, caches the clip, and plays it on a selected voice channel. Nothing is
        // returned, so callers cannot address the channel afterwards.
        if (info == null)
        {
            return;
        }

        if (info.clip != null)
        {
            // クリップがあれば即再生
            this.PlayVOICE(info, pos, volume, pitch, pan, loop);
            return;
        }
        
        if (string.IsNullOrEmpty(info.file))
        {
            return;
        }

        // ロード読み込み
        AudioClip clip = info.cache;
        if (clip == null)
        {
            clip = sysMonoSingleton<sysAsset>.instance.GetLoader().LoadObject<AudioClip>(m_VoiceBundle, info.file);
        }

        if (clip != null)
        {
            if (info.cache == null)
            {
                info.cache = clip;
            }

            // サウンドチャンネルの取得
            int index = this.GetPlayableVOICESourceIndex(info, clip, pos);
            if (index == INVALID_CHANNEL || index >= m_SourcesVOICE.Length)
            {
                return;
            }

            AudioSource source = m_SourcesVOICE[index];

            if (source.isPlaying)
            {
                source.Stop();
            }
            
            source.transform.position = pos;
            source.pitch = pitch;
            source.panStereo = pan;
            source.clip = clip;
            source.loop = loop;
            // Volume is entry × voice master × call volume.
            source.volume = info.volume * m_MasterVolumeVOICE * volume;
            source.Play();
        }
    }

    /// <summary>
    /// Plays an entry that has a clip, or hands an entry without one to LoadVOICE.
    /// </summary>
    public void PlayVOICE(sysSoundSource.SourceInfo info, Vector3 pos, float volume, float pitch, float pan, bool loop)
    {
        if (info == null)
        {
            return;
        }

        if (info.clip == null)
        {
            // クリップがなければロード処理
            this.LoadVOICE(info, pos, volume, pitch, pan, loop);
            return;
        }

        int index = this.GetPlayableVOICESourceIndex(info, info.clip, pos);
        if (index == INVALID_CHANNEL || index >= m_SourcesVOICE.Length)
        {
            return;
        }
        
        if (index < m_SourcesVOICE.Length)
        {
            AudioSource source = m_SourcesVOICE[index];
            if (source.isPlaying)
            {
                source.Stop();
            }

            source.transform.position = pos;
            source.pitch = pitch;
            source.panStereo = pan;
            source.clip = info.clip;
            source.loop = loop;
            source.volume = info.volume * m_MasterVolumeVOICE * volume;
            source.Play();
        }
    }

    /// <summary>
    /// 指定の音声ファイルを再生する。
    /// </summary>
    /// <param name="clip"></param>
    public void PlayVOICE(AudioClip clip, Vector3 pos, float volume, float pitch, float pan, bool loop)
    {
        if (clip == null)
        {
            return;
        }

        // With no entry, selection allows up to 8 copies of this clip and never reuses a playing
        // copy before that limit. The volume below leaves out the entry factor.
        int index = this.GetPlayableVOICESourceIndex(null, clip, pos);
        if (index == INVALID_CHANNEL || index >= m_SourcesVOICE.Length)
        {
            return;
        }
        
        if (index < m_SourcesVOICE.Length)
        {
            AudioSource source = m_SourcesVOICE[index];
            if (source.isPlaying)
            {
                source.Stop();
            }

            source.transform.position = pos;
            source.pitch = pitch;
            source.panStereo = pan;
            source.clip = clip;
            source.loop = loop;
            source.volume = m_MasterVolumeVOICE * volume;
            source.Play();
        }
    }

    public void PlayVOICE(string name, float volume)
    {
        // Empty names are ignored silently; unknown keys log an error and play nothing.
        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        var info = this.SearchVOICE(name);
        if (info != null)
        {
            this.PlayVOICE(info, Vector3.zero, volume, 1.0f, 0.0f, false);
        }
        else
        {
            sysDebugMenu.LogError("Sound source が見つかりません > " + name, false);
        }
    }

    /// <summary>
    /// ボイスを再生（デフォルト値パラメータバージョン）
    /// </summary>
    /// <param name="name"></param>
    public void PlayVOICE(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        
        var info = this.SearchVOICE(name);
        if (info != null)
        {            
            this.PlayVOICE(info, Vector3.zero, 1.0f, 1.0f, 0.0f, false);
        }
        else
        {
            sysDebugMenu.LogError("Sound source が見つかりません > " + name, false);
        }
    }

    public void PlayVOICE(AudioClip clip, float volume)
    {
        this.PlayVOICE(clip, Vector3.zero, volume, 1.0f, 0.0f, false);
    }
    public void PlayVOICE(AudioClip clip)
    {
        this.PlayVOICE(clip, Vector3.zero, 1.0f, 1.0f, 0.0f, false);
    }

    /// <summary>
    /// すべてのボイスを止める
    /// </summary>
    public void StopAllVOICE()
    {
        // Stops playing voice channels. Clips stay assigned, unlike in StopVOICE.
        for (int i = 0; i < m_SourcesVOICE.Length; i++)
        {
            if (m_SourcesVOICE[i].isPlaying)
            {
                m_SourcesVOICE[i].Stop();
            }
        }
    }

    /// <summary>
    /// 指定ボイスをすべて止める
    /// </summary>
    /// <param name="clip"></param>
    public void StopVOICE(AudioClip clip)
    {
        // Stops every voice channel holding this clip, playing or not, and clears its clip, so the
        // channel no longer matches the clip in later selection passes.
        if (clip == null)
        {
            return;
        }

        for (int i = 0; i < m_SourcesVOICE.Length; i++)
        {
            AudioSource source = m_SourcesVOICE[i];
            if (source.clip == clip)
            {
                source.Stop();
                source.clip = null;
            }
        }
    }

    /// <summary>
    /// 再生可能なボイス用のオーディオソースインデックスを取得する
    /// </summary>
    /// <param name="info"></param>
    /// <param name="clip"></param>
    /// <param name="pos"></param>
    /// <returns></returns>
    private int GetPlayableVOICESourceIndex(sysSoundSource.SourceInfo info, AudioClip clip, Vector3 pos)
    {
        // Same selection rules as the SE version, except that there are no pause flags to consult,
        // and a null entry falls back to a limit of 8 same-clip copies with no same-channel reuse.
        int index = INVALID_CHANNEL;
        int chMax = m_SourcesVOICE.Length;
        bool chEnable = false;

        if (info != null)
        {
            // Example: maxPlay 1 makes the first playing copy of the clip hit the limit at once,
            // so that channel is stopped and reused for the new voice.
            chMax = info.maxPlay;
            chEnable = info.ableSameChannel;
        }

        int chActive = 0;
        float chTime = 0.0f;
        int chMaxActiveIndex = INVALID_CHANNEL;

        // すでに再生されているものにあらたに再生できるかどうかを判定
        for (int i = 0; i < m_SourcesVOICE.Length; i++)
        {
            // 全登録ボイス枠を調査する
            if (m_ReserveVOICE[i])
            {
                // 予約済みのSlotは空いていても空きとして判定しない。
                continue;
            }

            AudioSource source = m_SourcesVOICE[i];
            if (source.isPlaying)
            {
                // 鳴っているなら調査対象
                if (source.clip == clip)
                {
                    // クリップが同じなら再生数を数える            
                    chActive++;

                    // 再生時間が長い物を記録しておく
                    if (chMaxActiveIndex == INVALID_CHANNEL || chTime < source.time)
                    {
                        chTime = source.time;
                        chMaxActiveIndex = i;
                    }

                    // 規定値以上の数が同じクリップが再生されているかどうか判定
                    if (chActive >= chMax)
                    {
                        // chMaxActiveIndex holds the first matching channel unless a later match
                        // has played longer.
                        index = chMaxActiveIndex;     // もっとも再生時間の長い物を止める
                        break;
                    }

                    // 同じチャンネル再生可能なら再生する
                    if (chEnable)
                    {
                        index = i;      // 待機中のチャンネルに設定
                        break;
                    }
                }
            }
            else
            {
                // 止まったのを見つけたら今回はそれを採用    
                index = i;                        
            }
        }

        return index;
    }

    #endregion

    #region SearchBGM/SE/VOICE
    /// <summary>
    /// Clip lookups search only the plain BGM list, never TBL_BGM. SetMasterVolumeBGM uses this to
    /// recover the playing track's entry volume.
    /// </summary>
    private sysSoundSource.SourceInfo SearchBGM(AudioClip clip)
    {
        if (clip == null)
        {
            return null;
        }

        if (m_SourceUsed != null)
        {            
            return m_SourceUsed.SearchClip(m_SourceUsed.BGM, clip);
        }

        return null;
    }

    /// <summary>
    /// Key lookups use TBL_BGM when it exists and fall back to the BGM list. An empty key or no
    /// active source gives null.
    /// </summary>
    public sysSoundSource.SourceInfo SearchBGM(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return null;
        }

        if (m_SourceUsed != null)
        {
            if (m_SourceUsed.TBL_BGM == null)
            {
                return m_SourceUsed.SearchClip(m_SourceUsed.BGM, key);
            }
            else
            {
                return m_SourceUsed.SearchClip(m_SourceUsed.TBL_BGM, key);
            }
        }

        return null;
    }

    public sysSoundSource.SourceInfo SearchSE(AudioClip clip)
    {
        if (clip == null)
        {
            return null;
        }

        if (m_SourceUsed != null)
        {
            return m_SourceUsed.SearchClip(m_SourceUsed.SE, clip);
        }

        return null;
    }

    /// <summary>
    /// Same table-first rule as SearchBGM(string). Every SE play, stop, pause and query by name
    /// goes through here.
    /// </summary>
    public sysSoundSource.SourceInfo SearchSE(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return null;
        }

        if (m_SourceUsed != null)
        {
            if (m_SourceUsed.TBL_SE == null)
            {
                return m_SourceUsed.SearchClip(m_SourceUsed.SE, key);
            }
            else
            {
                return m_SourceUsed.SearchClip(m_SourceUsed.TBL_SE, key);
            }
        }

        return null;
    }

    public sysSoundSource.SourceInfo SearchVOICE(AudioClip clip)
    {
        if (clip == null)
        {
            return null;
        }

        if (m_SourceUsed != null)
        {            
            return m_SourceUsed.SearchClip(m_SourceUsed.VOICE, clip);
        }

        return null;
    }

    /// <summary>
    /// Same table-first rule for voices.
    /// </summary>
    public sysSoundSource.SourceInfo SearchVOICE(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return null;
        }

        if (m_SourceUsed != null)
        {
            if (m_SourceUsed.TBL_VOICE == null)
            {
                return m_SourceUsed.SearchClip(m_SourceUsed.VOICE, key);
            }
            else
            {
                return m_SourceUsed.SearchClip(m_SourceUsed.TBL_VOICE, key);
            }
        }

        return null;
    }
    #endregion

    #endregion

    #region 内部使用クラス/enum

    /// <summary>
    /// フェードフェイズ
    /// </summary>
    protected enum FadePhase
    {
        /// <summary>
        /// Normal means no fade. Update only advances time in the other two phases, and only while
        /// the BGM plays.
        /// </summary>
        Normal,     /// 通常
        Fadeout,    /// フェードアウト
        Fadein,     /// フェードイン
    }

    #endregion

    #region ゲッター
    /// <summary>
    /// Exposes the BGM AudioSource itself, so any outside change to its volume is overwritten at
    /// the next UpdateBGMVolume.
    /// </summary>
    public AudioSource GetSourceBGM { get { return m_SourceBGM; } }
    #endregion
}
