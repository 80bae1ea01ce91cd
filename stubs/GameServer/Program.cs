// Stand-in for the game server, the patch server and the chat server. Later issues give it its
// requests; so far it serves nothing.
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
