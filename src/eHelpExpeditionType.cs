/// <summary>
/// Help-need kinds, arena point or arena class, with None (-1) meaning neither.
/// </summary>
public enum eHelpExpeditionType
{
	None = -1,
	HelpNeedArenaPoint,
	HelpNeedArenaClass,
}
