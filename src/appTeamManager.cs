/*
 * Keeps the teams and players of a battle and answers questions about them for the rest of the
 * game. Awake publishes the component as a static instance. Initialize then fills the team array:
 * when connected, from the team description stored on the Photon room, matching each listed member
 * against the room's players; offline, with a single local player. Master state and the revive
 * count are written to the room only by the master client and are read back from the room whenever
 * one exists, falling back to local fields otherwise. The Call* helpers walk the non-null team
 * slots and forward a callback to their players, objects or parts.
 */
using UnityEngine;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;

[AddComponentMenu("Scripts/Objects/Common/appTeamManager")]
public class appTeamManager : sysMonoBehaviour
{
    //----------------------------------------------------------------------------
    // マスター管理ステート
    //----------------------------------------------------------------------------
    public enum MasterState
    {
        NONE = 0,          // なし.
        LOBBY_WAIT,        // ロビー待機.
        LOBBY_JOINING,     // ロビー入室中.
        LOBBY_CLOSED,      // ロビー閉鎖.
        TOGAME,            // ゲーム開始.
        LOADED,            // ローディング完了.
        GAMING,            // ゲーム中.
        BACKHOME,          // 帰還.
        RETIRE,            // リタイア.
        GAME_OVER,         // ゲームオーバー.
        GAME_CLEAR,        // ゲームクリア.
        CONTINUE,          // コンティニュー.
    };
    /// <summary>
    /// Local copy of the state. GetMasterState returns it only when offline or when no room exists,
    /// so on a connected client it can differ from what GetMasterState reports.
    /// </summary>
    private MasterState m_MasterState = MasterState.NONE;

    //----------------------------------------------------------------------------

    //! チーム最大数
    public static int TEAM_MAX = 3;

    //! チーム配列.
    private appTeam[] m_Teams = null;

    //! インスタンス
    private static appTeamManager m_Instance = null;

    //! インスタンス取得
    public static appTeamManager instance { get { return m_Instance; } }

    //! ローカルプレイやーチーム
    private static appTeam m_LocalTeam = null; // プレイヤーが所属しているチーム.

    //! ローカルプレイやー本人
    private static appTeamPlayer m_LocalPlayer = null;

    /// <summary>
    /// Static, so it is shared by every instance. It is null until Initialize assigns it and is
    /// reset to null by Awake, Release and OnApplicationQuit.
    /// </summary>
    public static appTeam localTeam {
        get { return m_LocalTeam; }
    }

    public static appTeamPlayer localPlayer {
        get { return m_LocalPlayer; }
    }


    //----------------------------------------------------------------------------
    // イベント関数.
    //----------------------------------------------------------------------------
    //! 終了直前のイベント取得.
    void OnApplicationQuit()
    {
        // Clears the statics so nothing keeps pointing at this component after the application
        // quits.
        m_Instance = null;
        m_LocalTeam = null;
        m_LocalPlayer = null;
    }

    //! 初期化.
    void Awake()
    {
        // The most recent Awake wins the static slot. Release does not clear it; only
        // OnApplicationQuit does.
        m_Instance = this;
        m_LocalTeam = null;
        m_LocalPlayer = null;
    }

    //! 初期化.
    public bool Initialize()
    {
        base.Initialize();

        // Starts with one empty slot, and AddTeam grows the array for higher indices. m_Teams is
        // therefore non-null after this line even if Initialize later returns false.
        m_Teams = new appTeam[1];
        // 通信中の場合.
        if( appPhotonManager.IsConnected() )
        {
            // ルーム全員を作成.
            Room room = appPhotonManager.instance.GetRoom();
            // When connected but no room is found, Initialize still returns true with no teams
            // added.
            if (room != null)
            {
                appTeam.Desc teamDesc = appPhotonUtil.GetTeamDesc(room);
                // A missing or empty description fails initialization before any team is created
                // or initialized.
                if (teamDesc == null || teamDesc.list.Count == 0)
                {
                    return false;
                }

                // The index advances once per accepted member, not once per description entry, so
                // every matched member gets a team of its own. Example: one entry listing three
                // members that all match gives teams 0, 1 and 2 with one player each. Skipped
                // members do not use up an index.
                int teamIdx = 0;
                foreach (appTeam.Desc.Param param in teamDesc.list)
                {
                    for (int i = 0; i < param.members.Count; i++)
                    {
                        Player player = room.GetPlayer(param.members[i].id);
                        // The member must still be in the room, and the user id read from the
                        // Photon player must equal the description's user. This skips a member who
                        // left or whose player id now belongs to someone else.
                        if (player != null && appPhotonUtil.GetUserId(player) == param.members[i].user)
                        {
                            // プレイヤーデスク取得.
                            appTeamPlayer.Desc playerDesc = null;
                            // The local player's loadout comes from appCommon, while remote
                            // players' loadouts are read from data on their Photon player.
                            if (player.IsLocal)
                            {
                                playerDesc = appCommon.instance.playerDesc;
                            }
                            else
                            {
                                playerDesc = appPhotonUtil.GetTroops(player);
                            }
                            if (playerDesc != null)
                            {
                                appTeamPlayer addplayer = AddTeam(teamIdx, true, player.NickName, player.ID, appPhotonUtil.GetUserId(player), playerDesc);
                                if (player.IsLocal) // ローカルプレイヤー.
                                {
                                    m_LocalPlayer = addplayer;
                                    m_LocalTeam = m_LocalPlayer.GetTeam();
                                    // ローカルチームをデフォルトに.
                                }
                                teamIdx++;
                            }
                        }
                    }
                }

                // If no local player was matched, the default object layer is left unchanged.
                if (m_LocalTeam != null)
                {
                    appObjectLayer.SetDefaultLayer(m_LocalTeam.GetObjectLayer());
                }

            }

        }
        else
        {
            // プレイヤーのみ.
            m_LocalPlayer = AddTeam(0, true, appPlayerPrefs.playerData.name, 0, appPlayerPrefs.GetUserId(), appCommon.instance.playerDesc);
            // Offline play always produces exactly one team at index 0, holding the local player
            // with player id 0.
            m_LocalTeam = m_LocalPlayer.GetTeam();
            appObjectLayer.SetDefaultLayer(m_LocalTeam.GetObjectLayer());
        }


        // 各チームの初期化コールバック.
        CallTeam((appTeam team) =>
        {
            // Runs only after all players are added, and CallTeam passes only non-null teams whose
            // isValid is true.
            team.Initialize();
        });
        
        return true;
    }

    //! 破棄.
    public override void Release()
    {
        // Only the local team and player are cleared here; m_Instance and m_Teams keep their
        // values.
        m_LocalTeam = null;
        m_LocalPlayer = null;
        base.Release();
    }

    // 更新.
    public void Update()
    {
        if (!isInitialized)
        {
            return;
        }

        if (isPaused)
        {
            return;
        }

        // Slots can be null because Array.Resize in AddTeam leaves gaps when indices are skipped.
        for (int i = 0; i < m_Teams.Length; i++)
        {
            if (m_Teams[i] != null)
            {
                m_Teams[i].Update();
            }
        }
    }

    //! チーム追加
    public appTeamPlayer AddTeam(int teamIdx, bool disp, string name, int playerId, long userId, appTeamPlayer.Desc playerDesc)
    {
        if (teamIdx >= m_Teams.Length)
        {
            // Grows the array to exactly teamIdx + 1 and fills the new slots with null. Example:
            // length 1 and teamIdx 3 gives length 4, with slots 1 and 2 null until filled.
            System.Array.Resize(ref m_Teams, teamIdx + 1);
        }

        appTeam team = m_Teams[teamIdx];
        if (team == null)
        {
            // disp takes effect only when the team is first created. A later call with the same
            // index reuses the existing team, so several players can share it.
            m_Teams[teamIdx] = team = new appTeam(teamIdx, disp);
        }

        return team.AddPlayer(name, playerId, userId, playerDesc);
    }

    //! ルーム作成者プレイヤー（ホスト）を取得.
    public appTeamPlayer GetRoomHostPlayer()
    {
        // Offline this always returns null. Otherwise it returns the first team's player whose id
        // matches the room host id.
        if (appPhotonManager.IsConnected())
        {
            int roomHostId = appPhotonManager.GetRoomHostId();
            for (int i = 0; i < m_Teams.Length; i++)
            {
                appTeam team = m_Teams[i];
                if (team != null)
                {
                    appTeamPlayer player = team.GetPlayer(roomHostId);
                    if (player != null)
                    {
                        return player;
                    }
                }
            }
        }
        return null;
    }

    // マスター管理ステートを設定.
    public void SetMasterState( MasterState state )
    {
        // Only the master client writes the state to the room. Every caller stores it locally
        // either way.
        if (appPhotonManager.IsConnected() && appPhotonManager.instance.IsMasterClient())
        {
            Room room = appPhotonManager.instance.GetRoom();
            if (room != null)
            {
                appPhotonUtil.SetState(room, state);
            }
        }
        m_MasterState = state;
    }

    // マスター管理ステートを取得.
    public MasterState GetMasterState()
    {
        // Whenever a room exists, the room value wins, even for the master client that just set
        // m_MasterState.
        if (appPhotonManager.IsConnected())
        {
            Room room = appPhotonManager.instance.GetRoom();
            if (room != null)
            {
                return appPhotonUtil.GetState(room);
            }
        }
        return m_MasterState;
    }

    // 残機を共有.
    public void SetReviveNum(int num)
    {
        // Same sharing rule as SetMasterState: only the master writes to the room.
        if (appPhotonManager.IsConnected() && appPhotonManager.instance.IsMasterClient())
        {
            Room room = appPhotonManager.instance.GetRoom();
            if (room != null)
            {
                appPhotonUtil.SetReviveNum(room, num);
            }
        }

        // The local battle info is always updated, so offline play and non-master clients keep a
        // value too.
        appCommon.instance.battleInfo.reviveNum = num;

    }

    // 残機を取得.
    public int GetReviveNum()
    {
        if (appPhotonManager.IsConnected())
        {
            Room room = appPhotonManager.instance.GetRoom();
            if (room != null)
            {
                // While in a room, the shared value is returned instead of the local battle info.
                return appPhotonUtil.GetReviveNum(room);
            }
        }
        return appCommon.instance.battleInfo.reviveNum;
    }

    // 救助カウントを設定.
    public void SetRescueNum(int num)
    {
        // Clamped to 0..RESCUE_MAX, so for example -1 is stored as 0. This count lives only in
        // local battle info and is not shared through the room.
        appCommon.instance.battleInfo.rescueNum = Mathf.Clamp(num, 0, appCommonParam.RESCUE_MAX);
    }

    // 救助カウントを取得.
    public int GetRescueNum()
    {
        return appCommon.instance.battleInfo.rescueNum;
    }


    //! チーム数取得
    public int GetTeamNum()
    {
        // Counts slots, including null ones left by Array.Resize, not populated teams.
        return m_Teams.Length;
    }

    //! チーム取得
    public appTeam GetTeam(int teamIdx)
    {
        // No range check: an out-of-range index throws, and an empty slot returns null.
        return m_Teams[teamIdx];
    }

    //! レイヤー情報からチーム取得
    public appTeam GetTeam(appObjectLayer layer)
    {
        for (int i = 0; i < m_Teams.Length; i++)
        {
            // Matches on the layer's index rather than on the object, and returns the first team
            // whose layer index is equal.
            if (m_Teams[i].GetObjectLayer().index == layer.index)
            {
                return m_Teams[i];
            }
        }
        return null;
    }

    //! チームリスト取得
    public List<appTeam> GetTeamList()
    {
        List<appTeam> result = new List<appTeam>();
        // A new list that copies the array, null slots included; changing it does not affect
        // m_Teams.
        result.AddRange(m_Teams);
        return result;
    }

    //! チーム配列取得
    public appTeam[] GetTeams()
    {
        // Returns the live array. AddTeam's Array.Resize replaces it, so a reference held from
        // before a resize will not see teams added afterwards.
        return m_Teams;
    }

    //! 全員のプレイヤー数取得.
    public int GetPlayerNum()
    {
        if (m_Teams == null || m_Teams.Length <= 0)
        {
            return 0;
        }

        int numPlayer = 0;
        for (int i = 0; i < m_Teams.Length; i++)
        {
            appTeam team = m_Teams[i];
            // Teams with isValid false are skipped here, whereas GetPlayerList includes their
            // players.
            if (team == null || !team.isValid)
            {
                continue;
            }
            numPlayer += team.GetPlayerList().Count;
        }
        return numPlayer;
    }

    //! チームプレイヤーリスト取得
    public List<appTeamPlayer> GetPlayerList()
    {
        List<appTeamPlayer> result = new List<appTeamPlayer>();

        if (m_Teams == null || m_Teams.Length <= 0)
        {
            // Returns null, not an empty list, when there is no team array or it is empty.
            return null;
        }

        for (int i = 0; i < m_Teams.Length; i++)
        {
            appTeam team = m_Teams[i];
            if (team == null)
            {
                continue;
            }
            result.AddRange(team.GetPlayerList());
        }

        return result;
    }

    //! チームプレイヤー配列取得
    public appTeamPlayer[] GetPlayers()
    {
        return GetPlayerList().ToArray();
    }

    //! プレイヤーID指定でプレイヤー取得.
    public appTeamPlayer GetPlayer(int id)
    {
        if (m_Teams == null || m_Teams.Length <= 0)
        {
            return null;
        }

        for (int i = 0; i < m_Teams.Length; i++)
        {
            appTeam team = m_Teams[i];
            if (team == null)
            {
                continue;
            }
            // Searches the teams in index order and returns the first player with this id.
            appTeamPlayer player = team.GetPlayer(id);
            if (player != null)
            {
                return player;
            }
        }

        return null;
    }

    /// <summary>
    /// True as soon as one non-local player reports being connected; the loop stops at the first
    /// one.
    /// </summary>
    public bool IsActiveOtherPlayers()
    {
        if (m_Teams == null || m_Teams.Length <= 0)
        {
            return false;
        }

        bool flag = false;
        List<appTeamPlayer> players = GetPlayerList();
        foreach(appTeamPlayer player in players)
        {
            if( !player.isLocal && player.IsConnected() )
            {
                flag = true;
                break;
            }
        }

        return flag;
    }

    //! チェックポイントリスト取得
    public List<appCheckPoint> GetCheckPointList()
    {
        List<appCheckPoint> result = new List<appCheckPoint>();

        if (m_Teams == null || m_Teams.Length <= 0)
        {
            return null;
        }

        for (int i = 0; i < m_Teams.Length; i++)
        {
            appTeam team = m_Teams[i];
            if (team == null)
            {
                continue;
            }
            // Adds one entry per non-null team, in index order, including whatever GetCheckPoint
            // returns for that team.
            result.Add(team.GetCheckPoint());
        }

        return result;
    }


    // ロードが完了しているか.
    public bool IsLoaded()
    {
        // Null slots count as loaded, so an array holding only null slots yields true.
        for (int i = 0; i < m_Teams.Length; i++)
        {
            appTeam team = m_Teams[i];
            if (team != null && !team.IsLoaded())
            {
                return false;
            }
        }
        return true;
    }

    // 指定のマスター管理ステートか.
    public bool IsMasterState(MasterState state)
    {
        return GetMasterState() == state;
    }

    // マスタークライアントか.
    public bool IsMasterClient()
    {
        if( appPhotonManager.IsConnected() )
        {
            if( appPhotonManager.instance.IsMasterClient() )
            {
                return true;
            }
            return false;
        }
        // Offline, this client is always treated as the master, so master-only logic also runs in
        // solo play.
        return true;
    }

    // 指定のプレイヤーステートか.
    public bool IsPlayerState(appTeamPlayer.State state)
    {
        if( m_Teams == null || m_Teams.Length <= 0)
        {
            return false;
        }

        for (int i = 0; i < m_Teams.Length; i++)
        {
            appTeam team = m_Teams[i];
            // Every non-null team must report the state. With no team array, or an empty one, the
            // result is false, not true.
            if (team != null && !team.IsPlayerState(state))
            {
                return false;
            }
        }

        return true;
    }


    //! 存在するチームのみ処理する
    /*!
    @param callback コールバック
    */
    public void CallTeam(System.Action<appTeam> callback)
    {
        if (m_Teams == null || m_Teams.Length <= 0)
        {
            return;
        }
        for (int i = 0; i < m_Teams.Length; i++)
        {
            appTeam team = m_Teams[i];
            // Unlike the player helpers below, this also skips teams whose isValid is false.
            if (team == null || !team.isValid)
            {
                continue;
            }
            callback(team);
        }
    }

    //! 存在するプレイヤーのみ処理する
    /*!
    @param callback コールバック
    * @param Comparison 比較メソッド
    */
    public void CallPlayer(System.Action<appTeamPlayer> callback, System.Func<appTeamPlayer, bool> Comparison)
    {
        if (m_Teams == null || m_Teams.Length <= 0)
        {
            return;
        }
        for (int i = 0; i < m_Teams.Length; i++)
        {
            appTeam team = m_Teams[i];
            if (team == null)
            {
                continue;
            }
            // Does not check isValid. The comparison is passed on to the team, and the
            // one-argument overload passes null.
            team.CallPlayer(callback, Comparison);
        }
    }

    //! 存在するプレイヤーのみ処理する
    /*!
    @param callback コールバック
    */
    public void CallPlayer(System.Action<appTeamPlayer> callback)
    {
        CallPlayer(callback, null);
    }


    //! 存在するCOMのみ処理する
    /*!
    @param callback コールバック
    * @param Comparison 比較メソッド
    */
    public void CallComPlayer(System.Action<appTeamPlayer> callback, System.Func<appTeamPlayer, bool> Comparison)
    {
        if (m_Teams == null || m_Teams.Length <= 0)
        {
            return;
        }
        for (int i = 0; i < m_Teams.Length; i++)
        {
            appTeam team = m_Teams[i];
            if (team == null)
            {
                continue;
            }
            // Same walk as CallPlayer, but delegates to each team's COM-player routine.
            team.CallComPlayer(callback, Comparison);
        }
    }

    //! 存在するCOMのみ処理する
    /*!
    @param callback コールバック
    */
    public void CallComPlayer(System.Action<appTeamPlayer> callback)
    {
        CallComPlayer(callback, null);
    }


    //! 存在するプレイヤーのみ処理する
    /*!
    @param callback コールバック
    * @param Comparison 比較メソッド
    */
    public void CallOtherPlayer(System.Action<appTeamPlayer> callback, System.Func<appTeamPlayer, bool> Comparison)
    {
        if (m_Teams == null || m_Teams.Length <= 0)
        {
            return;
        }
        for (int i = 0; i < m_Teams.Length; i++)
        {
            appTeam team = m_Teams[i];
            if (team == null)
            {
                continue;
            }
            // Same walk again, delegating to each team's other-player routine with the given
            // comparison.
            team.CallOtherPlayer(callback, Comparison);
        }
    }

    //! 存在するプレイヤーのみ処理する
    /*!
    @param callback コールバック
    */
    public void CallOtherPlayer(System.Action<appTeamPlayer> callback)
    {
        CallOtherPlayer(callback, null);
    }



    //! 存在するプレイヤーのみ処理する
    /*!
    @param callback コールバック
    * @param Comparison 比較メソッド
    */
    public void CallPlayerObject(System.Action<appObject> callback, System.Func<appObject, bool> Comparison)
    {
        if (m_Teams == null || m_Teams.Length <= 0)
        {
            return;
        }
        for (int i = 0; i < m_Teams.Length; i++)
        {
            appTeam team = m_Teams[i];
            if (team == null)
            {
                continue;
            }
            // The comparison filters objects, not players: every player the team's one-argument
            // CallPlayer visits forwards both delegates to its objects.
            team.CallPlayer((appTeamPlayer player) =>
            {
                player.CallObject(callback, Comparison);
            });
        }
    }

    //! 存在するプレイヤーのみ処理する
    /*!
    @param callback コールバック
    */
    public void CallPlayerObject(System.Action<appObject> callback)
    {
        CallPlayerObject(callback, null);
    }
    
    //! 存在するプレイヤーパーツのみ処理する
    /*!
    @param callback コールバック
    * @param Comparison 比較メソッド
    */
    public void CallPlayerElement(System.Action<appCharaElement> callback, System.Func<appCharaElement, bool> Comparison)
    {
        if (m_Teams == null || m_Teams.Length <= 0)
        {
            return;
        }
        for (int i = 0; i < m_Teams.Length; i++)
        {
            appTeam team = m_Teams[i];
            if (team == null)
            {
                continue;
            }
            team.CallPlayer((appTeamPlayer player) =>
            {
                // Same pattern as CallPlayerObject, but applies the callback and comparison to
                // each player's character parts.
                player.CallElement(callback, Comparison);
            });

        }
    }

    //! 存在するプレイヤーのみ処理する
    /*!
    @param callback コールバック
    */
    public void CallPlayerElement(System.Action<appCharaElement> callback)
    {
        CallPlayerElement(callback, null);
    }

    


}
