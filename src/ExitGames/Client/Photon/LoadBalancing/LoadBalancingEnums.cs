using System;

namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>Type of custom authentication.</summary>
    public enum CustomAuthenticationType : byte
    {
        Custom = 0,
        Steam = 1,
        Facebook = 2,
        /// <summary>
        /// None is 255, byte.MaxValue, which keeps it clear of the real types counting up from 0.
        /// </summary>
        None = byte.MaxValue,
    }

    /// <summary>How a room is joined.</summary>
    public enum JoinMode : byte
    {
        Default = 0,
        CreateIfNotExists = 1,
        Rejoin = 2,
        RejoinOnly = 3,
    }

    /// <summary>Kind of join operation.</summary>
    public enum JoinType
    {
        /// <summary>
        /// No explicit values, so the order sets the numbers 0 to 3. Add new members only at the
        /// end.
        /// </summary>
        CreateRoom,
        JoinRoom,
        JoinRandomRoom,
        JoinOrCreateRoom,
    }

    /// <summary>Type of lobby.</summary>
    public enum LobbyType : byte
    {
        Default = 0,
        /// <summary>
        /// The values are fixed explicitly and 1 is unused. Do not renumber.
        /// </summary>
        SqlLobby = 2,
        AsyncRandomLobby = 3,
    }

    /// <summary>Matchmaking rule for random joins.</summary>
    public enum MatchmakingMode : byte
    {
        FillRoom = 0,
        SerialMatching = 1,
        RandomMatching = 2,
    }

    /// <summary>Which properties are affected.</summary>
    [Flags]
    public enum PropertyTypeFlag : byte
    {
        None = 0,
        Game = 1,
        Actor = 2,
        /// <summary>
        /// Game | Actor equals 3. Test members with a bit mask, not equality.
        /// </summary>
        GameAndActor = Game | Actor,
    }

    /// <summary>Group of players that receive an event.</summary>
    public enum ReceiverGroup : byte
    {
        Others = 0,
        All = 1,
        MasterClient = 2,
    }
}
