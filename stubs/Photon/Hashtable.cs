// Stand-in for Photon PUN 1 (ExitGames.Client.Photon): Hashtable, the property table of rooms,
// players and events. A Dictionary<object, object> whose indexer gives null for a missing key and
// whose foreach yields DictionaryEntry.
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }

        public Hashtable(int capacity) : base(capacity) { }

        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }

        public new IEnumerator<DictionaryEntry> GetEnumerator()
        {
            foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
            {
                yield return new DictionaryEntry(pair.Key, pair.Value);
            }
        }

        public object Clone()
        {
            Hashtable copy = new Hashtable(Count);
            foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
            {
                copy[pair.Key] = pair.Value;
            }
            return copy;
        }

        public override string ToString()
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
            {
                parts.Add(pair.Key + "=" + pair.Value);
            }
            return "{" + string.Join(", ", parts) + "}";
        }
    }
}
