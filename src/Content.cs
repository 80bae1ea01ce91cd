/// <summary>
/// Character stat formulas from the character table. A stat is fValue at level 1 and grows by
/// nPlus each level after; gear adds its ratio of that base plus its flat value. The five stat
/// getters return the stat masked with ClientDataManager.Encryption, which every caller XORs
/// away again.
/// </summary>
public static class Content
{
	public static long GetMaxHP( int level, CharacterTableManager.CTable table, float addRatio = 0.0f, float addValue = 0.0f )
	{
		return Mask( GetStat( level, table.hpValue, table.hpPlus, addRatio, addValue ) );
	}

	public static long GetPhysicalAttack( int level, CharacterTableManager.CTable table, float addRatio = 0.0f, float addValue = 0.0f )
	{
		return Mask( GetStat( level, table.attackValue, table.attackPlus, addRatio, addValue ) );
	}

	public static long GetMagicAttack( int level, CharacterTableManager.CTable table, float addRatio = 0.0f, float addValue = 0.0f )
	{
		return Mask( GetStat( level, table.magicAttackValue, table.magicAttackPlus, addRatio, addValue ) );
	}

	public static long GetPhysicalDefense( int level, CharacterTableManager.CTable table, float addRatio = 0.0f, float addValue = 0.0f )
	{
		return Mask( GetStat( level, table.defenseValue, table.defensePlus, addRatio, addValue ) );
	}

	public static long GetMagicDefense( int level, CharacterTableManager.CTable table, float addRatio = 0.0f, float addValue = 0.0f )
	{
		return Mask( GetStat( level, table.magicDefenseValue, table.magicDefensePlus, addRatio, addValue ) );
	}

	/// <summary>
	/// Plain stats in. Attacks and defences count whole, HP a tenth, and critical and avoid
	/// (fractions, 0.05 = 5%) raise the sum by their share.
	/// </summary>
	public static int GetBattlePower( int physicalAttack, int magicAttack, int physicalDefense, int magicDefense, int hp, float critical, float avoid )
	{
		float sum = physicalAttack + magicAttack + physicalDefense + magicDefense + hp / 10.0f;
		return (int)( sum * ( 1.0f + critical + avoid ) );
	}

	private static int GetStat( int level, float value, int plus, float addRatio, float addValue )
	{
		int baseStat = (int)( value + plus * ( level - 1 ) );
		return baseStat + (int)( baseStat * addRatio ) + (int)addValue;
	}

	private static long Mask( int stat )
	{
		return stat ^ ClientDataManager.Instance.Encryption;
	}
}
