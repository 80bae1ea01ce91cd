/*
 * Caches character parts tables by name and loads each one through TableManager the first time it
 * is asked for. LoadPartsTable answers a callback at once from the cache, or queues it under the
 * table name, and only the first request for a name starts a load. TableListLoadComplateCB builds
 * the table from the loaded rows, caches it, releases the raw table from TableManager and runs the
 * queued callbacks.
 */
using System.Collections.Generic;
using UnityEngine;

//================================
// 파츠툴에서 만들어짖는 프리팹의 첨조 테이블
//================================
public class PartsTableManager : MonoBehaviour {
	public delegate void LoadComplateCB(Magi.CharacterPartsTable table);

	// table을 쉽게 읽어오기 위해 key값은 int형이 아닌 string형입니다.
	private Dictionary<string, Magi.CharacterPartsTable> table_ = new Dictionary<string, Magi.CharacterPartsTable>();
	/// <summary>
	/// Callbacks waiting for a table, keyed by table name; a key being present means a load has
	/// already been requested.
	/// </summary>
	private Dictionary<string, List<LoadComplateCB>> loadComplateDB_ = new Dictionary<string, List<LoadComplateCB>>();

	private static PartsTableManager instance_ = null;

	public static PartsTableManager Instance {
		get { return instance_; }
	}

	void Awake() {
		instance_ = this;
	}

	public bool FindPartsTable(string name, out Magi.CharacterPartsTable characterCombo) {
		characterCombo = null;
		// table_ is null only after OnDestroy, so lookups then return false.
		if (table_ == null) {
			return false;
		}

		return table_.TryGetValue(name, out characterCombo);
	}

	// table load가 완료되 있으면 바로 cb가 호출 되고 없다면 loadComplateDB_에 등록하여 table load가 완료되면 cb가 호출됩니다.
	public void LoadPartsTable(string partsTableName, LoadComplateCB cb) {
		if (cb == null) {
			return;
		}

		Magi.CharacterPartsTable table;
		if (table_.TryGetValue(partsTableName, out table)) {
			cb(table);
			return;
		}
		// A load for this name is already in flight, so the callback joins its queue and no second
		// AddTable is issued.
		if (loadComplateDB_.ContainsKey(partsTableName)) {
			loadComplateDB_[partsTableName].Add(cb);
			return;
		}

		loadComplateDB_.Add(partsTableName, new List<LoadComplateCB>());
		loadComplateDB_[partsTableName].Add(cb);

		TableManager.Instance.AddTable(partsTableName, TableListLoadComplateCB);
	}

	public void TableListLoadComplateCB(MagiTable.Table table) {
		Magi.CharacterPartsTable characterParts = new Magi.CharacterPartsTable();
		Dictionary<int, Magi.CharacterPartsTable.STable> partsTable = new Dictionary<int, Magi.CharacterPartsTable.STable>();
		// Each row becomes an STable keyed by its nID column, so a repeated nID makes
		// Dictionary.Add throw.
		foreach (int i in table.Line.Keys) {
			Magi.CharacterPartsTable.STable sTable = new Magi.CharacterPartsTable.STable();

			table.GetInt(out sTable.id, i, "nID");
			table.GetString(out sTable.name, i, "szName");
			table.GetString(out sTable.prefab, i, "szPrefab");
			partsTable.Add(sTable.id, sTable);
		}

		characterParts.name = table.Name;
		characterParts.SetPartsTable(partsTable);
		table_.Add(characterParts.name, characterParts);

		TableManager.Instance.RemoveTable(table.Name);

		List<LoadComplateCB> waiting;
		if (!loadComplateDB_.TryGetValue(characterParts.name, out waiting)) {
			return;
		}
		foreach (var cb in waiting) {
			cb(characterParts);
		}

		// The key stays with an empty list; later requests are answered from table_, which is
		// checked before this queue.
		waiting.Clear();
	}

	void OnDestroy() {
		instance_ = null;
		table_ = null;
		loadComplateDB_ = null;
	}

	public void Reset()
	{
		table_.Clear();
		loadComplateDB_.Clear();
	}
}
