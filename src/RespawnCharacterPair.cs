/// <summary>
/// One entry of the time-attack preload list: how many of a character to pool, and whether they
/// are elites.
/// </summary>
[System.Serializable]
public class RespawnCharacterPair
{
	public int tableID;
	public int count;
	public bool isElit;
}
