using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Item counts that JsonUtility can save: the pairs are copied into the keys and values lists
    /// before saving and back after loading.
    /// </summary>
    [Serializable]
    public class DictionaryOfStringAndInt : Dictionary<Item, int>, ISerializationCallbackReceiver
    {
        public List<Item> keys = new List<Item>();
        public List<int> values = new List<int>();

        public void OnBeforeSerialize()
        {
            keys.Clear();
            values.Clear();
            foreach (KeyValuePair<Item, int> pair in this)
            {
                keys.Add(pair.Key);
                values.Add(pair.Value);
            }
        }

        public void OnAfterDeserialize()
        {
            Clear();
            for (int i = 0; i < keys.Count; i++)
            {
                this[keys[i]] = values[i];
            }
        }
    }
}
