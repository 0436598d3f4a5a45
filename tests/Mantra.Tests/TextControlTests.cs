/*
 * Drives the login form's extended text inputs, and extended labels the tests add, with mouse
 * clicks over glyphs, key presses and typing, and reads back the caret, the selection, the text
 * and the right-click menu. Each action first lets frames run, so the next input is not merged
 * into a double click. Each test starts the app anew through TestServer.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The text controls on the login form's extended inputs (and on a selectable label), driven as the player does:
// clicks over a glyph, key presses, typing, right clicks into the text menu.
public class TextControlTests
{
	static GameObject Email { get { return Display.Find ("Email", 1); } }

	static UIInputExtended Input { get { return Email.GetComponent<UIInputExtended> (); } }

	static string Text { get { return Email.GetComponent<UIInput> ().text; } }

	static void Frames (int count = 3)
	{
		// Frames run at a fixed 1/30 of a second, so 16 frames is just over half a second.
		int frame = Time.frameCount;
		TestServer.Run (() => Time.frameCount >= frame + count);
	}

	static void Key (string keys, int times = 1)
	{
		for (int i = 0; i < times; i++)
		{
			Display.Key (keys);
			Frames ();
		}
	}

	// Half a second after the last click, so as not to make a double click.
	static void Click (GameObject go, int column, int line = 0, int button = 0)
	{
		Frames (16);
		// Display.Glyph gives the point over the glyph at that column and line.
		Display.Click (go, button, Display.Glyph (go, column, line));
		Frames ();
	}

	static void DoubleClick (GameObject go, int column, int line = 0)
	{
		Frames (16);
		Display.DoubleClick (go, Display.Glyph (go, column, line));
		Frames ();
	}

	static string[] Menu ()
	{
		// Lists each menu entry by its collider's name, with " (off)" added where the collider is
		// disabled.
		return Display.Find ("Drop-down List", 1).GetComponentsInChildren<BoxCollider> ().Select (c => c.name + (c.enabled ? "" : " (off)")).ToArray ();
	}

	static void StartTyped (string text)
	{
		TestServer.StartApp ();
		Display.Type (Email, text);
		// Column 30 lies past the end of the typed text, so the caret goes to the end.
		Click (Email, 30);
	}

	[Fact]
	public void TypingPutsTheCaretAfterTheTextAndBackspaceDeletesBeforeIt ()
	{
		TestServer.StartApp ();
		Click (Email, 0);
		// The second click lands in the field that already has the focus, and it must insert
		// nothing.
		Click (Email, 0);								// into the empty field that has the focus: nothing added
		Frames (16);
		Display.Type (Email, "hello big");
		Assert.Equal (9, Input.caratTextPosition);
		Display.Type (Email, " world");
		Assert.Equal ("hello big world", Text);
		Assert.Equal (15, Input.caratTextPosition);

		// A click over glyph 4 puts the caret after the "o", at position 5, so Backspace removes
		// that "o" and leaves the caret at 4.
		Click (Email, 4);
		Key ("Backspace");
		Assert.Equal ("hell big world", Text);
		Assert.Equal (4, Input.caratTextPosition);
	}

	[Fact]
	public void ArrowsHomeAndEndMoveTheCaret ()
	{
		StartTyped ("hello big world");
		Assert.Equal (15, Input.caratTextPosition);
		Key ("LeftArrow");
		Assert.Equal (14, Input.caratTextPosition);
		Key ("RightArrow");
		Assert.Equal (15, Input.caratTextPosition);
		Key ("Home");
		Assert.Equal (0, Input.caratTextPosition);
		Key ("End");
		// End goes to the end of the whole text, position 15.
		Assert.Equal (15, Input.caratTextPosition);
		Assert.False (Input.isTextSelected);
	}

	[Fact]
	public void ShiftArrowsAndControlASelect ()
	{
		StartTyped ("hello big world");
		Key ("LeftShift+LeftArrow", 5);
		// Five Shift+Left presses from the end select "world".
		Assert.Equal ("world", Input.selectedText);
		Key ("LeftShift+Home");
		Assert.Equal ("hello big world", Input.selectedText);
		// An arrow key without Shift clears the selection.
		Key ("RightArrow");
		Assert.False (Input.isTextSelected);
		Key ("Home");
		Key ("LeftControl+A");
		Assert.Equal ("hello big world", Input.selectedText);
	}

	[Fact]
	public void ControlCCopiesControlXCutsControlVPastes ()
	{
		StartTyped ("hello big world");
		Key ("LeftShift+LeftArrow", 5);
		Key ("LeftControl+C");
		Key ("Home");
		Key ("LeftControl+V");
		// Pasting "world" at the start leaves the caret at 5. Shift+Right five times then selects
		// "hello", and cutting it leaves "world big world".
		Assert.Equal ("worldhello big world", Text);

		Key ("LeftShift+RightArrow", 5);
		Key ("RightControl+X");
		Assert.Equal ("world big world", Text);
		Key ("End");
		Key ("LeftControl+V");
		Assert.Equal ("world big worldhello", Text);
	}

	[Fact]
	public void ADoubleClickSelectsAllTheNextTheWord ()
	{
		StartTyped ("hello big world");
		Frames (16);
		// The first double click selects the whole text, and a second double click selects the
		// word under the mouse.
		Display.DoubleClick (Email, Display.Glyph (Email, 30, 0));
		Frames ();
		Assert.Equal ("hello big world", Input.selectedText);
		Frames (16);
		Display.DoubleClick (Email, Display.Glyph (Email, 30, 0));
		Frames ();
		Assert.Equal ("world", Input.selectedText);
		DoubleClick (Email, 8);
		DoubleClick (Email, 8);							// from the word's start to the mouse
		Assert.Equal ("big", Input.selectedText);
	}

	[Fact]
	public void TheMenuOffersWhatAppliesAndDoesIt ()
	{
		new TextEditor ().Copy ();						// an empty clipboard
		StartTyped ("hello big world");
		Click (Email, 30, 0, 1);
		// With nothing selected and an empty clipboard, only Select All is enabled.
		Assert.Equal (new[] { "Cut (off)", "Copy (off)", "Paste (off)", "Select All" }, Menu ());
		TestServer.Click ("Select All");
		Assert.Equal ("hello big world", Input.selectedText);

		Click (Email, 30, 0, 1);
		Assert.Equal (new[] { "Cut", "Copy", "Paste (off)", "Select All" }, Menu ());
		TestServer.Click ("Copy");
		Key ("Home");
		Click (Email, 30, 0, 1);
		// Home clears the selection, and the clipboard now holds text, so only Paste and Select
		// All are enabled.
		Assert.Equal (new[] { "Cut (off)", "Copy (off)", "Paste", "Select All" }, Menu ());
		TestServer.Click ("Paste");
		Assert.Equal ("hello big worldhello big world", Text);

		// The paste at the start left the caret at 15, so four Shift+Left presses select positions
		// 11 to 14.
		Key ("LeftShift+LeftArrow", 4);
		Click (Email, 30, 0, 1);
		TestServer.Click ("Cut");
		Assert.Equal ("hello big worldhello big world".Remove (11, 4), Text);
		// Choosing a menu entry closes the menu.
		Assert.Null (GameObject.Find ("Drop-down List"));
	}

	[Fact]
	public void ASelectableLabelCopiesItsSelectedText ()
	{
		TestServer.StartApp ();
		GameObject go = new GameObject ("Description");
		go.transform.SetParent (Email.transform.parent, false);
		UILabel label = go.AddComponent<UILabel> ();
		label.font = Email.GetComponent<UIInput> ().label.font;
		label.text = "Sit quietly and breathe";
		UILabelExtended selectable = Scene.ExtendLabel (label);

		// Column 40 lies past the label's end, so the caret shows at its end.
		Click (go, 40);
		UILabel carat = Display.Find ("Description_Carat", 1).GetComponent<UILabel> ();
		Assert.True (carat.enabled && carat.alpha == 1f);
		Key ("LeftShift+LeftArrow", 7);
		Assert.Equal ("breathe", selectable.selectedText);
		Click (go, 40, 0, 1);
		// A label offers only Copy and Select All, since its text cannot be changed.
		Assert.Equal (new[] { "Copy", "Select All" }, Menu ());
		TestServer.Click ("Copy");
		// The click at column 0 puts the caret in the still empty field, so the paste gives just
		// "breathe".
		Click (Email, 0);
		Key ("LeftControl+V");
		Assert.Equal ("breathe", Text);

		Click (go, 0);
		Key ("LeftControl+A");
		Key ("LeftControl+C");
		Click (Email, 30);
		Key ("LeftControl+V");
		// Appended at the end of the Email text, while the label's own text stays as it was.
		Assert.Equal ("breatheSit quietly and breathe", Text);
		Assert.Equal ("Sit quietly and breathe", label.text);

		DoubleClick (go, 10);
		DoubleClick (go, 10);
		// Column 10 is the last letter of "quietly", positions 4 to 10.
		Assert.Equal ("quietly", selectable.selectedText);
		label.lineWidth = 6;							// 12 glyphs a line: "Sit quietly" over "and breathe"
		Click (go, 1, 1);
		// The second line starts at 12 ("Sit quietly " is 12 glyphs long), so the glyph at column
		// 1 gives 12 + 2 = 14.
		Assert.Equal (14, selectable.caratTextPosition);
		DoubleClick (go, 10, 1);
		DoubleClick (go, 10, 1);
		Assert.Equal ("breathe", selectable.selectedText);
		Assert.Equal ("Sit quietly and breathe", label.text);
	}

	[Fact]
	public void CaretAndSelectionAcrossLines ()
	{
		TestServer.StartApp ();
		Email.GetComponent<UIInput> ().text = "first line\nsecond\nthird line";
		Click (Email, 3, 1);							// over the "o" of "second": the caret after it
		Assert.Equal (15, Input.caratTextPosition);
		Assert.Equal (1, Input.lineOfCarat);
		Key ("UpArrow");
		Assert.Equal (4, Input.caratTextPosition);
		Key ("DownArrow", 2);
		Assert.Equal (22, Input.caratTextPosition);
		Key ("UpArrow", 2);
		Key ("UpArrow");								// no line above: stays
		Assert.Equal (4, Input.caratTextPosition);
		Key ("End");
		Key ("UpArrow");								// past the end of "second": at its end
		Assert.Equal (17, Input.caratTextPosition);

		Key ("Home");
		Key ("RightArrow", 4);
		Key ("LeftShift+DownArrow");
		// From 4, Shift+Down reaches 15, which selects positions 4 to 14.
		Assert.Equal ("t line\nseco", Input.selectedText);
		Frames ();
		// The selection's background, a box for each line, beside the label at (-20, 0.5) (a glyph 0.5 wide, a line 1 high)
		var boxes = Email.GetComponentsInChildren<UITexture> ().Where (t => t.alpha > 0f).OrderBy (t => t.name)
			.Select (t => (Vector2) t.transform.localPosition + " " + (Vector2) t.transform.localScale).ToArray ();
		// The first box covers 6 glyphs, 3 wide, centred at -20 + 2 + 1.5. The second covers 4
		// glyphs, 2 wide, centred at -19, one line down.
		Assert.Equal (new[] { new Vector2 (-16.5f, 0f) + " " + new Vector2 (3f, 1f), new Vector2 (-19f, -1f) + " " + new Vector2 (2f, 1f) }, boxes);

		DoubleClick (Email, 5, 1);
		DoubleClick (Email, 5, 1);
		Assert.Equal ("second", Input.selectedText);
	}

	[Fact]
	public void AWrappedLineIsNoNewLineOfTheText ()
	{
		TestServer.StartApp ();
		UILabel label = Email.GetComponent<UIInput> ().label;
		label.multiLine = true;
		label.lineWidth = 5;							// 10 glyphs a line: "hello big" over "world"
		Email.GetComponent<UIInput> ().text = "hello big world";
		Click (Email, 2, 1);
		// "world" starts at 10, so the glyph at column 2 gives 13.
		Assert.Equal (13, Input.caratTextPosition);
		Key ("UpArrow");
		// The wrap does not count as a character, so UpArrow gives column 3.
		Assert.Equal (3, Input.caratTextPosition);
		Assert.Equal ("hello big world", Text);
	}

	[Fact]
	public void HoveringAnInputShowsTheTextCursor ()
	{
		TestServer.StartApp ();
		UICamera.Point (Email);
		Frames ();
		Assert.Equal (1f, Display.Find ("TextCursor", 1).GetComponent<UISprite> ().alpha);
	}

	// A multi-line input with the classic carat (a character in its text), beside the login form's
	static UIInputExtended Classic ()
	{
		GameObject go = new GameObject ("Note");
		// Kept inactive until it is extended and flagged classic, then activated at the end.
		go.SetActive (false);
		go.transform.SetParent (Email.transform.parent, false);
		go.AddComponent<BoxCollider> ();
		UIInput input = go.AddComponent<UIInput> ();
		input.label = new GameObject ("NoteText").AddComponent<UILabel> ();
		input.label.transform.SetParent (go.transform, false);
		input.label.font = Email.GetComponent<UIInput> ().label.font;
		UIInputExtended classic = Scene.ExtendInput (input, 40f, 3f);
		classic.useClassicCarat = true;
		go.SetActive (true);
		return classic;
	}

	[Fact]
	public void TheClassicCaratStaysOutOfTheText ()
	{
		TextWriter stderr = Console.Error, errors = new StringWriter ();
		// Captures error output, because the test fails if any exception text appears there.
		Console.SetError (errors);
		try
		{
			TestServer.StartApp ();
			UIInputExtended note = Classic ();
			GameObject go = note.gameObject;
			Display.Type (go, "hello");					// and Enter: a new line
			Key ("Home");
			Key ("LeftControl+A");
			// The selection holds no carat character, only the text.
			Assert.Equal ("hello\n", note.selectedText);
			Click (go, 1);								// the carat blinked off
			// The glyph at column 1 gives caret position 2.
			Assert.Equal (2, note.caratTextPosition);
			Frames (16);
			Key ("RightArrow");							// the carat shows
			Display.Click (go, 0, Display.Glyph (go, 3, 0));
			Click (Email, 0);
			// After the carat has shown and the focus has moved to Email, the text holds no carat
			// character.
			Assert.Equal ("hello\n", go.GetComponent<UIInput> ().text);
		}
		finally
		{
			Console.SetError (stderr);
		}
		Assert.DoesNotContain ("Exception", errors.ToString ());
	}
}
