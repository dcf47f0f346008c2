// Google Play Games stand-in: the native-bridge types (GooglePlayGames.Native, GooglePlayGames.OurUtils) that the pieces in src/GooglePlayGames/ name.
namespace GooglePlayGames.Native.Cwrapper
{
	internal static class Types
	{
	}
}

namespace GooglePlayGames.Native.PInvoke
{
	internal class PlatformConfiguration
	{
	}
}

namespace GooglePlayGames.OurUtils
{
}
