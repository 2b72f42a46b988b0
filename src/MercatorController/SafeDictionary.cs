using System.Collections.Generic;

namespace MercatorController
{
	/// <summary>
	/// Dictionary whose indexer never throws on a missing key: reading it returns the default value of TValue,
	/// writing it adds the key/value pair.
	/// </summary>
	public class SafeDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IDictionary<TKey, TValue> // Based on Dictionary
	{
		public new TValue this[TKey key]
		{
			get
			{
				if (this.ContainsKey(key)) return base[key];
				return default(TValue);
			}
			set
			{
				if (this.ContainsKey(key)) base[key] = value;
				else this.Add(key, value);
			}
		}
	}
}
