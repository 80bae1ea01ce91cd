/*
 * Fills a lookup of chain-break skill rows once patching has finished. Start's coroutine polls
 * PatchManager each frame and then hands a callback to TableManager, which parses every line into
 * an STable keyed by the line key. FindTable reads that dictionary. IsLoadComplate turns true only
 * after the parse, and OnDestroy drops the dictionary, so FindTable then returns false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Loads "chainbreak_skill", the skills a team set effect fires: name, effect prefab and up to three
/// skill properties, in the columns of the character skill table plus nUseValue/nUseAddValue (the
/// character table id of a summon or a metamorphosis).
/// </summary>
public class ChainBreakSkillTableManager : MonoBehaviour
{
    private static ChainBreakSkillTableManager instance_ = null;
    public static ChainBreakSkillTableManager Instance { get { return instance_; } }


    public class STable
    {
        public int id;
        public int nNameString;
        public string effectPath;
        /// <summary>
        /// The effect goes under the UI root instead of the active character.
        /// </summary>
        public bool isUIEffect;
        public List<ESkillProperty> skillPropertyList;
    }


    /// <summary>
    /// Slots 01 to 03; columns numbered past the third are never read.
    /// </summary>
    private const int MAX_PROPERTY_COUNT = 3;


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
        TableManager.Instance.AddTable("chainbreak_skill", cb);
    }

    public bool FindTable(int id, out STable table)
    {
        table = null;
        if (table_ == null)
            return false;

        return table_.TryGetValue(id, out table);
    }


    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        // Scratch values reused for every row and every slot; each read overwrites them.
        int tmp;
        string text;

        // Clearing first lets a repeated callback replace the rows instead of adding keys that
        // already exist, which Dictionary.Add would reject by throwing.
        table_.Clear();
        foreach (int key in table.Line.Keys)
        {
            STable stable = new STable();

            // The id is the line key itself, not a column of the row.
            stable.id = key;
            table.GetInt(out stable.nNameString, key, "nNameString", false);
            table.GetString(out stable.effectPath, key, "szEffectPath", false);
            table.GetInt(out tmp, key, "nUIEffect", false);
            // Only a cell holding exactly 1 marks a UI effect; 0, 2 or any other number gives
            // false.
            stable.isUIEffect = tmp.Equals(1);

            // A property slot is read while its szSkillTypeNN cell is filled.
            stable.skillPropertyList = new List<ESkillProperty>();
            for (int i = 0; i < MAX_PROPERTY_COUNT; i++)
            {
                string index = string.Format("{0:D2}", i + 1);
                // The first empty type cell ends the row's slots. If szSkillType02 is empty, slot
                // 03 is skipped even when it is filled, and a row without szSkillType01 gets an
                // empty list.
                if (!table.GetString(out text, key, "szSkillType" + index, false))
                    break;

                ESkillProperty property = new ESkillProperty();
                property.SetType(text);
                table.GetString(out text, key, "szBaseStatus" + index, false);
                property.SetBaseStatus(text);
                table.GetInt(out tmp, key, "nTarget" + index, false);
                // As with nUIEffect, only the value 1 makes the property reach the whole team.
                property.isTeamEffect = tmp.Equals(1);
                table.GetFloat(out property.value, key, "fValue" + index, false);
                table.GetFloat(out property.addValue, key, "fAddValue" + index, false);
                table.GetInt(out property.useValue, key, "nUseValue" + index, false);
                table.GetInt(out property.useAddValue, key, "nUseAddValue" + index, false);
                table.GetFloat(out property.durationTime, key, "fDuration" + index, false);
                table.GetInt(out property.stringID, key, "nStringID" + index, false);
                table.GetString(out property.effectPath, key, "szAddEffect" + index, false);

                stable.skillPropertyList.Add(property);
            }

            table_.Add(key, stable);
        }

        if (LoadTableManager.Instance != null)
            LoadTableManager.Instance.ActiveComplete = true;

        TableManager.Instance.RemoveTable(table.Name);
        // Set last, after TableManager has been told to drop the raw table, so IsLoadComplate
        // means the dictionary is complete.
        loadComplate_ = true;
    }

    void OnDestroy()
    {
        instance_ = null;
        table_ = null;
    }
}
