// Stand-in for the Fenvirio platform SDK's shared definitions.
namespace Fenvirio.FenvirioSDK
{
	public static class FenvirioCommon
	{
		public enum GameMarketId
		{
			GOOGLE_PLAY
		}
	}
}
