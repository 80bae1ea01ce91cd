/*
 * Reads the gear table once the patch step is done and keeps one row per gear code. Each row's
 * options are read in column order, up to three, until the first missing nOption column. The other
 * members turn row values into display data: slot count from grade, sprite names from shape and
 * attribute, and the option name string from the option type. FindTable returns false before the
 * load and after destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Loads "item", the gear table: one row per gear code with its grade, attribute, shape, name and
/// options.
/// </summary>
public class ItemTableManager : MonoBehaviour
{
    private static ItemTableManager instance_ = null;
    public static ItemTableManager Instance { get { return instance_; } }


    /// <summary>
    /// Gear attributes, and the reward kinds that reward and event tables store in the same
    /// column. The reward numbers are the same as in the global ItemType.
    /// </summary>
    public enum ItemType
    {
        Type_None = 0,

        // Gear attributes
        Type_Light = 1,
        Type_Fire = 2,
        Type_Wind = 3,
        Type_Dark = 4,
        Type_Earth = 5,
        Type_Water = 6,

        Type_Character_Reward = 21,
        Type_Gear_Reward = 22,

        Type_Random_Character = 26,
        Type_Random_Gear = 27,

        Type_Random_Character_Grade_3 = 73,
        Type_Random_Character_Grade_4 = 74,
        Type_Random_Character_Grade_5 = 75,
        Type_Random_Character_Grade_6 = 76,

        Type_Random_Item_Grade_2 = 82,
        Type_Random_Item_Grade_3 = 83,
        Type_Random_Item_Grade_4 = 84,
        Type_Random_Item_Grade_5 = 85,
        Type_Random_Item_Grade_6 = 86,

        Type_Random_Special_Character_Grade_3 = 93,
        Type_Random_Special_Character_Grade_4 = 94,
        Type_Random_Special_Character_Grade_5 = 95,
        Type_Random_Special_Character_Grade_6 = 96,
    }

    /// <summary>
    /// Gear shape. Shapes are the table's nShape numbers, 1 and up.
    /// </summary>
    public enum ItemShape
    {
        /// <summary>
        /// Shapes other than 0 have no named member; they are held as plain casts of the nShape
        /// number.
        /// </summary>
        Type_None = 0,
    }

    public class Option
    {
        public ItemOptionType option;
        public float value;
    }

    public class STable
    {
        public int id;
        public int grade;
        public ItemType type;
        public ItemShape shape;
        public int descString;
        /// <summary>
        /// Options 01 to 03: the two basic stats, then the bonus stat.
        /// </summary>
        public List<Option> optionList;
    }


    /// <summary>
    /// Caps the option columns read per row at nOption01 to nOption03.
    /// </summary>
    private const int MAX_OPTION_COUNT = 3;

    // Option names are strings 1007201 to 1007212, in ItemOptionType order.
    private const int OPTION_NAME_STRING_BASE = 1007200;


    private bool loadComplate_ = false;
    public bool IsLoadComplate
    {
        get { return loadComplate_; }
    }

    private Dictionary<int, STable> table_ = new Dictionary<int, STable>();


    void Awake()
    {
        instance_ = this;
    }

    void Start()
    {
        StartCoroutine("LoadTable");
    }

    private IEnumerator LoadTable()
    {
        while (!PatchManager.Instance.IsLoadComplate)
            yield return null;

        TableManager.LoadComplateCB cb = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable("item", cb);
    }

    public bool FindTable(int id, out STable table)
    {
        table = null;
        if (table_ == null)
            return false;

        return table_.TryGetValue(id, out table);
    }

    public int GetSlotCount(int grade)
    {
        // One slot per grade.
        return grade;
    }

    public string GetIconName(ItemShape shape)
    {
        // D2 pads to at least two digits: shape 3 gives "gear_shape_03" and shape 12 gives
        // "gear_shape_12", so the sprite names must follow this pattern.
        return string.Format("gear_shape_{0:D2}", (int)shape);
    }

    public string GetIconBgName(ItemType type)
    {
        // Same padding with the attribute number, so Fire (2) gives "gear_bg_02".
        return string.Format("gear_bg_{0:D2}", (int)type);
    }

    public int GetOptionNameString(ItemOptionType type)
    {
        // Adds the option number to the base, so Type_Hp_Ratio (6) gives 1007206.
        return OPTION_NAME_STRING_BASE + (int)type;
    }


    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        int tmp;

        table_.Clear();
        foreach (int key in table.Line.Keys)
        {
            STable stable = new STable();

            // The gear code is the row key itself, not a column.
            stable.id = key;
            table.GetInt(out stable.grade, key, "nGrade", false);
            table.GetInt(out tmp, key, "nType", false);
            stable.type = (ItemType)tmp;
            table.GetInt(out tmp, key, "nShape", false);
            stable.shape = (ItemShape)tmp;
            table.GetInt(out stable.descString, key, "nDescString", false);

            stable.optionList = new List<Option>();
            for (int i = 0; i < MAX_OPTION_COUNT; i++)
            {
                Option option = new Option();
                // Reading stops at the first option column that GetInt reports as not read, so a
                // row with nOption01 and nOption03 but no nOption02 keeps only one option; option
                // columns must follow each other without gaps.
                if (!table.GetInt(out tmp, key, string.Format("nOption{0:D2}", i + 1), false))
                    break;

                option.option = (ItemOptionType)tmp;
                table.GetFloat(out option.value, key, string.Format("fValue{0:D2}", i + 1), false);
                stable.optionList.Add(option);
            }

            // A repeated gear code makes Dictionary.Add throw and stops the load before
            // loadComplate_ is set.
            table_.Add(key, stable);
        }

        // ActiveComplete is set only when a LoadTableManager exists; the rows still load without
        // one.
        if (LoadTableManager.Instance != null)
            LoadTableManager.Instance.ActiveComplete = true;

        TableManager.Instance.RemoveTable(table.Name);
        loadComplate_ = true;
    }

    void OnDestroy()
    {
        instance_ = null;
        table_ = null;
    }
}
