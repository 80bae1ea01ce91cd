// Stand-in for the SimpleJSON parser: src/ only imports its namespace, so one empty type keeps it.
namespace SimpleJSON
{
	public class JSONNode
	{
	}
}
