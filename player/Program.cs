// The player: does for Mantra what the Unity player does with its scene. It builds the scene in code (Scene*.cs),
// runs the frame loop at 30 frames a second and reads commands, one a line, from standard input:
//   show | click NAME [N] [at COL [LINE]] | rclick ... | dclick ... | type NAME TEXT | key KEY[+KEY] | drag NAME |
//   wait SECONDS | quit
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
	const float FrameTime = 1f / 30f;

	public static void Main ()
	{
		var commands = new BlockingCollection<string> ();
		new Thread (() =>
		{
			string line;
			while ((line = Console.ReadLine ()) != null) commands.Add (line);
			commands.Add ("quit");
		}) { IsBackground = true }.Start ();

		Scene.Build ();
		Run (1f);
		while (true)
		{
			string line = commands.Take ().Trim ();
			if (line.Length == 0 || line.StartsWith ("#")) continue;
			Console.WriteLine ("> " + line);
			if (line == "quit") break;
			try
			{
				Run (Command (line));
			}
			catch (Exception e)
			{
				Console.WriteLine ("! " + e.Message);
			}
		}
	}

	/// <summary>Runs the frames in real time for that many seconds.</summary>
	public static void Run (float seconds)
	{
		var clock = Stopwatch.StartNew ();
		for (int frame = 0; frame * FrameTime < seconds; frame++)
		{
			Engine.Step (FrameTime);
			int wait = (int) ((frame + 1) * FrameTime * 1000 - clock.ElapsedMilliseconds);
			if (wait > 0) Thread.Sleep (wait);
		}
	}

	/// <summary>click, rclick (right) or dclick (double): NAME [N] [at COL [LINE]] (over that glyph of its text).</summary>
	static void Pointer (string command, string[] words)
	{
		int i = Array.IndexOf (words, "at");
		GameObject go = Pointer (i > 0 ? words[..i] : words);
		Vector3? at = null;
		if (i > 0) at = Display.Glyph (go, int.Parse (words[i + 1]), i + 2 < words.Length ? int.Parse (words[i + 2]) : 0);
		if (command == "dclick") Display.DoubleClick (go, at);
		else Display.Click (go, command == "rclick" ? 1 : 0, at);
	}

	// NAME (may hold spaces) [N]
	static GameObject Pointer (string[] words)
	{
		if (words.Length > 1 && int.TryParse (words[^1], out int n)) return Display.Find (string.Join (" ", words[..^1]), n);
		return Display.Find (string.Join (" ", words), 1);
	}

	/// <summary>Does the command; answers how long the frames run before the next one.</summary>
	static float Command (string line)
	{
		string[] words = line.Split (' ', 3, StringSplitOptions.RemoveEmptyEntries);
		switch (words[0])
		{
			case "show":
				Console.Write (Display.Show ());
				return 0f;
			case "click":
			case "rclick":
			case "dclick":
				Pointer (words[0], line.Split (' ', StringSplitOptions.RemoveEmptyEntries)[1..]);
				return 0.6f;
			case "type":
				Display.Type (Display.Find (words[1], 1), words.Length > 2 ? words[2] : string.Empty);
				return 0.6f;
			case "key":
				Display.Key (words[1]);
				return 0.3f;
			case "drag":
				Display.Drag (Display.Find (words[1], words.Length > 2 ? int.Parse (words[2]) : 1));
				return 0.6f;
			case "wait":
				return float.Parse (words[1], System.Globalization.CultureInfo.InvariantCulture);
			default:
				throw new ArgumentException ("unknown command " + words[0]);
		}
	}
}
