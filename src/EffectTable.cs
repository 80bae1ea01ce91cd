/*
 * Holds effect rows (CTable) in a dictionary supplied whole by SetEffectTable, and looks rows up
 * by animator state name hash.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectTable {
    public class CTable {
        //index
        public int id;
        
        public float normalizedTime;
        public string stateName;
        public int stateNameHash;
        public string dummy;
        
        public float frame;
        public bool attachParent;
        public int category;
        public Vector3 offset;
        public Vector3 rotate;
        public Vector3 scale;
        
        public string effectFile;
        public int effectFileHash;
    }

    public string name;
    private Dictionary<int, CTable> effecttable_;

    public void SetEffectTable(Dictionary<int, CTable> effecttable) {
        this.effecttable_ = effecttable;
    }

    /// <summary>
    /// Uses stateNameHash directly as the dictionary key, so the table must be keyed that way.
    /// Returns false with table null when the key is absent, and throws NullReferenceException if
    /// SetEffectTable was never called.
    /// </summary>
    public bool FindEffect(int stateNameHash, out CTable table) {
        table = null;
        return effecttable_.TryGetValue(stateNameHash, out table);
    }

		~EffectTable()
		{
			effecttable_ = null;
		}
}
