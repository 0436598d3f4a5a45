// Stand-in for the Unity engine (not the engine): Time, Debug, Application, Screen, PlayerPrefs (a JSON file in
// the folder the setting MANTRA_DATA names), Input (as the player feeds it, for one frame), WaitForSeconds and
// WWW (a real HTTP request; the setting MANTRA_SERVER replaces scheme, host and port of every request).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }

		public static float deltaTime { get; internal set; }

		public static int frameCount { get; internal set; }
	}

	public static class Debug
	{
		public static void Log (object message) { Console.Error.WriteLine (message); }

		public static void LogError (object message) { Console.Error.WriteLine ("Error: " + message); }

		public static void LogException (Exception exception) { Console.Error.WriteLine ("Exception: " + exception); }
	}

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable ("MANTRA_DATA");
				if (string.IsNullOrEmpty (path)) path = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.UserProfile), ".mantra");
				Directory.CreateDirectory (path);
				return path;
			}
		}

		/// <summary>
		/// The address is only printed to standard output here, while Unity opens it in the system
		/// browser.
		/// </summary>
		public static void OpenURL (string url) { Console.WriteLine ("OpenURL " + url); }
	}

	public static class Screen
	{
		/// <summary>
		/// Both sizes are fixed here, at 1024 by 768, while Unity reports the real size of the
		/// window.
		/// </summary>
		public static int width { get { return 1024; } }

		public static int height { get { return 768; } }

		public static bool showCursor { get; set; } = true;
	}

	public static class PlayerPrefs
	{
		static string loadedFrom;
		static Dictionary<string, string> values;

		static Dictionary<string, string> Table ()
		{
			string file = Path.Combine (Application.persistentDataPath, "PlayerPrefs.json");
			if (file != loadedFrom)
			{
				loadedFrom = file;
				values = File.Exists (file) ? JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (file)) : null;
				values = values ?? new Dictionary<string, string> ();
			}
			return values;
		}

		public static string GetString (string key, string defaultValue = "") { return Table ().TryGetValue (key, out string v) ? v : defaultValue; }

		/// <summary>
		/// Each call writes the whole table to the file at once here, while Unity keeps changes in
		/// memory until PlayerPrefs.Save or quitting.
		/// </summary>
		public static void SetString (string key, string value)
		{
			Table ()[key] = value;
			File.WriteAllText (loadedFrom, JsonSerializer.Serialize (values));
		}

		public static void DeleteAll ()
		{
			Table ().Clear ();
			File.WriteAllText (loadedFrom, "{}");
		}
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete, UpArrow, DownArrow, RightArrow, LeftArrow, Home, End,
		A, C, V, X, RightShift, LeftShift, RightControl, LeftControl
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode> (), down = new HashSet<KeyCode> ();
		static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];

		public static Vector3 mousePosition { get; set; }

		public static bool GetKey (KeyCode key) { return held.Contains (key); }

		public static bool GetKeyDown (KeyCode key) { return down.Contains (key); }

		public static bool GetMouseButton (int button) { return mouseHeld[button]; }

		public static bool GetMouseButtonDown (int button) { return mouseDown[button]; }

		public static bool GetMouseButtonUp (int button) { return mouseUp[button]; }

		/// <summary>Fed by the player: the key is down and held for the next frame, up on the one after.</summary>
		public static void PressKey (KeyCode key)
		{
			held.Add (key);
			down.Add (key);
		}

		/// <summary>Fed by the player: the button is down and held for the next frame, up on the one after.</summary>
		public static void PressMouseButton (int button)
		{
			mouseHeld[button] = true;
			mouseDown[button] = true;
		}

		internal static void EndFrame ()
		{
			held.Clear ();
			down.Clear ();
			for (int i = 0; i < 3; i++)
			{
				mouseUp[i] = mouseHeld[i];
				mouseHeld[i] = mouseDown[i] = false;
			}
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class WWW
	{
		static readonly HttpClient client = new HttpClient ();
		volatile bool done;

		public WWW (string url) : this (url, null) { }

		public WWW (string url, byte[] postData)
		{
			string server = Environment.GetEnvironmentVariable ("MANTRA_SERVER");
			if (!string.IsNullOrEmpty (server)) url = Regex.Replace (url, @"^https?://[^/]+", server.TrimEnd ('/'));
			Send (url, postData);
		}

		async void Send (string address, byte[] postData)
		{
			try
			{
				HttpResponseMessage response;
				if (postData == null) response = await client.GetAsync (address);
				else
				{
					var content = new ByteArrayContent (postData);
					content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue ("application/x-www-form-urlencoded");
					response = await client.PostAsync (address, content);
				}
				bytes = await response.Content.ReadAsByteArrayAsync ();
				text = System.Text.Encoding.UTF8.GetString (bytes);
				if (!response.IsSuccessStatusCode) error = (int) response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
				text = string.Empty;
			}
			done = true;
		}

		public bool isDone { get { return done; } }

		public string text { get; private set; }

		public byte[] bytes { get; private set; }

		public string error { get; private set; }
	}
}
