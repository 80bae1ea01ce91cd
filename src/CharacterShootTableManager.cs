/*
 * Loads the "charactershoot" table after patching and keeps one CTable per row, keyed by its nID.
 * The table load follows a fixed order. The LoadTable coroutine polls PatchManager, then registers
 * TableListLoadComplateCB with TableManager. The callback reads the numeric columns directly,
 * splits szRotateSpeed into a Vector3 and maps the szCategory and szDirection strings onto enums.
 * It finishes by signalling LoadTableManager and unregistering the table. TryGetValue serves
 * lookups.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Magi;

public class CharacterShootTableManager : MonoBehaviour 
{
	public enum Category
	{
		NONE,
		LINE,
		PARABOLA,
		GUIDE,
	}

	public enum DirectionType
	{
		Forward,
		Left,
		Right,
		Back,
		Random,
	}

	public class MethodType
	{
		public int method;
		public int activeType;

		//スプリットする場合
		public int splitID;
		public int splitCount;
	}

	//テーブル
	public class CTable
	{
		//ID
		public int id;
		public string dummyName;
		public string prefabFile;

		//ぷろぱてぃ
		public Category category;
		public DirectionType dType;
		//何発だす?
		public int count;
		public float lifeTime;
		//移動速度
		public float moveSpeed;
		public float value;
		public float value2;
		//回転速度
		public Vector3 rotateSpeed;
	}

	// シングルトンオブジェクト
	static CharacterShootTableManager _instance = null;
	static public CharacterShootTableManager Instance{
		get {
			return _instance;
		}
	}

	void Awake(){
		_instance = this;
	}

	void OnDestroy(){
        _instance = null;
		table_ = null;
	}

    void Start()
    {
        StartCoroutine("LoadTable");
    }

    private bool loadComplate_ = false;
	//テーブル
	private Dictionary<int, CTable> table_ = new Dictionary<int, CTable>();

	IEnumerator LoadTable()
	{
		// パッチが完了するのを待つ
		while(!PatchManager.Instance.IsLoadComplate)
		{
			yield return null;
		}


		TableManager.LoadComplateCB cb = TableListLoadComplateCB;
		TableManager.Instance.AddTable("charactershoot", cb);
	}

	//取得
	public bool TryGetValue(int tableID, out CTable table)
	{
		// Returns false rather than throwing once OnDestroy has set table_ to null.
		table = null;
		if(null == table_)
		{
			return false;
		}
		
		return table_.TryGetValue(tableID, out table);
	}

	public void TableListLoadComplateCB(MagiTable.Table table) {
		// Clearing first makes a repeated callback replace the data instead of adding to it.
		table_.Clear();

		foreach(int index1 in table.Line.Keys) {

			CTable val = new CTable();
			
			table.GetInt(out val.id, index1, "nID", false);
			table.GetString(out val.dummyName, index1, "szDummyName", false);
			table.GetString(out val.prefabFile, index1, "szPrefab", false);
			
			string category;
			string direction;
			table.GetString(out category, index1, "szCategory", false);
			table.GetString(out direction, index1, "szDirection", false);
			table.GetInt(out val.count, index1, "nCount", false);
			table.GetFloat(out val.lifeTime, index1, "fLifeTime", false);
			table.GetFloat(out val.moveSpeed, index1, "fMoveSpeed", false);
			table.GetFloat(out val.value, index1, "fValue", false);
			table.GetFloat(out val.value2, index1, "fValue2", false);
			
			float[] tmp;
			// szRotateSpeed holds three '#'-separated floats, so '0#90#0' becomes (0, 90, 0); any
			// other count logs the row key and leaves rotateSpeed at zero.
			if(table.GetFloatSplit(out tmp, index1, "szRotateSpeed", false, '#')) {
				if (tmp.Length == 3)
				{
					val.rotateSpeed = new Vector3(tmp[0], tmp[1], tmp[2]);
				} else {
					MagiDebug.LogError(string.Format("CharacterShoot id={0}, szRotateSpeed.Length != 3",index1));
				}
			}
			
			// An unknown category is logged and left at NONE, the enum's first member and so the
			// field's default value.
			switch(category) {
				case "LINE":
					val.category = Category.LINE;
					break;
					
				case "PARABOLA":
					val.category = Category.PARABOLA;
					break;
					
				    case "GUIDE":
					val.category = Category.GUIDE;
					break;
					
				    case "NONE":
					val.category = Category.NONE;
					break;
					
				    default:
					MagiDebug.LogError("Shoot category error.");
					break;
			}

			// An unknown direction is not logged and stays at Forward, the field's default value.
			switch(direction)
			{
			case "Forward":
				val.dType = DirectionType.Forward;
				break;
			case "Left":
				val.dType = DirectionType.Left;
				break;
			case "Right":
				val.dType = DirectionType.Right;
				break;
			case "Back":
				val.dType = DirectionType.Back;
				break;
			case "Random":
				val.dType = DirectionType.Random;
				break;
			}
			
			// Dictionary.Add throws if two rows share the same nID.
			table_.Add(val.id, val);
		}

		if(LoadTableManager.Instance != null) {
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
}
