using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Awake reads this UILabel at once, so the component must exist.
/// </summary>
[RequireComponent(typeof(UILabel))]
[AddComponentMenu("MELNEDOR/Interaction/Label Extended")]
public class UILabelExtended : MonoBehaviour
{
	#region Vars
	
	// Will allow text selection and carat movement when true.
	public bool textSelection = true;
	
	// If text selection is allowed, this is the color the text will be highlighted.
	public Color selectionColor = Color.cyan;
	
	// Default selection shader (Particles/Multiply)
	public Shader selectionShader;
	
	// Reference to the current textbox being edited, if any
	public static UILabelExtended current;
	
	/// <summary>
	/// Static and shared by every instance: one editor and content used only to reach the
	/// clipboard.
	/// </summary>
	private static TextEditor mTextEditor = new TextEditor();
	private static GUIContent mContent = new GUIContent();
	private static Color mSelectionColor;
	private static Color mCaratColor;
	/// <summary>
	/// Created once by the first Awake and shared by all instances' materials.
	/// </summary>
	private static Texture2D mSelectionTexture;
	
	/// <summary>
	/// The character index where shift or mouse selection began, or -1 when there is none.
	/// </summary>
	private int selectionStart = -1;
	private float mKeyRate = 0.025f;
	/// <summary>
	/// A key press moves once, then moves again every 0.025 s (40 per second) once it has been held
	/// for 0.5 s.
	/// </summary>
	private float mHoldKeyTime = 0.5f;
	private UITextMenu mTextMenu;
	private bool mForceSelect;
	/// <summary>
	/// Used both as the carat label's text and as the glyph measured for one line's height and for
	/// empty-text bounds.
	/// </summary>
	private string mCaratChar = "|";
	/// <summary>
	/// The text is split at the carat: beforeCarat + afterCarat is always the full text, and
	/// beforeCarat.Length is the carat index.
	/// </summary>
	private StringBuilder beforeCarat;
	private StringBuilder afterCarat;
	private UILabel caratLabel;
	/// <summary>
	/// The selection last drawn; boxes are rebuilt only when selection differs from it.
	/// </summary>
	private Vector2 mOldSelection;
	private Material mSelectionMat;
	private bool mMouseSelect;
	private bool mSelectWord;
	private Transform mInputTrans;
	private Bounds minCollider;
	private Vector2 mSelection;
	private float mKeyUpdate;
	private float mKeyPress;
	
	private Vector3 mCaratPos;
	private Vector3 mSelectPos;
	private Vector2 mCaratWorldPos;
	private TweenColor mCaratTween;
	private UILabel mLabel;
	private UIFont mFont;
	private Transform mLabelTrans;
	private Bounds mBounds = new Bounds(Vector3.zero, Vector3.zero);
	private Bounds mBoundsLocal = new Bounds(Vector3.zero, Vector3.zero);
	private GameObject mLastHover;
	/// <summary>
	/// Pool of hidden selection boxes; mList holds the ones currently shown.
	/// </summary>
	private List<UITexture> mUnused = new List<UITexture>();
	private List<UITexture> mList = new List<UITexture>();
	/// <summary>
	/// Cache key for mBounds; the same text returns the stored box.
	/// </summary>
	private string mTextBounds;
	private string mTextBoundsLocal;
	private Bounds mLineBounds;
	private int mNumLines;
	/// <summary>
	/// Cache key for mNumLines.
	/// </summary>
	private string mNumLinesText;
	private string mFormatted;
	/// <summary>
	/// Cache key for mFormatted, together with mFFromInput.
	/// </summary>
	private string mFText;
	private bool mFFromInput;
	/// <summary>
	/// Separators for String.Split; a one-element array is reused on every call.
	/// </summary>
	private string[] mSplit = new string[] { "\n" };
	private string[] mSplitSpace = new string[] { " " };
	
	/// <summary>
	/// Get the line where the carat resides.
	/// </summary>
	public int lineOfCarat
	{
		// Get the line where the carat resides.
		get
		{
			return GetNumberOfLines(GetFormattedText(beforeCarat.ToString(), false)) - 1;
		}
	}
	
	/// <summary>
	/// Get the world position of the carat.
	/// </summary>
	public Vector2 caratWorldPosition
	{
		get
		{
			// Check if there is any text in the textfield.
			if (beforeCarat == null)
				// Return the position of the text box.
				return inputTransform.position;
			
			// Get the bounds of the line where the carat resides.
			Bounds bounds = GetLineBounds(GetFormattedText(beforeCarat.ToString(), false), lineOfCarat);
			
			// Place the carat just to the right of the last character.
			mCaratWorldPos.x = bounds.center.x + bounds.extents.x;
			// x is the right edge of the line's text, so the carat sits after the last character
			// before it; y is the line's vertical center.
			mCaratWorldPos.y = bounds.center.y;
			
			// Return the carat world position.
			return mCaratWorldPos;
		}
	}
	
	/// <summary>
	/// The object that owns this text box's transform.
	/// </summary>
	public Transform inputTransform
	{
		get
		{
			// Check if we already have a reference to the transform.
			if (mInputTrans == null)
				mInputTrans = transform;
			
			// Return the cached transform.
			return mInputTrans;
		}
	}
	
	/// <summary>
	/// The letter postion of the carat in the label.
	/// </summary>
	public int caratTextPosition
	{
		get
		{
			if (beforeCarat == null)
				return 0;
			
			// 0 means before the first character, and Length means after the last.
			return beforeCarat.Length;
		}
	}
	
	/// <summary>
	/// The positions at which text was selected, x is the start and y is the end.
	/// </summary>
	[SerializeField]
	public Vector2 selection
	{
		get
		{
			// selectionStart below 0 means no anchor; (-1, -1) then makes isTextSelected false.
			if (selectionStart < 0)
			{
				mSelection.x = mSelection.y = -1f;
				return mSelection;
			}
			
			// Check if the selection has started before the carat position, which is normal.
			if (selectionStart < caratTextPosition)
			{
				// Selection has started from left.
				mSelection.x = selectionStart;
				// x is always the smaller index, whichever way the selection was dragged. For
				// example, anchor 7 with the carat at 3 gives (3, 7).
				mSelection.y = caratTextPosition;
			}
			else
			{
				// Selection has started from right.
				mSelection.x = caratTextPosition;
				mSelection.y = selectionStart;
			}
			
			return mSelection;
		}
	}
	
	/// <summary>
	/// The text that has been selected.
	/// </summary>
	public string selectedText
	{
		get
		{
			// (0, 0) or an empty label yields an empty string without calling Substring.
			if (selection.x == 0f && selection.y == 0f || mLabel.text.Length == 0)
			{
				return string.Empty;
			}
			else
			{
				// The substring length is end minus start, so a reversed selection is never passed
				// in here.
				return GetText().Substring((int)selection.x, (int)(selection.y - selection.x));
			}
		}
	}
	
	/// <summary>
	/// Determine if text is selected.
	/// </summary>
	public bool isTextSelected
	{
		get
		{
			// An anchor equal to the carat position counts as no selection.
			return selection.x >= 0 && selection.y >= 0 && !(selection.x == selection.y);
		}
	}
	
	/// <summary>
	/// Determine if the shift key is pressed.
	/// </summary>
	public bool isShiftPressed
	{
		get
		{
			return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
		}
	}
	
	// Determine if the label of this text box is a multiline label.
	private bool mMultiLine
	{
		get
		{
			return mLabel.multiLine;
		}
	}

	#endregion
	#region NGUI Methods (Awake, Start, Update)

	/// <summary>
	/// Awake this instance.  Run before Start.
	/// </summary>
	void Awake()
	{
		// Cache the label reference.
		mLabel = GetComponent<UILabel>();
		
		// Check if we have a collider on this text box.
		if (this.collider == null)
			// Add a collider to this text box.
			NGUITools.AddWidgetCollider(gameObject);
		
		// Set the textbox's font.
		mFont = mLabel.font;
		
		// Cache the label widget's transform.
		mLabelTrans = mLabel.cachedTransform;
		
		// Setup the labels as StringBuilder for text selection/caret (not allowing GC for optimization).
		beforeCarat = new StringBuilder(mLabel.text);
		// With afterCarat empty, the carat starts at the end of the label's text.
		afterCarat = new StringBuilder();
		
		// Setup the selection texture.  Singleton for all UILabelExtended instances.
		if (mSelectionTexture == null)
		{
			mSelectionTexture = new Texture2D(1, 1);
			mSelectionTexture.SetPixel(0, 0, Color.white);
			mSelectionTexture.wrapMode = TextureWrapMode.Repeat;
			// Apply uploads the pixel set above; true drops the CPU copy, so the texture can no
			// longer be read back or edited.
			mSelectionTexture.Apply(false, true);
		}
		
		// Setup the selection material.
		if (mSelectionMat == null)
		{
			// Check if the selectionShader was not specified.
			if (selectionShader == null)
				// Use the selection shader.
				selectionShader = Shader.Find("Particles/Multiply");
			
			// Each instance gets its own material on the shared texture, tinted by selectionColor
			// as it is at Awake.
			mSelectionMat = new Material(selectionShader);
			mSelectionMat.mainTexture = mSelectionTexture;
			mSelectionMat.color = selectionColor;
		}
		
		// Check if the label is a multiline label.
		if (mMultiLine)
			// Set the label's pivot to the top-left
			mLabel.pivot = UIWidget.Pivot.TopLeft;
		
		// Set the carat character.
		SetCaratChar();
	}
	
	/// <summary>
	/// Used to set reference to the text menu.
	/// </summary>
	void Start()
	{
		// Check if the instance is defined.
		if (UITextMenu.instance != null)
			// Setup a reference to the selection menu.
			mTextMenu = UITextMenu.instance;
	}
	
	/// <summary>
	/// Determine if the object is active.
	/// </summary>
	/// <returns><c>true</c> if the specified game object is active; otherwise, <c>false</c>.</returns>
	/// <param name="go">Go.</param>
	public static bool GetActive (GameObject go)
	{
		// A destroyed or null GameObject converts to false.
		return go && go.activeInHierarchy;
	}
	
	// Create carat label.
	void SetCaratChar()
	{
		// Check if we already have carat character.
		if (!caratLabel)
		{
			// Create a new game object for the carat character.
			GameObject go = new GameObject(mLabel.name + "_Carat", typeof(UILabel));
			// The carat becomes a sibling of the label so it shares the label's parent space and
			// scale.
			go.transform.parent = mLabelTrans.parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.layer = this.gameObject.layer;
			
			// Reference the carat label.
			caratLabel = go.GetComponent<UILabel>();
			caratLabel.font = mFont;
			caratLabel.text = mCaratChar;
			// One depth above the text so the carat draws over it.
			caratLabel.depth = mLabel.depth + 1;
			caratLabel.color = mLabel.color;
			go.transform.localScale = mLabel.transform.localScale;
			
			// Disable by default.
			caratLabel.enabled = false;
		}
	}
	
	// Invert a color.
	Color InvertColor(Color color)
	{
		// The alpha is always 1, whatever the input's alpha.
		return new Color(1f - color.r, 1f - color.g, 1f - color.b);
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	protected void Update()
	{
		// Check if the currently drawn item has changed.
		if (mLastHover != UICamera.hoveredObject)
		{
			// Update the last hovered item.
			mLastHover = UICamera.hoveredObject;
			
			// Check if the hover is over this item.
			if (mLastHover == gameObject)
				// Show the text cursor.
				UITextCursor.Show();
			else
				// Hide the text cursor.
				UITextCursor.Hide();
		}
		
		// Check if we have a text menu and if it's open.
		if (mTextMenu != null && mTextMenu.isOpen)
		{
			// Update the carat character.
			if (caratLabel)
				UpdateCaratChar();
			
			// Exit the update loop, because the text menu is open.
			return;
		}
		
		// Check if the hover is over this item.
		if (UICamera.hoveredObject == gameObject)
		{
			// Check if textSelection is enabled.
			if (textSelection)
				// Update the selection.
				UpdateSelection();
			
			// Update the carat.
			if (caratLabel)
				UpdateCaratChar();
			
			// Check for key mods.
			// LeftArrow
			if (Input.GetKey(KeyCode.LeftArrow) && !Input.GetKeyDown(KeyCode.LeftArrow) && Time.time > mKeyUpdate && Time.time > mKeyPress)
			{
				// Update the hold key time.
				mKeyUpdate = Time.time + mKeyRate;
				
				// Move the carat to the left
				MoveCaratLeft();
			}
			
			// KeyDown for Left Arrow
			if (Input.GetKeyDown(KeyCode.LeftArrow))
			{
				// Update the hold key time.
				mKeyPress = Time.time + mHoldKeyTime;
				
				// Move the carat to the left
				MoveCaratLeft();
			}
			
			// RightArrow
			if (Input.GetKey(KeyCode.RightArrow) && !Input.GetKeyDown(KeyCode.RightArrow) && Time.time > mKeyUpdate && Time.time > mKeyPress)
			{
				// Update the hold key time.
				mKeyUpdate = Time.time + mKeyRate;
				
				// Move the carat to the right
				MoveCaratRight();
			}
			// KeyDown for Right Arrow
			if (Input.GetKeyDown(KeyCode.RightArrow))
			{
				// Update the hold key time.
				mKeyPress = Time.time + mHoldKeyTime;
				
				// Move the carat to the right
				MoveCaratRight();
			}
			
			// UpArrow
			if (Input.GetKey(KeyCode.UpArrow) && !Input.GetKeyDown(KeyCode.UpArrow) && Time.time > mKeyUpdate && Time.time > mKeyPress)
			{
				// Update the hold key time.
				mKeyUpdate = Time.time + mKeyRate;
				
				// Move the carat up
				MoveCaratUp();
			}
			
			// KeyDown for Up Arrow
			if (Input.GetKeyDown(KeyCode.UpArrow))
			{
				// Update the hold key time.
				mKeyPress = Time.time + mHoldKeyTime;
				
				// Move the carat up
				MoveCaratUp();
			}
			
			// DownArrow
			if (Input.GetKey(KeyCode.DownArrow) && !Input.GetKeyDown(KeyCode.DownArrow) && Time.time > mKeyUpdate && Time.time > mKeyPress)
			{
				// Update the hold key time.
				mKeyUpdate = Time.time + mKeyRate;
				
				// Move the carat down
				MoveCaratDown();
			}
			// KeyDown for Down Arrow
			if (Input.GetKeyDown(KeyCode.DownArrow))
			{
				// Update the hold key time.
				mKeyPress = Time.time + mHoldKeyTime;
				
				// Move the carat down
				MoveCaratDown();
			}
			// Home (move to the beginning of the text)
			if (Input.GetKeyDown(KeyCode.Home))
			{
				// Check if the shift key is pressed.
				ShiftSelection();
				
				// Set the carat to 0
				SetCaratTo(0);
			}
			// End (move to the end of the text)
			if (Input.GetKeyDown(KeyCode.End))
			{
				// Check if the shift key is pressed.
				ShiftSelection();
				
				// Set the carat to the end of the text
				SetCaratTo(GetText().Length);
			}
			
			// Check if the mouse is selecting.
			if (mMouseSelect && Input.GetMouseButton(0))
			{
				// Get the mouse position.
				Vector3 worldPos = Input.mousePosition;
				
				// Get the world position.
				worldPos = UICamera.mainCamera.ScreenToWorldPoint(worldPos);
				
				// Set the carat world position
				SetCaratToWorldPos(worldPos);
			}
			
			// Ctrl+A
			if ((Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl)) && Input.GetKeyDown(KeyCode.A))
				SelectAll();
			// Ctrl+C
			if ((Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl)) && Input.GetKeyDown(KeyCode.C))
				Copy();
			
			// Update the input.
			UpdateInput();
		}
	}

	#endregion
	#region Update Methods (UpdateCarat, UpdateSelection)

	// Update the carat's position
	void UpdateCaratChar()
	{
		// Check if the position was updated.
		mCaratPos.x = caratWorldPosition.x;
		mCaratPos.y = caratWorldPosition.y;
		// z is taken from the label, so the comparison below only reacts to changes in x or y.
		mCaratPos.z = mLabelTrans.position.z;
		
		// Check if the carat needs to be moved.
		if (caratLabel.cachedTransform.position != mCaratPos)
		{
			// Update the carat's position
			caratLabel.cachedTransform.position = mCaratPos;
			
			// Optimize pixel offsets
			Vector3 lp = caratLabel.cachedTransform.localPosition;
			// Flooring the local position keeps the carat glyph on whole units. For example, 12.7
			// becomes 12 and -3.2 becomes -4.
			lp.x = Mathf.FloorToInt(lp.x);
			lp.y = Mathf.FloorToInt(lp.y);
			caratLabel.cachedTransform.localPosition = lp;
		}
	}
	
	/// <summary>
	/// Get the text which is both before and after the carat.
	/// </summary>
	/// <returns>Text</returns>
	string GetText()
	{
		// If either builder is null, the text counts as empty.
		if (beforeCarat != null && afterCarat != null)
		{
			return beforeCarat.ToString() + afterCarat.ToString();
		}
		
		return string.Empty;
	}
	
	// SHIFT
	void ShiftSelection()
	{
		// Check if the shift key is pressed and textSelection is allowed.
		if (isShiftPressed && textSelection)
		{
			// Check if the selectionStart has not been set yet.
			if (selectionStart < 0)
				// Set the selectionStart.
				selectionStart = caratTextPosition;
		}
		else
		{
			// Clear the selection.
			ClearSelection();
			
			// Reset the selectionStart when the SHIFT key is not pressed.
			selectionStart = -1;
		}
	}
	
	// Update the selection if there is one.
	void UpdateSelection()
	{
		// Don't allow selection on an empty string.
		if (mLabel.text.Length == 0)
			return;
		
		// Check if textSelection and text is selected and if selection has changed.
		if (textSelection && mOldSelection != selection)
		{
			// Check if text is selected.
			if (isTextSelected)
			{
				// Remove any current selection boxes.
				ClearSelection();
				
				// The part of the text before the selection, wrapped, tells where the first
				// selection box must start. Its last line is the line the selection begins on.
				string original = GetText();
				string selectionStartString = GetFormattedText(original.Substring(0, (int)selection.x), false);
				int numLinesSelectionStart = GetNumberOfLines(selectionStartString);
				Bounds startLine = GetLineBoundsLocal(selectionStartString, numLinesSelectionStart - 1);
				// The property value is wrapped into lines. The local name hides the property,
				// hence this. in front of it.
				string selectedText = GetFormattedText(this.selectedText, false);
				
				// Create a selection.
				int numLines = GetNumberOfLines(selectedText);
				
				// Loop through all the lines.
				for (int i = 0; i < numLines; i++)
				{
					// Create a selection texture.
					UITexture selectBackground = GetSelectionBackground(name + i);
					
					// Get the line's bounds.
					Bounds lineInfo = GetLineBoundsLocal(selectedText, i);
					
					// The first box is pushed right by the width of the text that precedes the
					// selection on that line.
					if (i == 0)
					{
						// Set the selection's position
						mSelectPos.x = lineInfo.center.x + startLine.size.x;
						mSelectPos.y = startLine.center.y;
						// Offset by 1 in z from the label, so the box does not share the text's
						// depth.
						mSelectPos.z = mLabelTrans.localPosition.z - 1;
						selectBackground.cachedTransform.localPosition = mSelectPos;
					}
					else
					{
						// Set the selection's position
						mSelectPos.x = lineInfo.center.x;
						// Each later line is stepped down by one line height. For example, a
						// height of 20 at i = 2 puts it 40 below the start line.
						mSelectPos.y = startLine.center.y - lineInfo.size.y * i;
						mSelectPos.z = mLabelTrans.localPosition.z - 1;
						selectBackground.cachedTransform.localPosition = mSelectPos;
					}
					
					// Set the selection size
					selectBackground.cachedTransform.localScale = lineInfo.size;
				}
			}
			
			// Update the new selection.
			mOldSelection = selection;
		}
	}
	
	/// <summary>
	/// Clear the current selection.
	/// </summary>
	void ClearSelection()
	{
		// Delete removes from mList, so the loop walks from the end and every index stays valid.
		int i = mList.Count;
		while (i > 0) Delete(mList[--i]);
	}

	#endregion
	#region Selection Methods (GetSelectionBackground, Delete, SetCaratToWorldPos, WorldToTextPos, LinePosToStringPos)

	// Create selection boxes.
	UITexture GetSelectionBackground(string id)
	{
		// Boxes are pooled: the last unused one is taken instead of creating a widget every time
		// the selection changes.
		if (mUnused.Count > 0)
		{
			// Re-use it.
			UITexture reused = mUnused[mUnused.Count - 1];
			// Assigning color restores the alpha that Delete set to 0.
			reused.color = selectionColor;
			reused.gameObject.name = id;
			mUnused.RemoveAt(mUnused.Count - 1);
			mList.Add(reused);
			return reused;
		}
		
		// Create a new entity and return it.
		UITexture background = NGUITools.AddWidget<UITexture>(mLabelTrans.parent.gameObject);
		// New boxes are siblings of the label, so the local bounds from GetLineBoundsLocal place
		// them directly. They are hidden from the hierarchy view only.
		background.gameObject.name = id;
		background.gameObject.hideFlags = HideFlags.HideInHierarchy;
		background.material = mSelectionMat;
		background.color = selectionColor;
		mList.Add(background);
		return background;
	}
	
	// Sets the selection texture position and texts to default waiting for a new selection
	void Delete(UITexture ent)
	{
		mList.Remove(ent);
		mUnused.Add(ent);
		// The box is kept for reuse and made invisible instead of destroyed.
		ent.alpha = 0f;
	}
	
	// Used to calculate the position of the carat from the world position designated.
	void SetCaratToWorldPos(Vector3 worldPos)
	{
		// Convert the world position into a text position.
		int[] resultPos = WorldToTextPos(worldPos);
		
		// Check for a valid result.
		if (resultPos != null)
			// Set the carat's position.
			SetCaratTo(resultPos[0], resultPos[1]);
	}
	
	// Calculate the text position from the world position.
	int[] WorldToTextPos(Vector3 worldPos)
	{
		// Get the text bounds.
		string text = GetFormattedText(GetText(), false);
		
		// Split the text.
		string[] lines = text.Split(mSplit, StringSplitOptions.None);
		
		// Loop through all the lines.
		for (int lineNum = 0, lineCount = lines.Length; lineNum < lineCount; lineNum++)
		{
			// Each line is tried three ways. First, every prefix box, to find the character under
			// the point. Second, the width of 200 'A's on that line, to catch points right of the
			// text, which map to the line's end. Third, prefix boxes re-centred on the point's x,
			// so only the vertical band is tested. The result is {line, column} in formatted
			// lines, or null when no line's band holds the point.
			Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
			
			// Loop through the text (use <= to allow the carat past the end).
			for (int i = 0, imax = lines[lineNum].Length; i <= imax; i++)
			{
				// i runs up to Length inclusive, so the column may sit after the last character. i
				// = 0 gives an empty string, which GetTextBounds answers with a zero-width box.
				string newText = lines[lineNum].Substring(0, i);
				
				// Get text bounds.
				bounds = GetTextBounds(newText);
				
				// Vertically align the textBounds to the line trying to be calculated.
				bounds.center = new Vector3(bounds.center.x, bounds.center.y - bounds.size.y * lineNum, bounds.center.z);
				
				// Update the z on the mouse position from the text's z.
				worldPos.z = bounds.center.z;
				
				// Check bounds to see if the mouse position is inside.
				if (bounds.Contains(worldPos))
					return new int[] { lineNum, i };
			}
			
			// Fix the ending character.
			// Make a string to capture the width of the entire possible text box area.
			string sizeText = new string('A', 200);
			
			// Fetch bounds on that string.
			bounds = GetLineBounds(GetFormattedText(sizeText, false), 0);
			
			// Vertically align the textBounds to the line trying to be calculated.
			bounds.center = new Vector3(bounds.center.x, bounds.center.y - bounds.size.y * lineNum, bounds.center.z);
			
			// Update the z on the mouse position from the text's z.
			worldPos.z = bounds.center.z;
			
			// Check bounds to see if the mouse position is inside.
			if (bounds.Contains(worldPos))
				return new int[] { lineNum, lines[lineNum].Length };
			
			// Check bounds for empty spaces on specific line.
			// Loop through the characters (use <= to allow the carat past the end).
			for (int i = 0, imax = lines[lineNum].Length; i <= imax; i++)
			{
				// Extract a string from the beginning to where we are.
				string newText = lines[lineNum].Substring(0, i);
				
				// Fetch bounds on that string.
				bounds = GetTextBounds(newText);
				
				// Vertically align the textBounds to the line trying to be calculated.
				bounds.center = new Vector3(worldPos.x, bounds.center.y - bounds.size.y * lineNum, bounds.center.z);
				
				// Update the z on the mouse position from the text's z.
				worldPos.z = bounds.center.z;
				
				// Check bounds to see if the mouse position is inside.
				if (bounds.Contains(worldPos))
					return new int[] { lineNum, i };
			}
		}
		
		// Couldn't find the result, so return null.
		return null;
	}
	
	// Convert a line position into a string position
	int LinePosToStringPos(int line, int pos, bool splitBySpace)
	{
		// Get the text bounds.
		string text = GetFormattedText(GetText(), splitBySpace);
		
		// Split the text.
		string[] lines = text.Split(splitBySpace ? mSplitSpace : mSplit, splitBySpace ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
		
		// Get the total position.
		int totalPos = pos;
		
		// Loop through all the previous lines.
		for (int i = 0; i < line; i++)
			totalPos += lines[i].Length + 1;
		
		// Return the total position.
		return totalPos;
	}

	#endregion
	#region Event Methods (OnClick, OnPress, OnHover, OnSelect, OnDoubleClick, OnKey)

	/// <summary>
	/// Raises the click event.
	/// </summary>
	void OnClick()
	{
		// Check if this is enabled and is active.
		if (enabled && GetActive(gameObject))
		{
			// Check if the text menu has been defined.
			if (mTextMenu != null)
			{
				// Check for ClickUp or ClickDown on the right mouse button.
				if (Input.GetMouseButtonDown(1) || Input.GetMouseButtonUp(1))
				{
					// Open the text menu.
					mTextMenu.Open(isTextSelected, false, !string.IsNullOrEmpty(mLabel.text.Trim()), false);
					
					// Exit the method, because we just opened the text menu.
					return;
				}
				// Detect if the text menu is open.
				else if (mTextMenu.isOpen)
				{
					// Check if the text menu is open.
					if (mTextMenu.isOpen)
						// Tell the text menu that it is closed.
						mTextMenu.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
					
					// Exit the method, because we just closed the text menu.
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Raises the press event.
	/// </summary>
	/// <param name="isPressed">If set to <c>true</c> is pressed.</param>
	void OnPress(bool isPressed)
	{
		// Check if this is enabled and is active.
		if (enabled && GetActive(gameObject))
		{
			// Exit the method if shift is held down.
			if (isShiftPressed) return;
			
			// Check for ClickUp or ClickDown on the left mouse button.
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0)) {
				// Check if the widget was pressed and the mTextMenu has been defined.
				if (isPressed && mTextMenu != null)
				{
					// Check if the text menu was opened with the right mouse button.
					if (Input.GetMouseButtonDown(1) || Input.GetMouseButtonUp(1))
					{
						// Open the text menu.
						mTextMenu.Open(isTextSelected, false, !string.IsNullOrEmpty(mLabel.text.Trim()), false);
						
						// Exit the method, because we just opened the text menu.
						return;
					}
					// Detect if the text menu is open.
					else if (mTextMenu.isOpen)
					{
						// Check if the text menu is open.
						if (mTextMenu.isOpen)
							// Tell the text menu that it is closed.
							mTextMenu.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
						
						// Exit the method, because we just closed the text menu.
						return;
					}
				}
				
				// Check if the widget was pressed with the left mouse button and textSelection is allowed.
				if (isPressed && textSelection)
				{
					// Make sure we're selected (should be).
					OnSelect(true);
					
					// Check if text was selected.
					if (!isTextSelected)
					{
						// Ensure we have no selection.
						selectionStart = -1;
						
						// Clear the selection.
						ClearSelection();
					}
					
					// Shift the carat and selection when the SHIFT key is pressed.
					ShiftSelection();
					
					// Get the mouse position.
					Vector3 worldPos = Input.mousePosition;
					
					// Get the world position.
					worldPos = UICamera.mainCamera.ScreenToWorldPoint(worldPos);
					
					// Set the carat world position
					SetCaratToWorldPos(worldPos);
					
					// Reset the text selection.
					mMouseSelect = false;
					
					// Calculate the text position from the world position.
					int[] result = WorldToTextPos(worldPos);
					
					// Check if we got a valid result and make sure the result has a valid size.
					if (result != null && result.Length == 2)
					{
						// Calculate the selection position.
						selectionStart = LinePosToStringPos(result[0], result[1], false);
						
						// Set the carat position.
						SetCaratTo(selectionStart);
						
						// Tell the mouse movement it's okay to select the text.
						mMouseSelect = true;
					}
				}
				// Check if the widget was released.
				else if (!isPressed)
				{
					// Check if the mTextMenu has been defined.
					if (mTextMenu != null)
					{
						// Detect if the text menu is open.
						if (mTextMenu.isOpen)
						{
							// Check if the text menu is open.
							if (mTextMenu.isOpen)
								// Tell the text menu that it is closed.
								mTextMenu.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
							
							// Exit the method, because we just closed the text menu.
							return;
						}
					}
					
					// Hide the text cursor.
					UITextCursor.Hide();
					
					// Clear the mMouseSelect.
					mMouseSelect = false;
					
					// Check if no text is selected.
					if (!isTextSelected)
					{
						// Clear the selection.
						ClearSelection();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Raises the hover event.
	/// </summary>
	/// <param name="isOver">If set to <c>true</c> is over.</param>
	void OnHover(bool isOver)
	{
		// Check if the hover is over.
		if (isOver)
			// Show the text cursor.
			UITextCursor.Show();
		else
			// Hide the text cursor.
			UITextCursor.Hide();
	}
	
	/// <summary>
	/// Raises the select event.
	/// </summary>
	/// <param name="isSelected">If set to <c>true</c> is selected.</param>
	void OnSelect(bool isSelected)
	{
		// Check if this is enabled and is active.
		if (enabled && GetActive(gameObject))
		{
			// Check if the textMenu is defined.
			if (mTextMenu != null)
			{
				// Check if the text menu is open.
				if (mTextMenu.isOpen)
				{
					// Check if the text menu is open.
					if (mTextMenu.isOpen && !isSelected)
						// Tell the text menu that it is closed.
						mTextMenu.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
					
					// Exit the method, because we just closed the text menu.
					return;
				}
			}
			
			// Check if this is selected.
			if (isSelected)
			{
				// Update the current selected text box.
				current = this;
				
				// Activate the carat character.
				if (caratLabel != null)
					caratLabel.enabled = true;
				
				// Remove the beforeCarat content.
				if (beforeCarat.Length > 0)
					beforeCarat.Remove(0, beforeCarat.Length);
				
				// Check for a forced selection.
				if (mForceSelect)
				{
					// Deactivate the force selection.
					mForceSelect = false;
					
					// Add the label's text before the carat to the beforeCarat StringBuilder.
					beforeCarat.Insert(0, mLabel.text.Substring(0, mLabel.text.Length - afterCarat.Length));
				}
				else
				{
					// Add the label's text to the beforeCarat StringBuilder.
					beforeCarat.Insert(0, mLabel.text);
					
					// Remove the afterCarat content.
					afterCarat.Remove(0, afterCarat.Length);
				}
			}
			else
			{
				// When you Tab away to a new widget, hide the mouse cursor.  This resolves a bug where the cursor remains visible.
				UITextCursor.Hide();
				
				// Deactivate the carat character.
				if (caratLabel != null)
					caratLabel.enabled = false;
				
				// Update the input.
				UpdateInput();
				
				// Clear the selection.
				ClearSelection();
			}
		}
	}
	/// <summary>
	/// Raises the double click event.
	/// </summary>
	void OnDoubleClick()
	{
		// Checks if the word is not selected.
		mSelectWord = !mSelectWord;
		
		// Check if we're using word selection.
		if (!mSelectWord)
		{
			// Get the formatted text.
			string text = GetFormattedText(GetText(), true);
			
			// Get the last space or new line before the carat (which the press put under the mouse).
			int pos = text.LastIndexOfAny(new char[] { ' ', '\n' }, Mathf.Max(caratTextPosition - 1, 0));
			
			// mSelectWord flips on every double click and starts false. The first double click
			// selects all, the next one takes this branch, and so on in turn. Here pos moves just
			// past the separator, or to 0 when none is found. For example, "foo bar" with the
			// carat at 6 searches from 5, finds the space at 3, and gives 4.
			if (pos < 0)
				pos = 0;
			else
				pos += 1;
			
			// A separator as the last character would put pos past the end, so it is pulled back
			// onto that character.
			if (pos == text.Length)
				pos -= 1;
			
			// Get the mouse position.
			Vector3 worldPos = Input.mousePosition;
			
			// Get the world position.
			worldPos = UICamera.mainCamera.ScreenToWorldPoint(worldPos);
			
			// Set the carat world position
			SetCaratToWorldPos(worldPos);
			
			// Reset the text selection.
			mMouseSelect = false;
			
			// Calculate the text position from the world position.
			int[] result = WorldToTextPos(worldPos);
			
			// Check if we got a valid result and make sure the result has a valid size.
			if (result != null && result.Length == 2)
			{
				// Set the selection start.
				selectionStart = pos;
				
				// Set the carat position.
				SetCaratTo(LinePosToStringPos(result[0], result[1], false));
				
				// Tell the mouse movement it's okay to select the text.
				mMouseSelect = true;
			}
		}
		else
		{
			// Select all text.
			SelectAll();
		}
	}
	
	/// <summary>
	/// Raises the key event.
	/// </summary>
	/// <param name="key">Key.</param>
	void OnKey(KeyCode key)
	{
		// Check if this is enabled and is active.
		if (enabled && GetActive(gameObject))
		{
			// Check if the text menu has been defined.
			if (mTextMenu != null)
				// Allow the text menu to display until the user presses another key.
				mTextMenu.SendMessage("OnKey", key, SendMessageOptions.DontRequireReceiver);
		}
	}

	#endregion
	#region Custom Methods (SetToClipboard, Select, UpdateInput, MoveCarat(Left, Right, Up, Down), SetCaratTo, GetTextBounds, GetTextBoundsLocal, GetLineBounds, GetLineBoundsLocal, GetNumberOfLines, GetFormattedText, Copy, SelectAll, Reset)

	/// <summary>
	/// Easy method to push text to the clipboard.
	/// </summary>
	/// <param name="text">Text.</param>
	void SetToClipboard(string text)
	{
		// The shared TextEditor copies through its content. The text is set before SelectAll so
		// that the selection covers the whole new string, and Copy then writes it to the system
		// clipboard.
		if (mTextEditor.content != mContent)
			mTextEditor.content = mContent;
		
		mContent.text = text;
		
		mTextEditor.SelectAll();
		
		mTextEditor.Copy();
	}
	
	/// <summary>
	/// Selects the text in a textbox through the selection menu.
	/// </summary>
	/// <param name="menuSelect">If set to <c>true</c> is selected via the menu selection.</param>
	public void Select(bool menuSelect)
	{
		// We are forcing the selection.
		mForceSelect = true;
		
		// Select the label.
		UICamera.selectedObject = gameObject;
		
		// Activate the carat.
		NGUITools.SetActive(caratLabel.gameObject, true);
	}
	
	/// <summary>
	/// Update the input to the text.
	/// </summary>
	public void UpdateInput()
	{
		// Get the text.
		string text = GetText();
		
		// Check if the string is empty.
		if (string.IsNullOrEmpty(text))
		{
			// Check if the label's text is empty.
			if (mLabel.text != " ")
				// Reset the text to empty string.
				mLabel.text = " ";	
		}
		// Otherwise, update the label's text.
		else if (mLabel.text != text)
		{
			// Update the label's text.
			mLabel.text = text;
		}
	}
	
	/// <summary>
	/// Move the carat to the left.
	/// </summary>
	public void MoveCaratLeft()
	{
		// Check if the shift key is being pressed and shifts the carat.
		ShiftSelection();
		
		// Set the carat position.
		SetCaratTo(caratTextPosition - 1);
	}
	
	/// <summary>
	/// Move the carat to the right.
	/// </summary>
	public void MoveCaratRight()
	{
		// Check if the shift key is being pressed and shifts the carat.
		ShiftSelection();
		
		// Set the carat position.
		SetCaratTo(caratTextPosition + 1);
	}
	
	/// <summary>
	/// Move the carat up.
	/// </summary>
	public void MoveCaratUp()
	{
		// Check if the shift key is being pressed and shifts the carat.
		ShiftSelection();
		
		// Move the carat position up one line.
		Vector3 position = caratWorldPosition;
		
		// Get a text bounds for the size of a character.
		Bounds caratBounds = GetTextBounds(mCaratChar);
		
		// The carat's y is the center of its line, so adding one glyph height lands in the band of
		// the line above. If no line is there, WorldToTextPos returns null and the carat stays
		// put.
		position.y += caratBounds.size.y;
		
		// Set the carat position.
		SetCaratToWorldPos(position);
	}
	
	/// <summary>
	/// Move the carat down.
	/// </summary>
	public void MoveCaratDown()
	{
		// Check if the shift key is being pressed and shifts the carat.
		ShiftSelection();
		
		// Move the carat position down one line.
		Vector3 position = caratWorldPosition;
		
		// Get a text bounds for the size of a character.
		Bounds caratBounds = GetTextBounds(mCaratChar);
		
		// Same as moving up but one glyph height lower. Below the last line nothing is hit and the
		// carat does not move.
		position.y -= caratBounds.size.y;
		
		// Set the carat position.
		SetCaratToWorldPos(position);
	}
	
	/// <summary>
	/// Used to move the carat to any place in the text by line and position.
	/// </summary>
	public void SetCaratTo(int line, int pos)
	{
		// Get the formatted text.
		string text = GetText();
		// Uses processedText (fromInput false), so the lines follow the label's wrapping and the
		// line index matches what WorldToTextPos and GetLineBounds report.
		string formatted = GetFormattedText(text, false);
		
		// Split the text up by lines.
		string[] lines = formatted.Split(mSplit, StringSplitOptions.None);
		
		// Store the labels.
		beforeCarat = new StringBuilder();
		// New builders replace the old ones instead of clearing them.
		afterCarat = new StringBuilder();
		
		// Loop through the lines and add prior lines.
		for (int i = 0; i < line; i++)
			beforeCarat.Append(lines[i] + "\n");
		
		// Add the text before the new line position
		beforeCarat.Append(lines[line].Substring(0, pos));
		
		// Add the text after the new line position
		afterCarat.Append(lines[line].Substring(pos));
		
		// Add a new line if more lines follow.
		if (line < lines.Length - 1)
			afterCarat.Append("\n");
		
		// Loop through the rest of the lines.
		for (int i = line + 1, imax = lines.Length; i < imax; i++)
		{
			// Add the text.
			afterCarat.Append(lines[i]);
			
			// Check if this is the last new line.
			if (i < lines.Length - 1)
				afterCarat.Append("\n");
		}
		
		// Keep the text itself: the lines only give the carat's place, as a wrapped line ends in no new line of the text.
		afterCarat = new StringBuilder(text.Substring(beforeCarat.Length));
		beforeCarat = new StringBuilder(text.Substring(0, beforeCarat.Length));
	}
	
	/// <summary>
	/// Used to move the carat to a position in the text from the whole label text.
	/// </summary>
	public void SetCaratTo(int pos)
	{
		// Get the entire text string.
		string text = GetText();
		
		// Check for a valid position.
		if (pos >= 0 && pos <= text.Length)
		{
			// Get the text from 0 (zero) to where the carat is located and use it as the beforeCarat.
			beforeCarat = new StringBuilder(text.Substring(0, pos));
			
			// Get the text from the carat's position to the length of the string and use it as the afterCarat.
			afterCarat = new StringBuilder(text.Substring(pos));
		}
	}
	
	/// <summary>
	/// Gets the text bounds.
	/// </summary>
	/// <returns>The text bounds.</returns>
	/// <param name="text">Text.</param>
	public Bounds GetTextBounds(string text)
	{
		// Check if the text has changed.
		if (mTextBounds != text)
		{
			// Check if an empty string was passed.
			if (string.IsNullOrEmpty(text))
			{
				// Get the text bounds using the carat image (which is short).
				Bounds caratBounds = GetTextBounds(mCaratChar);
				
				// Reset the bounds center to fit with the rest of the label.
				caratBounds.center = new Vector3(caratBounds.center.x - caratBounds.extents.x * 0.5f, caratBounds.center.y, caratBounds.center.z);
				
				// Reset the bounds size to 0 since we've just been dealing with a carat.
				caratBounds.size = new Vector3(0, caratBounds.size.y, caratBounds.size.z);
				
				// Return the bounds.
				return caratBounds;
			}
			
			// Calculate the width & height of the text.
			Vector2 textSize = mFont.CalculatePrintedSize(text, mLabel.supportEncoding, mLabel.symbolStyle);
			
			// Calculate the label's text width & height and create the bounds.  This should mostly match the text inside the label.
			Vector3 newSize = new Vector3(mLabelTrans.lossyScale.x * textSize.x, mLabelTrans.lossyScale.y * textSize.y, 1);
			
			// Calculate the center of the label.
			Vector3 newCenter = new Vector3(mLabelTrans.position.x + newSize.x * 0.5f, mLabelTrans.position.y - newSize.y * 0.5f, mLabelTrans.position.z);
			
			// Save the text bounds.
			mTextBounds = text;
			// Single-entry cache: asking again for the same text skips CalculatePrintedSize.
			// Bounds is a struct, so callers that move the returned center (GetLineBounds,
			// WorldToTextPos) change only their copy. The box hangs right and down from the
			// label's position, which matches a top-left pivot; Awake sets that pivot for
			// multiline labels.
			mBounds.center = newCenter;
			mBounds.size = newSize;
		}
		
		// Return the text bounds.
		return mBounds;
	}
	
	/// <summary>
	/// Gets the text bounds as a local position.  Used by the selection methods which will work in local positions.
	/// </summary>
	/// <returns>The text bounds local.</returns>
	/// <param name="text">Text.</param>
	public Bounds GetTextBoundsLocal(string text)
	{
		// Check if the text has changed.
		if (mTextBoundsLocal != text)
		{
			// Check if an empty string was passed.
			if (string.IsNullOrEmpty(text))
			{
				// Get the text bounds using the carat image (which is short).
				Bounds caratBounds = GetTextBoundsLocal(mCaratChar);
				
				// Reset the bounds center to fit with the rest of the label.
				caratBounds.center = new Vector3(caratBounds.center.x - caratBounds.extents.x * 0.5f, caratBounds.center.y, caratBounds.center.z);
				
				// Reset the bounds size to 0 since we've just been dealing with a carat.
				caratBounds.size = new Vector3(0, caratBounds.size.y, caratBounds.size.z);
				         
				// Return the bounds.
				return caratBounds;
			}
			
			// Calculate the width & height of the text.
			Vector2 textSize = mFont.CalculatePrintedSize(text, mLabel.supportEncoding, mLabel.symbolStyle);
			
			// Calculate the label's text width & height and create the bounds.  This should mostly match the text inside the label.
			Vector3 newSize = new Vector3(mLabelTrans.localScale.x * textSize.x, mLabelTrans.localScale.y * textSize.y, 1);
			
			// Calculate the center of the label.
			Vector3 newCenter = new Vector3(mLabelTrans.localPosition.x + newSize.x * 0.5f, mLabelTrans.localPosition.y - newSize.y * 0.5f, mLabelTrans.localPosition.z);
			
			// Save the text bounds.
			mTextBoundsLocal = text;
			// Same cache as GetTextBounds, but in the label's local space using localScale and
			// localPosition, for the selection boxes that sit beside the label under the same
			// parent.
			mBoundsLocal.center = newCenter;
			mBoundsLocal.size = newSize;
		}
		
		// Return the text bounds.
		return mBoundsLocal;
	}
	
	/// <summary>
	/// Gets the line bounds.
	/// </summary>
	/// <returns>The line bounds.</returns>
	/// <param name="text">Text.</param>
	/// <param name="line">Line.</param>
	public Bounds GetLineBounds(string text, int line)
	{
		// Split the text up by lines.
		string[] lines = text.Split(mSplit, StringSplitOptions.None);
		
		// Get the text of the line we're looking for.
		string oneLine = lines[line];
		
		// Get the text bounds of that line.
		mLineBounds = GetTextBounds(oneLine);
		
		// Modify the center of the bounds as it works for the entire text and here were working for a single line at a time.
		mLineBounds.center = new Vector3(mLineBounds.center.x, mLineBounds.center.y - mLineBounds.size.y * line, mLineBounds.center.z);
		
		return mLineBounds;
	}
	
	/// <summary>
	/// Gets the line bounds as a local position.
	/// </summary>
	/// <returns>The line bounds local.</returns>
	/// <param name="text">Text.</param>
	/// <param name="line">Line.</param>
	public Bounds GetLineBoundsLocal(string text, int line)
	{
		// Split the text up by lines.
		string[] lines = text.Split(mSplit, StringSplitOptions.None);
		
		// Get the text of the line we're looking for.
		string oneLine = lines[line];
		
		// Get the text bounds of that line.
		Bounds lineBounds = GetTextBoundsLocal(oneLine);
		
		// Modify the center of the bounds as it works for the entire text and here were working for a single line at a time.
		lineBounds.center = new Vector3(lineBounds.center.x, lineBounds.center.y - lineBounds.size.y * line, lineBounds.center.z);
		
		// This is a copy, so the GetTextBoundsLocal cache keeps its own center.
		return lineBounds;
	}
	
	/// <summary>
	/// Gets the number of lines.
	/// </summary>
	/// <returns>The number of lines.</returns>
	/// <param name="text">Text.</param>
	public int GetNumberOfLines(string text)
	{
		// Check if the contents of the text has changed.
		if (mNumLinesText != text)
		{
			// Update the internal lines text.
			mNumLinesText = text;
			
			// Get the number of lines in the new text.
			mNumLines = text.Split(mSplit, StringSplitOptions.None).Length;
		}
		
		// Return the number of lines in the text.
		return mNumLines;
	}
	
	/// <summary>
	/// Gets the formatted text.
	/// </summary>
	/// <returns>The formatted text.</returns>
	/// <param name="text">Text.</param>
	/// <param name="fromInput">If set to <c>true</c> from input.</param>
	public string GetFormattedText(string text, bool fromInput)
	{
		// Check if the contents of the text or its source has changed.
		if (mFText != text || mFFromInput != fromInput)
		{
			// One cache entry is keyed on both the text and the fromInput flag. A call with either
			// one different overwrites it, so callers must use the returned string before
			// formatting anything else.
			mFFromInput = fromInput;
			
			// Check if this is coming from the input.
			if (fromInput)
			{
				// Use the internal label.
				string oldText = mLabel.text;
				
				// Get the formatting from the label.
				if (mLabel.text != text)
					mLabel.text = text;
				
				// Get a formatted string from the widget.
				// NOTE:  This will allow text wrapping to work without breaking the width of the saved labels,
				// which is very important for calculations when working with carat and text selection.
				mFormatted = mLabel.text;
				
				// Reset the label.
				if (mLabel.text != oldText)
					mLabel.text = oldText;
				
				// The key is stored only after mFormatted holds the matching result, so a later
				// hit never returns text formatted from another input. This branch reads back
				// text, not processedText.
				mFText = text;
			}
			else
			{
				// Use the internal label.
				string oldText = mLabel.text;
				
				// Get the formatting from the label.
				if (mLabel.text != text)
					mLabel.text = text;
				
				// Get a formatted string from the widget.
				// NOTE:  This will allow text wrapping to work without breaking the width of the saved labels,
				// which is very important for calculations when working with carat and text selection.
				mFormatted = mLabel.processedText;
				
				// Reset the label.
				if (mLabel.text != oldText)
					mLabel.text = oldText;
				
				// mLabel.text was set to the input only long enough to read processedText, and was
				// then restored. The label's visible text is unchanged once this returns.
				mFText = text;
			}
		}
		
		// Return the formatted text.
		return mFormatted;
	}
	
	/// <summary>
	/// Copy the selected text to the clipboard.
	/// </summary>
	public void Copy()
	{
		// Check if text is selected.
		if (isTextSelected)
			// Set the selection to the clipboard.
			SetToClipboard(selectedText);
	}
	
	/// <summary>
	/// Selects all the text.
	/// </summary>
	public void SelectAll()
	{
		// Enable the selection start.
		selectionStart = 0;
		
		// Set the carat to select the entire text in the label.
		SetCaratTo(GetText().Length);
	}
	
	/// <summary>
	/// Used to clear the selection without having to select elsewhere.
	/// </summary>
	public void Reset()
	{
		// Clear the selection.
		ClearSelection();
		
		// Clear the old selection.
		mOldSelection = Vector2.zero;
		
		// Clear the selection start.
		selectionStart = -1;
	}

	#endregion
}
