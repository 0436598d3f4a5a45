/*
 * Stores up to ten strings under int keys, each expiring fifteen seconds after its last write;
 * reads drop expired entries, Prune sweeps them all, and a write that overflows capacity evicts
 * one. ExceptionWithCode pairs an integer code with a message.
 */
using System;
using System.Collections.Generic;

public class CacheManager
{
	private const int capacity = 10;
	private TimeSpan lifetime = TimeSpan.FromSeconds (15);
	Dictionary<int, string> cache;
	Dictionary<int, DateTime> timestamps;
	
	public CacheManager ()
	{
		cache = new Dictionary<int, string> ();
		timestamps = new Dictionary<int, DateTime> ();
	}
	
	public bool Contains (int index)
	{
		return timestamps.ContainsKey (index);
	}
	
	public bool Remove (int index)
	{
		cache.Remove (index);
		return timestamps.Remove (index);
	}
	
	public void Prune ()
	{
		// Keys are gathered first because the dictionary cannot be changed while it is being
		// enumerated.
		List<int> expired = new List<int> ();
		foreach (KeyValuePair<int, DateTime> kv in timestamps)
		{
			if (kv.Value < DateTime.Now)
			{
				expired.Add (kv.Key);
			}
		}
		foreach (int key in expired)
		{
			Remove (key);
		}
	}
	
	public string this[int index]
	{
		get
		{
			DateTime time;
			if (timestamps.TryGetValue (index, out time))
			{
				if (time > DateTime.Now)
				{
					return cache[index];
				}
				else
				{
					Remove (index);
				}
			}
			return null;
		}
		set
		{
			timestamps[index] = DateTime.Now + lifetime;
			cache[index] = value;
			// One eviction per write: an eleventh entry takes Count to 11, and one removal brings
			// it back to 10.
			if (timestamps.Count > capacity)
			{
				KeyValuePair<int, DateTime> oldest = new KeyValuePair<int, DateTime> (0, DateTime.MaxValue);
				foreach (KeyValuePair<int, DateTime> kv in timestamps)
				{
					// An expired entry is evicted first; returning at once avoids enumerating the
					// dictionary after changing it.
					if (kv.Value < DateTime.Now)
					{
						Remove (kv.Key);
						return;
					}
					else
					if (kv.Value < oldest.Value)
					{
						oldest = kv;
					}
				}
				Remove (oldest.Key);
			}
		}
	}
}

public class ExceptionWithCode
{
	public ExceptionWithCode (int code, string message)
	{
		Code = code;
		Message = message;
	}

	public int Code { get; set; }

	public string Message { get; set; }

	public override string ToString ()
	{
		return Code + ": " + Message;
	}
}
