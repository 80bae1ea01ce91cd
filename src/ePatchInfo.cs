/// <summary>
/// Holds a string key with an int version and uint crc, with no logic of its own.
/// </summary>
public class ePatchInfo
{
	public string key;
	public int version;
	public uint crc;

	public ePatchInfo()
	{
	}
}
