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
				string caret = Caret (go);
				if (caret != null) lines.AppendLine ("  " + go.name + " caret: \"" + caret + "\"");
			}
			if (top || lines.Length > 0) text.Append ("== " + section.name + "\n" + lines);
			top = false;
		}
		return text.ToString ();
	}

	/// <summary>The text of the extended input or label in use, with | at the caret and [ ] around the selection.</summary>
	static string Caret (GameObject go)
	{
		UIInputExtended input = go.GetComponent<UIInputExtended> ();
		UILabelExtended label = go.GetComponent<UILabelExtended> ();
		string text;
		int caret;
		Vector2 selection;
		if (input != null && input == UIInputExtended.current && go.GetComponent<UIInput> ().selected)
		{
			text = go.GetComponent<UIInput> ().text;
			caret = input.caratTextPosition;
			selection = input.isTextSelected ? input.selection : new Vector2 (-1f, -1f);
		}
		else if (label != null && label == UILabelExtended.current)
		{
			text = go.GetComponent<UILabel> ().text;
			caret = label.caratTextPosition;
			selection = label.isTextSelected ? label.selection : new Vector2 (-1f, -1f);
		}
		else return null;
		var marked = new StringBuilder ();
		for (int i = 0; i <= text.Length; i++)
		{
			if (i == (int) selection.y) marked.Append (']');
			if (i == caret) marked.Append ('|');
			if (i == (int) selection.x) marked.Append ('[');
			if (i < text.Length) marked.Append (text[i] == '\n' ? " | " : text[i].ToString ());
		}
		return marked.ToString ();
	}

	/// <summary>The Nth active object of that name: on the screen first, then anywhere in the scene.</summary>
	public static GameObject Find (string name, int n)
	{
		List<GameObject> found = Sections ().SelectMany (Walk).Concat (Scene.Roots.SelectMany (Walk))
			.Where (go => go.name == name).Distinct ().ToList ();
		if (found.Count < n) throw new ArgumentException ("no active object named " + name + (n > 1 ? " #" + n : string.Empty));
		return found[n - 1];
	}

	/// <summary>Over the glyph in that column and line (from 0) of the object's label, or its input's label.</summary>
	public static Vector3 Glyph (GameObject go, int column, int line)
	{
		UIInput input = go.GetComponent<UIInput> ();
		UILabel label = input != null ? input.label : go.GetComponent<UILabel> ();
		Transform t = label.transform;
		return t.position + new Vector3 ((column + 0.5f) * label.font.glyphWidth * t.lossyScale.x, -(line + 0.5f) * label.font.lineHeight * t.lossyScale.y, 0f);
	}

	/// <summary>Clicks with that mouse button (0 left, 1 right) over the object's centre or the position given.</summary>
	public static void Click (GameObject go, int button = 0, Vector3? at = null)
	{
		UICamera.Point (go, at ?? go.transform.position);
		Input.PressMouseButton (button);
	}

	public static void DoubleClick (GameObject go, Vector3? at = null)
	{
		Click (go, 0, at);
		Program.Run (0.1f);
		Click (go, 0, at);
	}

	/// <summary>Selects the input (unless it has the focus already) and types the text, a character a frame, then Enter.</summary>
	public static void Type (GameObject go, string text)
	{
		if (UICamera.selectedObject != go)
		{
			Click (go);
			Program.Run (0.2f);
		}
		foreach (char c in text + "\n")
		{
			UICamera.Type (c.ToString ());
			Program.Run (1f / 30f);
		}
	}

	/// <summary>
	/// Presses the keys (KeyCode names joined by +, as LeftControl+C) together for a frame; Backspace and Return are
	/// typed too, as NGUI reads them from the typed text ("\b", "\n").
	/// </summary>
	public static void Key (string keys)
	{
		foreach (string name in keys.Split ('+'))
		{
			KeyCode key = Enum.Parse<KeyCode> (name, true);
			Input.PressKey (key);
			if (key == KeyCode.Backspace) UICamera.Type ("\b");
			if (key == KeyCode.Return) UICamera.Type ("\n");
		}
	}

	public static void Drag (GameObject go)
	{
		UICamera.Point (go);
		UICamera.Drag (new Vector2 (-10f, 0f));
	}
}
