using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// A delegate used by the underlying implementation of realtime multiplayer.
	/// In practice, the API layer will call this method to notify clients about
	/// invitations.
	/// 
	/// <para>Note: if your application uses its own UI for showing invitations,
	/// set <c>PlayGamesClientConfiguration.showInvitationUI</c> to <c>false</c>.</para>
	/// 
	/// <example>
	/// <para>If your <c>shouldAutoAccept</c> argument is <c>true</c>, the best
	/// course of action is typically to <c>AcceptInvitation</c> on the invitation,
	/// then call <c>CreateQuickGame</c> to find a game as this particular user.</para>
	/// </example>
	/// 
	/// The system will automatically handle invitations when a user clicks one from
	/// the Google+ notifications.
	/// </summary>
	public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
}
