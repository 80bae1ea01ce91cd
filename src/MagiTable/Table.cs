/*
 * Reads the whole stream as UTF-8, splits it into lines, maps each header name to its column
 * position, and parses every later line into an SLineTable keyed by its first cell. ParseLine puts
 * each non-empty cell into the typed list its column prefix picks and records that list's index in
 * listIndex, or -1 for an empty or unparsable cell. Each getter goes through Find to that index
 * and reads the matching list; the type, split and vector getters build on GetString.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace MagiTable
{
/// <summary>
/// One data table: a UTF-8 text of tab-separated columns whose first line names the columns and whose
/// first column is the row key. The column's prefix gives its type: n int, i64 long, f float, sz
/// string, wsz text. An empty cell counts as missing. The getters' flag is the callers' own mark
/// (set where the column is required); a miss gives false either way.
/// </summary>
public class Table
{
    public string Name;
    public Dictionary<int, SLineTable> Line = new Dictionary<int, SLineTable>();

    // Column name -> position in each row's listIndex.
    private Dictionary<string, int> column_ = new Dictionary<string, int>();

    public Table(string name, Stream stream)
    {
        Name = name;

        string[] lines;
        using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
        {
            // "\r\n" is listed before "\n" so Windows line ends are matched whole;
            // RemoveEmptyEntries drops blank lines, so a trailing newline adds no row.
            lines = reader.ReadToEnd().Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }
        if (lines.Length == 0)
            return;

        string[] names = lines[0].Split('\t');
        // A repeated column name keeps its last position, since the indexer overwrites.
        for (int i = 0; i < names.Length; ++i)
            column_[names[i].Trim()] = i;

        for (int l = 1; l < lines.Length; ++l)
        {
            string[] cells = lines[l].Split('\t');
            int key;
            // A line whose first cell is not an integer is skipped.
            if (!int.TryParse(cells[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out key))
                continue;

            // With a repeated key the first row stays and each later one is logged and skipped.
            if (Line.ContainsKey(key))
            {
                MagiDebug.LogError(string.Format("{0} table key already {1}", name, key));
                continue;
            }
            Line.Add(key, ParseLine(names, cells));
        }
    }

    private static SLineTable ParseLine(string[] names, string[] cells)
    {
        SLineTable line = new SLineTable();
        for (int i = 0; i < names.Length; ++i)
        {
            // A row shorter than the header reads the missing columns as empty, so listIndex gets
            // exactly one entry per header column.
            string cell = i < cells.Length ? cells[i].Trim() : string.Empty;
            string column = names[i].Trim();
            int index = -1;

            if (cell.Length > 0)
            {
                // Both i64 and n columns land in listInt64; GetInt narrows later. sz and any other
                // prefix fall to the last branch. A cell that fails to parse keeps index -1 and so
                // reads as missing.
                if (column.StartsWith("i64") || column.StartsWith("n"))
                {
                    long value;
                    if (long.TryParse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                    {
                        // The index is the count before Add, the new value's position: columns
                        // nId, szName, nLevel with values 7, abc, 3 give listInt64 {7, 3},
                        // listString {"abc"} and listIndex {0, 0, 1}.
                        index = line.listInt64.Count;
                        line.listInt64.Add(value);
                    }
                }
                else if (column.StartsWith("f"))
                {
                    float value;
                    if (float.TryParse(cell, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        index = line.listFloat.Count;
                        line.listFloat.Add(value);
                    }
                }
                else if (column.StartsWith("wsz"))
                {
                    index = line.listWString.Count;
                    line.listWString.Add(cell);
                }
                else
                {
                    index = line.listString.Count;
                    line.listString.Add(cell);
                }
            }
            line.listIndex.Add(index);
        }
        return line;
    }

    /// <summary>The cell's index in its typed list, or -1 when the row, the column or the value is missing.</summary>
    private int Find(int line, string column, out SLineTable row)
    {
        int col;
        // row may come back null for an unknown key; the getters read it only when the index is 0
        // or more.
        if (Line.TryGetValue(line, out row) && column_.TryGetValue(column, out col) && col < row.listIndex.Count)
            return row.listIndex[col];
        return -1;
    }

    public bool GetInt64(out long value, int line, string column, bool flag = false)
    {
        SLineTable row;
        int index = Find(line, column, out row);
        // A missing cell gives 0 and false.
        value = index < 0 ? 0 : row.listInt64[index];
        return index >= 0;
    }

    public bool GetInt(out int value, int line, string column, bool flag = false)
    {
        long v;
        bool ret = GetInt64(out v, line, column, flag);
        // In the default unchecked context a value past the int range keeps only its low 32 bits,
        // e.g. 4294967297 becomes 1.
        value = (int)v;
        return ret;
    }

    public bool GetFloat(out float value, int line, string column, bool flag = false)
    {
        SLineTable row;
        int index = Find(line, column, out row);
        value = index < 0 ? 0f : row.listFloat[index];
        return index >= 0;
    }

    public bool GetString(out string value, int line, string column, bool flag = false)
    {
        SLineTable row;
        int index = Find(line, column, out row);
        value = index < 0 ? string.Empty : row.listString[index];
        return index >= 0;
    }

    public bool GetWString(out string value, int line, string column, bool flag = false)
    {
        SLineTable row;
        int index = Find(line, column, out row);
        value = index < 0 ? string.Empty : row.listWString[index];
        return index >= 0;
    }

    /// <summary>The cell holds a CharacterType name (POWER, SPEED, MAGIC); anything else is NONE.</summary>
    public bool GetCharacterType(out CharacterType value, int line, string column, bool flag = false)
    {
        string text;
        bool ret = GetString(out text, line, column, flag);
        value = CharacterType.NONE;
        // Upper-casing lets "power" match POWER; an unknown name gives NONE but still returns true
        // when the cell exists.
        if (ret && Enum.IsDefined(typeof(CharacterType), text.ToUpper()))
            value = (CharacterType)Enum.Parse(typeof(CharacterType), text.ToUpper());
        return ret;
    }

    public bool GetStringSplit(out string[] value, int line, string column, bool flag, char separator)
    {
        string text;
        bool ret = GetString(out text, line, column, flag);
        // A missing cell gives an empty array, so the split getters built on this loop zero times.
        value = ret ? text.Split(separator) : new string[0];
        return ret;
    }

    public bool GetIntSplit(out int[] value, int line, string column, bool flag, char separator)
    {
        string[] parts;
        bool ret = GetStringSplit(out parts, line, column, flag, separator);
        value = new int[parts.Length];
        for (int i = 0; i < parts.Length; ++i)
            int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out value[i]);
        return ret;
    }

    public bool GetFloatSplit(out float[] value, int line, string column, bool flag, char separator)
    {
        string[] parts;
        bool ret = GetStringSplit(out parts, line, column, flag, separator);
        value = new float[parts.Length];
        for (int i = 0; i < parts.Length; ++i)
            float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out value[i]);
        return ret;
    }

    /// <summary>Three numbers x, y, z; a missing one is 0.</summary>
    public bool GetVectorSplit(out Vector3 value, int line, string column, bool flag, char separator)
    {
        float[] parts;
        bool ret = GetFloatSplit(out parts, line, column, flag, separator);
        // "1.5,2" gives (1.5, 2, 0); parts past the third are ignored.
        value = new Vector3(parts.Length > 0 ? parts[0] : 0f, parts.Length > 1 ? parts[1] : 0f, parts.Length > 2 ? parts[2] : 0f);
        return ret;
    }
}
}
