// Stand-in for the MiniJSON parser's namespace: src/ only imports it (JSON goes through MiniJsonExtensions), so one empty type keeps it.
namespace MiniJSON
{
	public static class Json
	{
	}
}
