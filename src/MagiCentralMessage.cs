/// <summary>
/// String table ids of shared message-box texts, cast to int for MagiStringUtil.
/// </summary>
public enum MagiCentralMessage
{
	Hint_Message_08					= 1170008,
}
