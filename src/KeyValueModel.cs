/*
 * Simple pair of strings with an empty constructor and one that fills both.
 */
using UnityEngine;

public class KeyValueModel
{
		public string key;
		public string value;
    public KeyValueModel() { }
    public KeyValueModel(string key, string val) { this.key = key; this.value = val; }
}
