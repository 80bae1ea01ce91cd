/*
 * Loads the "charactersattack" table once patching is done and groups its rows by attack-table ID
 * into CharacterAttackTable objects. Start launches the LoadTable coroutine, which polls
 * PatchManager every frame and then registers TableListLoadComplateCB with TableManager. The
 * callback turns each row's szMethodNN columns into method objects through ParserMethod and files
 * the row under its nAttackTable group. It then signals LoadTableManager, unregisters the table
 * and sets the flag read by IsLoadComplate. FindAttackTable finds nothing before loading finishes
 * and returns false once OnDestroy has cleared the dictionary.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;
using Magi;

public class AttackTableManager : MonoBehaviour {
	// シングルトンオブジェクト
	static AttackTableManager instance_ = null;
	public static AttackTableManager Instance
	{
		get
		{
			return instance_;
		}
	}

    void Awake()
    {
        instance_ = this;
    }

    void Start()
    {
        StartCoroutine("LoadTable");
    }

    private bool loadComplate_ = false;
	/// <summary>
	/// Maps nAttackTable to one CharacterAttackTable holding every row with that ID; OnDestroy sets
	/// it to null, which is why FindAttackTable checks for null.
	/// </summary>
	private Dictionary<int, CharacterAttackTable> table_ = new Dictionary<int, CharacterAttackTable>();

	IEnumerator LoadTable()
	{
		// パッチが完了するのを待つ
		while(!PatchManager.Instance.IsLoadComplate)
		{
			yield return null;
		}


		TableManager.LoadComplateCB cb = TableListLoadComplateCB;
		TableManager.Instance.AddTable("charactersattack", cb);
	}

	public bool FindAttackTable(int attackTableID, out CharacterAttackTable CharacterAttack)
	{
		CharacterAttack	= null;
		if(null == table_)
		{
			return false;
		}

		return table_.TryGetValue(attackTableID, out CharacterAttack);
	}


	public void TableListLoadComplateCB(MagiTable.Table table)
	{
		// table_ is not cleared first, so a second callback adds rows into the groups that already
		// exist.
		foreach(int index1 in table.Line.Keys) {
			CharacterAttackTable.STable characterAttack = new CharacterAttackTable.STable();

			table.GetInt(out characterAttack.id, index1, "nID", false);

            table.GetString(out characterAttack.name, index1, "szName", false);
			table.GetInt(out characterAttack.addWeight, index1, "nAddWeight", false);
			int attackTableID;
			table.GetInt(out attackTableID, index1, "nAttackTable", false);

			// Reads szMethod01 through szMethod50 in order and stops at the first column that is
			// missing or empty, so an entry after a gap is never read.
			for(var i = 0; i < 50; i++)
			{
				string    index2 = string.Format("szMethod{0:D2}", i + 1);
				
				string method;
				if (table.GetString(out method, index1, index2, false)) 
				{
					if (method == string.Empty)
					{
						break;
					}
					
					CharacterAttackTable.SMethod smethod;
					// A malformed entry is logged with the table name and column and then skipped;
					// later columns still load.
					if(!ParserMethod(out smethod, method))
					{
						MagiDebug.LogError(string.Format("{0}, {1}", table.Name, index2));
					}
					else
					{
						// methods stays null for a row with no valid entry, so readers must allow
						// for that.
						if (characterAttack.methods == null)
						{
							characterAttack.methods = new List<CharacterAttackTable.SMethod>();
						}
						
						characterAttack.methods.Add(smethod);
					}
					
					}
					else
					{
						break;
					}
			}
			// Inside a group a row is keyed by the Animator hash of szName, so rows are told apart
			// by name rather than by nID.
			characterAttack.nameHash = Animator.StringToHash(characterAttack.name);

			if (!table_.ContainsKey(attackTableID))
			{
				CharacterAttackTable ccc = new CharacterAttackTable();
				ccc.AddTable(characterAttack.nameHash, characterAttack);
				table_.Add(attackTableID, ccc);
			}
			else
			{
				table_[attackTableID].AddTable(characterAttack.nameHash, characterAttack);
			}
		}

        // Signals LoadTableManager that this table is done, then unregisters it from TableManager
        // before flagging completion.
        if (LoadTableManager.Instance != null)
		{
			LoadTableManager.Instance.ActiveComplete = true;
		}

		TableManager.Instance.RemoveTable(table.Name);
		loadComplate_ = true;
	}

    public bool IsLoadComplate
    {
        get
        {
            return loadComplate_;
        }
    }

    //Tableのmethodの項目を1つパースして、methodにセットする
    public bool ParserMethod(out CharacterAttackTable.SMethod method, string methodString)
	{
		method = null;
		
		// Entries are '#'-separated: the first part names the method and the rest are its
		// arguments, so 'Shoot#12.5#3' gives frame 12.5 and shootID 3.
		string[] tmp = methodString.Split('#');
		if (tmp.Length < 1)
		{
			return false;
		}
		
		try
		{
		// Each case checks the exact part count first, so 'EnemyRising#2' or 'HitPause#1#2'
		// returns false before any object is made.
		switch (tmp[0])
		{
			case "EnemyPush":
				if(tmp.Length != 2)
				{
					return false;
				}
				
				method = new CharacterAttackTable.SMethodEnemyPush();
				method.method = tmp[0];
				CharacterAttackTable.SMethodEnemyPush tmp_EnemyPush = (method as CharacterAttackTable.SMethodEnemyPush);
				// Non-numeric text throws FormatException here, which is caught below and
				// returns false.
				tmp_EnemyPush.damageDist = Convert.ToSingle(tmp[1], CultureInfo.InvariantCulture);
				break;
				
			case "EnemyRising":
				if(tmp.Length != 3)
				{
					return false;
				}
				
				method = new CharacterAttackTable.SMethodEnemyRising();
				method.method = tmp[0];
				CharacterAttackTable.SMethodEnemyRising tmp_EnemyRising = (method as CharacterAttackTable.SMethodEnemyRising);
				tmp_EnemyRising.risingDist = Convert.ToSingle(tmp[1], CultureInfo.InvariantCulture);
				tmp_EnemyRising.risingAngle = Convert.ToSingle(tmp[2], CultureInfo.InvariantCulture);
				break;
				
			case "Shoot":
				if(tmp.Length != 3)
				{
					return false;
				}
				
				method = new CharacterAttackTable.SMethodShoot();
				method.method = tmp[0];
				CharacterAttackTable.SMethodShoot tmp_Shoot = (method as CharacterAttackTable.SMethodShoot);

				tmp_Shoot.frame = Convert.ToSingle(tmp[1], CultureInfo.InvariantCulture);
				// Convert.ToInt32 rejects '3.5' with FormatException, and a value beyond int range
				// throws OverflowException, which the catch below does not handle.
				tmp_Shoot.shootID = Convert.ToInt32(tmp[2], CultureInfo.InvariantCulture);
				break;

			case "HitPause":
				if(tmp.Length != 2)
				{
					return false;
				}
				
				method = new CharacterAttackTable.SHitPause();
				method.method = tmp[0];
				CharacterAttackTable.SHitPause tmp_HitPause = (method as CharacterAttackTable.SHitPause);
				
                tmp_HitPause.duration = Convert.ToSingle(tmp[1], CultureInfo.InvariantCulture);
				break;

			case "BigDamage":
				// BigDamage takes no arguments, so any text after a '#' makes it fail.
				if(tmp.Length != 1)
				{
					return false;
				}
				
				method = new CharacterAttackTable.SMethodBigDamage();
				method.method = tmp[0];
				break;

			// Unknown method names return false with method still null, and the caller logs the
			// column.
			default:
				return false;
		}
		}
		catch (FormatException)
		{
			return false;
		}
		
		return true;
	}

	// データの削除
	void OnDestroy()
	{
		// After this FindAttackTable returns false instead of reading the dictionary.
		instance_ = null;
		table_ = null;
	}
}
