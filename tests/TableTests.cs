/*
 * Tests table loading in two ways. The first test checks that, in Develop path mode, the table
 * managers load from the data folder without errors by the time Login is reached. The second feeds
 * the MagiTable parser a tab-separated text whose header names typed columns and whose first
 * column keys the rows.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class TableTests
{
	[Fact]
	public void InDevelopModeEveryTableManagerLoadsItsTableFromTheDataFolder()
	{
		using (Harness h = new Harness())
		{
			// Set before Shell.Start so that the loading started by it reads from the data folder.
			h.Settings.PathType = OptionManager.EPathType.Develop;
			Shell.Start(h.Settings);
			Assert.True(Harness.RunUntil(() => Application.loadedLevelName == Scenes.Login, 30f));
			Assert.True(LoadTableManager.Instance.LoadComplete);
			Assert.Equal(string.Empty, string.Join("\n", Engine.Errors));
		}
	}

	[Fact]
	public void ParserReadsTypedCellsAndTreatsMissingOnesAsAbsent()
	{
		// The third row repeats key 7; only keys 7 and 8 remain, and row 7 still reads "Hero", so
		// the first row with a key is the one kept.
		string text = "nID\tfSpeed\tszParts\twszName\ti64Exp\n"
			+ "7\t1.5\t1#2#3\tHero\t5000000000\n"
			+ "8\t\t\t\t\n"
			+ "7\t9\t9\tDuplicate\t9\n";
		MagiTable.Table table = new MagiTable.Table("sample", new MemoryStream(Encoding.UTF8.GetBytes(text)));

		Assert.Equal(new[] { 7, 8 }, table.Line.Keys);
		float speed;
		Assert.True(table.GetFloat(out speed, 7, "fSpeed"));
		Assert.Equal(1.5f, speed);
		long exp;
		Assert.True(table.GetInt64(out exp, 7, "i64Exp"));
		// 5,000,000,000 is beyond the range of int, so this column is read with GetInt64.
		Assert.Equal(5000000000L, exp);
		string name;
		Assert.True(table.GetWString(out name, 7, "wszName"));
		Assert.Equal("Hero", name);
		int[] parts;
		Assert.True(table.GetIntSplit(out parts, 7, "szParts", false, '#'));
		Assert.Equal(new[] { 1, 2, 3 }, parts);

		// An empty cell, an unknown column and an unknown row are all misses with empty values.
		Assert.False(table.GetFloat(out speed, 8, "fSpeed"));
		Assert.False(table.GetString(out name, 8, "szNothing"));
		Assert.Equal(string.Empty, name);
		string[] split;
		Assert.False(table.GetStringSplit(out split, 9, "szParts", false, '#'));
		Assert.Empty(split);
		Assert.False(table.GetIntSplit(out parts, 8, "szParts", false, '#'));
		Assert.Empty(parts);
	}
}
