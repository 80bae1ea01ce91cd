// Stand-in for the Android immersive-mode plugin: there is no phone status bar to hide here.
public static class ImmersiveMode
{
	public static void AddCurrentActivity()
	{
	}
}
