namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	/// <summary>
	/// The class responsible for retrieving and refreshing OAuth tokens.
	/// </summary>
	internal interface TokenClient
	{
		/// <summary>
		/// Gets the email address of the user's currently signed in with Play Games.
		/// Requires that the client has already previously signed in with
		/// requireGooglePlus set to false.
		/// </summary>
		/// <returns>The email address if successful, null otherwise.</returns>
		string GetEmail();

		/// <summary>
		/// Gets the access token (valid for only a short time). Requires that the client
		/// has already been previously signed in.
		/// </summary>
		/// <returns>The access token, or null if unsuccessful (for example, not signed in).</returns>
		string GetAccessToken();

		/// <summary>
		/// Retrieves an OAuth 2.0 authorization code which can be used once by a server
		/// to perform a token exchange.
		/// Requires that the client has already been previously signed in.
		/// </summary>
		/// <returns>The authorization code if successful, null otherwise.</returns>
		/// <param name="serverClientId">Server client identifier.</param>
		string GetAuthorizationCode(string serverClientId);

		/// <summary>
		/// Retrieves an OpenID Connect ID token which can be verified by a server.
		/// Requires that the client has already been previously signed in.
		/// </summary>
		/// <returns>The OpenID ID token if successful, null otherwise.</returns>
		/// <param name="serverClientId">Server client identifier.</param>
		string GetIdToken(string serverClientId);
	}
}
