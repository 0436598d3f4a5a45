/*
 * Builds a hash code for a string dictionary by joining each key and value in enumeration order,
 * such as a1b2, and hashing the result.
 */
using System.Collections.Generic;
using System.Text;

namespace ExtensionMethods
{
	public static class Extensions
	{
		public static int GetCacheCode (this Dictionary<string, string> dict)
		{
			StringBuilder stuff = new StringBuilder ();
			foreach (KeyValuePair<string, string> kv in dict)
			{
				stuff.Append (kv.Key);
				stuff.Append (kv.Value);
			}
			return stuff.ToString ().GetHashCode ();
		}
	}
}
