/// <summary>
/// One transition out of an animator state, read from the mdata table. endTime is the normalized
/// time after which the next motion may start; conditions are the animator parameters it needs.
/// </summary>
public class MecanimTransition
{
	public float endTime = 1.0f;
	public ModelTemplate.SCondition[] conditions = new ModelTemplate.SCondition[0];
}
