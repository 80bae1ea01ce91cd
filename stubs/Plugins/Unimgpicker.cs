// Stand-in for the Kakera image-picker plugin: src/ only imports its namespace, so one empty type keeps it.
namespace Kakera
{
	public class Unimgpicker
	{
	}
}
