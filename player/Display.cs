// The player's screen as text (the `show` command) and its pointer: finding an object by name and clicking,
// typing into or dragging it as NGUI's UICamera would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Display
{
	/// <summary>The top state, then the overlays and shared buttons that are open.</summary>
	static IEnumerable<GameObject> Sections ()
	{
		var states = (List<GameObject>) typeof (AppStateManager).GetField ("States", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (AppStateManager.Instance);
		if (states.Count > 0) yield return states[states.Count - 1];
		foreach (GameObject overlay in Scene.Overlays) if (overlay.activeInHierarchy) yield return overlay;
	}

	static IEnumerable<GameObject> Walk (GameObject go)
	{
		if (!go.activeInHierarchy) yield break;
		yield return go;
		foreach (Transform child in go.transform)
			foreach (GameObject inner in Walk (child.gameObject)) yield return inner;
	}

	static bool IsButton (GameObject go) { return go.GetComponent<BoxCollider> () != null; }

	public static string Show ()
	{
		var text = new StringBuilder ();
		bool top = true;
		foreach (GameObject section in Sections ())
		{
			var lines = new StringBuilder ();
			foreach (GameObject go in Walk (section))
			{
				UILabel label = go.GetComponent<UILabel> ();
				if (label != null && label.enabled && label.text.Trim ().Length > 0)
					lines.AppendLine ("  " + go.name + ": \"" + label.text.Replace ("\n", " | ") + "\"");
				if (IsButton (go) && !(top && go == section))
					lines.AppendLine ("  [" + go.name + "]" + (go.GetComponent<BoxCollider> ().enabled ? string.Empty : " (disabled)"));
			}
			if (top || lines.Length > 0) text.Append ("== " + section.name + "\n" + lines);
			top = false;
		}
		return text.ToString ();
	}

	/// <summary>The Nth active object of that name: on the screen first, then anywhere in the scene.</summary>
	public static GameObject Find (string name, int n)
	{
		List<GameObject> found = Sections ().SelectMany (Walk).Concat (Scene.Roots.SelectMany (Walk))
			.Where (go => go.name == name).Distinct ().ToList ();
		if (found.Count < n) throw new ArgumentException ("no active object named " + name + (n > 1 ? " #" + n : string.Empty));
		return found[n - 1];
	}

	public static void Click (GameObject go)
	{
		UICamera.Point (go);
		Input.PressMouseButton (0);
	}

	public static void Type (GameObject go, string text)
	{
		Click (go);
		Program.Run (0.2f);
		UICamera.Type (text + "\n");
	}

	public static void Drag (GameObject go)
	{
		UICamera.Point (go);
		UICamera.Drag (new Vector2 (-10f, 0f));
	}
}
