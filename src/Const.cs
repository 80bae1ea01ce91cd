/// <summary>
/// Shared constants.
/// </summary>
public class Const
{
    /// <summary>
    /// Stage difficulties, the same 1, 2, 3 as the stage select table's nGroup.
    /// </summary>
    public class Stage
    {
        public const int TYPE_NORMAL = 1;
        public const int TYPE_HERO = 2;
        public const int TYPE_LEGEND = 3;
    }
}
