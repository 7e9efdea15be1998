// Stand-in for ExitGames.Client.Photon.Hashtable (Photon stand-in, in-process): a Dictionary whose indexer gives null for a missing key.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() { }
		public Hashtable(int capacity) : base(capacity) { }

		public new object this[object key]
		{
			get { object value; return TryGetValue(key, out value) ? value : null; }
			set { base[key] = value; }
		}

		/// <summary>foreach over a Hashtable yields DictionaryEntry, as Photon's does.</summary>
		public new IEnumerator<DictionaryEntry> GetEnumerator()
		{
			foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this) yield return new DictionaryEntry(pair.Key, pair.Value);
		}

		public override string ToString()
		{
			return "{" + string.Join(", ", ((Dictionary<object, object>)this).Select(p => p.Key + "=" + p.Value)) + "}";
		}
	}
}
