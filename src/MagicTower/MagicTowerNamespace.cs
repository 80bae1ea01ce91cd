namespace MagicTower
{
	/// <summary>
	/// GoodsManager.cs and MissionInfoGroup.cs import this namespace but use nothing from it;
	/// this empty type only keeps the using directive valid.
	/// </summary>
	internal static class MagicTowerNamespace
	{
	}
}
