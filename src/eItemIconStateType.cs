/// <summary>
/// Numbers icon states from 0; None is -1, and TypeEnd equals 4, the count of real states.
/// </summary>
public enum eItemIconStateType
{
	None = -1,
	Possibility,
	Impossibility,
	Clear,
	RewardBox,
	TypeEnd
}
