//--------------------------------------------------------------------------
// ボスの召喚アクション用ステート.
//--------------------------------------------------------------------------
//[Header]
//[Source]
//--------------------------------------------------------------------------
// Include.
//--------------------------------------------------------------------------
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クラス.
/// </summary>
public class appBossAction_ZakoSummon : appBossAction_ChargeAttack
{
    #region クラス
    /// <summary>
    /// 召喚用キャラパラメータクラス.
    /// </summary>
    private class SummonParam
    {
        /// <summary>
        /// Character id of the source enemy, passed to Summon.
        /// </summary>
        public string id = string.Empty;
        /// <summary>
        /// Level of the source enemy, passed to Summon.
        /// </summary>
        public int level = 0;
        /// <summary>
        /// Gambit of the source element, copied into the spawned character.
        /// </summary>
        public appGambit gambit = null;
        /// <summary>
        /// Full option mask of the source, set on the spawned character.
        /// </summary>
        public int option = 0;
        /// <summary>
        /// Set only for the first summon that claims a given source element's drops. Otherwise it
        /// stays null.
        /// </summary>
        public appObjectData.DropBase dropBase = null;
        /// <summary>
        /// Marks an entry as spawned so Update never spawns it twice.
        /// </summary>
        public bool isSummoned = false;
    }
    #endregion

    #region 変数
    /// <summary>
    /// Summon entries for the current run. After OnBegin, index i always matches index i of
    /// m_RefSummonParamList.
    /// </summary>
    private List<appBossActionWorkInfoParam.ZakoSummonParam.SummonInfo> m_ListSummonInfo = new List<appBossActionWorkInfoParam.ZakoSummonParam.SummonInfo>();

    /// <summary>
    /// Source data for each entry, kept parallel to m_ListSummonInfo.
    /// </summary>
    private List<SummonParam> m_RefSummonParamList = new List<SummonParam>();

    /// <summary>
    /// GUIDs of source elements whose drop base has already been handed out. OnBegin never clears
    /// this list, so the record lasts across runs of this action instance.
    /// </summary>
    private List<string> m_UsedDropCharaList = new List<string>() { };

    /// <summary>
    /// Raised by the Fire phase callback. Update spawns nothing until then.
    /// </summary>
    private bool m_IsSummonProcStart = false;

    /// <summary>
    /// Time elapsed since the Fire phase began. Every entry's waitTime is measured against this one
    /// clock.
    /// </summary>
    private float m_SummonProcWaitTime = 0f;

    /// <summary>
    /// Entries handled so far, successful or not. When it reaches the list count, the spawn loop
    /// stops.
    /// </summary>
    private int m_SummonedCount = 0;
    #endregion


    #region Static変数
    #endregion

    #region 関数
    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public appBossAction_ZakoSummon(appChara owner) : base("zakoSummon", appBossAction.Type.ZAKO_SUMMON, owner)
    {
        // The callback is registered once for the lifetime of this action, and OnBegin clears the
        // start flag on each run.
        AddCallbackChangePhase(appBossAction_Attack.Phase.Fire, OnPhaseChange_Fire);
    }

    /// <summary>
    /// 解放.
    /// </summary>
    public override void Release()
    {
        //親の処理をよぶ.
        base.Release();
    }

    /// <summary>
    /// 更新.
    /// </summary>
    public override void Update()
    {
        // 召喚開始.
        if (m_IsSummonProcStart)
        {
            // For example, waitTimes of 0, 0.5 and 1.0 spawn on the first frames at or after those
            // times since Fire.
            m_SummonProcWaitTime += sysTimerManager.DeltaTime;

            if (m_SummonedCount < m_ListSummonInfo.Count)
            {
                // Several entries can spawn in the same frame if their waits have all passed.
                for (int i = 0; i < m_ListSummonInfo.Count; ++i)
                {
                    // 全員召喚したらbreak.
                    if( m_SummonedCount >= m_ListSummonInfo.Count )
                    {
                        break;
                    }

                    // 召喚済みはcontinue.
                    if( m_RefSummonParamList[i].isSummoned )
                    {
                        // Already-spawned entries are skipped, so only waiting entries are tested.
                        continue;
                    }

                    // 待機時間を超えて召喚開始.
                    if (m_SummonProcWaitTime >= m_ListSummonInfo[i].waitTime)
                    {
                        // 召喚位置を決める.
                        Vector3 pos = m_Owner.GetPos();

                        // 接地する場合は床を探す.
                        if( m_ListSummonInfo[i].isFloor )
                        {
                            // 足場を取得.
                            sysHitObject[] m_findHitObjects=new sysHitObject[2];

                            Vector3 startPos,endPos;
                            startPos = endPos = pos;
                            startPos.y += 100;
                            endPos.y   -= 100;

                            // This is the same vertical probe and lowest-floor choice used by the
                            // single summon action.
                            int count = sysHitController.defaultController.GeoHitCheckFloors( sysHitObject.Category.STAGE,
                                startPos,endPos,
                                ref m_findHitObjects );

                            if( count > 0 )
                            {
                                // 最もYが低いものをとる
                                float foldY = float.MaxValue;
                                for( int j=0; j<count; j++ )
                                {
                                    sysHitObject.Result result = m_findHitObjects[j].result;
                                    if( ( result.line != null ) && ( foldY > result.intersection.y ) ){
                                        foldY = result.intersection.y;
                                    }
                                }
                                // 足場調整.
                                pos.y = foldY;
                            }
                        }

                        // オフセットを足す.
                        pos += m_ListSummonInfo[i].createOffset;

                        // The level and id come from the source enemy captured in OnBegin, not
                        // from the summon entry.
                        appCharaElement elem = appTeamManager.localTeam.Summon( m_Owner.GetSide(), m_RefSummonParamList[i].level, m_RefSummonParamList[i].id, pos );

						// A null result skips the setup, but the entry is still marked and counted
						// below, so it is never retried.
						if(elem != null)
						{
                            // The spawned character runs the source's behaviour, copied and
                            // unpaused.
                            elem.gambit.Copy(m_RefSummonParamList[i].gambit);
                            elem.gambit.SetPause(false);
                            if( m_RefSummonParamList[i].dropBase != null )
                            {
                                // ドロップベースをコピーするとアイテムドロップ関数でキャラクターをFindして追加パス分の処理をしてくれる.
                                elem.CreateDropBase();
                                // The drop data is applied only if CreateDropBase produced a drop
                                // base.
                                if( elem.dropBase != null )
                                {
                                    // Decode(Encode)でディープコピーする.
                                    elem.dropBase.Decode( m_RefSummonParamList[i].dropBase.Encode() );
                                }
                            }
                            // 保持オプションをセットする.
                            elem.SetOption( m_RefSummonParamList[i].option );
                            // 召喚キャラ固有のオプションを解除する.
                            int[] removeOptions = new[] {
                                appObjectElement.OPTION_SLEEP,
                                appObjectElement.OPTION_DEFAULTDISPOFF,
                                appObjectElement.OPTION_REF_SUMMON_CHARA
                            };
                            // Removing sleep, default display off and the reference-summon marker
                            // keeps the copy active and visible. It also means the copy does not
                            // carry the marker that OnBegin searches for.
                            for( int j=0; j<removeOptions.Length; ++j )
                            {
                                if( elem.IsOption( removeOptions[j] ) )
                                {
                                    elem.ResetOption( removeOptions[j] );
                                }
                            }
                        }
                        // The entry is marked and counted whether or not Summon succeeded.
                        m_RefSummonParamList[i].isSummoned = true;
                        ++m_SummonedCount;
                    }
                }
            }
        }

        // 親の処理を呼ぶ.
        base.Update();
    }

    /// <summary>
    /// Invoked when the inherited attack enters the Fire phase.
    /// </summary>
    protected void OnPhaseChange_Fire()
    {
        m_IsSummonProcStart = true;
    }

    /// <summary>
    /// 開始処理.
    /// </summary>
    public override void OnBegin()
    {
        //親の処理をよぶ.
        base.OnBegin();

        // All spawn state is reset on every run so that the entries of an earlier run are not
        // reused.
        m_IsSummonProcStart = false;

        m_SummonProcWaitTime = 0f;

        m_SummonedCount = 0;

        m_ListSummonInfo.Clear();

        m_RefSummonParamList.Clear();

        // Without work info or a ZakoSummonParam, both lists stay empty and nothing spawns.
        appBossActionWorkInfo info = GetWork() as appBossActionWorkInfo;
        if( info != null )
        {
            appBossActionWorkInfoParam.ZakoSummonParam param = info.actParam as appBossActionWorkInfoParam.ZakoSummonParam;
            if( param != null )
            {
                m_ListSummonInfo.AddRange( param.infoList );

                // 情報が空ならアクション中断.
                if( m_ListSummonInfo.Count <= 0 )
                {
                    // An empty entry list logs a warning and returns the boss to neutral before
                    // any source lookup.
                    sysDebugMenu.LogWarning("ボス ザコ召喚アクションの召喚情報リストが空なのでアクションを中断します。");
                    boss.RequestActionNeutral();
                    return;
                }

                // ステージ設定からコピー情報を取得して検索リストを作る.
                appStageSetting stageSetting = appTeamManager.localTeam.stageSetting;
                // If the stage setting, the current area or any enemy elements are missing, no
                // sources are found and the check at the end clears the entries.
                if( stageSetting != null )
                {
                    appStageSetting.AreaInfo areaInfo = stageSetting.GetCurrentArea();
                    if (areaInfo != null)
                    {
                        // Only enemy elements of the current area can serve as sources.
                        appObjectElement[] elements = areaInfo.elements.FindAll((appObjectElement p) =>
                        {
                            return p.isEnemy;
                        }).ToArray();
                        if (elements != null && elements.Length > 0)
                        {
                            // This becomes the filtered entry list, holding only entries that
                            // found a source. For example, three entries whose second has no match
                            // leave two entries, at indices 0 and 1, aligned with
                            // m_RefSummonParamList.
                            List<appBossActionWorkInfoParam.ZakoSummonParam.SummonInfo> listSummonInfo = new List<appBossActionWorkInfoParam.ZakoSummonParam.SummonInfo>();
                            // Each entry takes the first matching element and then breaks, so
                            // every entry has at most one source. Entries without a match are
                            // dropped.
                            for (int s = 0; s < m_ListSummonInfo.Count; ++s)
                            {
                                for (int i = 0; i < elements.Length; ++i)
                                {
                                    // 召喚用ユニットかどうか？
                                    appCharaElement elem = elements[i] as appCharaElement;
                                    // A source must carry the reference-summon option and a RefId
                                    // equal to the entry's refId.
                                    if (elem != null && elem.IsOption(appObjectElement.OPTION_REF_SUMMON_CHARA)
                                        && elem.RefId == m_ListSummonInfo[s].refId)
                                    {
                                        // An element whose owner is not an appCharaEnemy is passed
                                        // over, and the search continues with the next element.
                                        appCharaEnemy owner = elem.GetOwner() as appCharaEnemy;
                                        if (owner != null)
                                        {
                                            SummonParam summonParam = new SummonParam();
                                            summonParam.id = owner.GetId();
                                            summonParam.level = owner.GetLevel();
                                            summonParam.gambit = elem.gambit;
                                            // The whole option mask is captured so it can be
                                            // restored on the spawned copy.
                                            summonParam.option = elem.GetOption(appObjectElement.OPTION_ALL);
                                            // ドロップは同じref_id（とリポップid）で、最初の一人だけ抽選結果をもたせます.
                                            if (!m_UsedDropCharaList.Contains(elem.GetGuid()))
                                            {
                                                // Entries sharing a source get its drop base only
                                                // once, on the first claim recorded by GUID.
                                                summonParam.dropBase = elem.dropBase;
                                                m_UsedDropCharaList.Add(elem.GetGuid());
                                            }

                                            // The source and the entry are added together, which
                                            // keeps the two lists index-aligned.
                                            m_RefSummonParamList.Add(summonParam);
                                            listSummonInfo.Add(m_ListSummonInfo[s]);
                                            break;
                                        }
                                    }
                                }
                            }
                            // ステージ設定から取得できた分の召喚情報リストに上書きする.
                            m_ListSummonInfo = listSummonInfo;
                        }
                    }
                }
                // コピー元が見つからなければ召喚情報も空にする.
                if( m_RefSummonParamList.Count <= 0 )
                {
                    // With no sources found, clearing the entries makes Update's count test fail,
                    // so the Fire phase spawns nothing.
                    m_ListSummonInfo.Clear();
                }
            }
        }
    }

    /// <summary>
    /// 終了処理.
    /// </summary>
    public override void OnEnd()
    {
        //親の処理をよぶ.
        base.OnEnd();
    }
    #endregion

    #region Static関数
    #endregion
}
