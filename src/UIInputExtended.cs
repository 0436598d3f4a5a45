/*
 * Extends an NGUI UIInput on the same object with its own text caret, mouse and keyboard text
 * selection, word and select-all shortcuts, and clipboard copy, cut and paste. The component keeps
 * the edited text split at the caret into two string buffers. It rebuilds the UIInput's text from
 * those buffers after every change, so it handles typed characters itself rather than letting
 * UIInput insert them. Caret and selection placement measure the label's wrapped text with the
 * font, turning text positions into world-space bounds and back. A floating carat label, or a
 * character inside the text, shows the caret, and pooled UITextures draw the selection highlight.
 */
using UnityEngine;
using System.Text;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Requires a UIInput on the same GameObject, because Awake reads and rewires it without a null
/// check.
/// </summary>
[AddComponentMenu("MELNEDOR/Ultimate Input/Input Extended")]
[RequireComponent(typeof(UIInput))]
public class UIInputExtended : MonoBehaviour
{
	/// <summary>
	/// Set in OnSelect(true) to the instance that most recently gained focus.
	/// </summary>
	public static UIInputExtended current;
	
	#region shared textures and colors
	static Color mSelectionColor;
	static Color mCaratColor;
	/// <summary>
	/// Shared by every instance: a single 1x1 white texture, created by the first Awake to run and
	/// tinted through material and widget colors.
	/// </summary>
	static Texture2D mSelectionTexture;
	#endregion
	public Shader selectionShader;
	public Material cachedShader;
	public bool useClassicCarat; //false = carat done with tweening ; true = carat done with label and text changing
	public bool textSelection = true;
	public Color selectionColor = Color.cyan;
	/// <summary>
	/// In classic mode UpdateCaratChar overwrites this with an empty string on each blink-off, so
	/// the configured character is also kept in mCaratChar.
	/// </summary>
	public string caratChar = "|";
	public Color caratColor = Color.white;
	public float caratTweenSpeed = .4f; // 0 to deactivate
	public bool blinkingCarat = true;
	public float blinkTime = .5f;
	public UIWidget selectedState;
	public UIButton clearButton;
	
	UITextMenu mTextMenu;
	UIPanel panel;
	UIDraggablePanel drgPanel;
	Transform mDragPanelTrans;
	UIInput mInput;
	
	#region Carat
	/// <summary>
	/// Set by Select and by multi-line submit, so that Update re-selects the input and OnSelect
	/// rebuilds the buffers without moving the caret to the end.
	/// </summary>
	bool mForceSelect = false;
	/// <summary>
	/// These two buffers hold the real text, split at the caret; GetText joins them and UpdateInput
	/// pushes the result into the UIInput.
	/// </summary>
	StringBuilder beforeCarat;
	StringBuilder afterCarat;
	UILabel caratLabel;
	Vector3 mCaratPos;
	Vector2 mCaratWorldPos;
	string mCaratChar;
	TweenColor mCaratTween;
	#endregion
	
	#region Label
	UILabel mLabel;
	UIFont mFont;
	Transform mLabelTrans;
	/// <summary>
	/// The label's starting text, which Clear restores and which deselection puts back when the
	/// input is empty.
	/// </summary>
	string mText;
	GameObject mLastHover;
	#endregion
	
	#region Selection
	/// <summary>
	/// The selection last drawn; UpdateSelection only rebuilds highlight quads when the current
	/// selection differs from it.
	/// </summary>
	Vector2 mOldSelection;
	Material mSelectionMat;
	bool mMouseSelect = false;
	bool mSelectWord = false;
	Transform mInputTrans;
	Vector2 mSelection;
	bool mMenuSelect = false;
	Color mDefaultColor;
	
	public int lineOfCarat
	{
		get{ return GetNumberOfLines(GetFormattedText(beforeCarat.ToString (), false)) - 1; }
	}
	/// <summary>
	/// Returns the right edge, vertically centred, of the last wrapped line of the text before the
	/// caret.
	/// </summary>
	public Vector2 caratWorldPosition
	{
		get
		{
			if (beforeCarat == null)
				return inputTransform.position;
			
			Bounds bounds = GetLineBounds(GetFormattedText(beforeCarat.ToString(), false), lineOfCarat);
			
			mCaratWorldPos.x = bounds.center.x + bounds.extents.x;
			mCaratWorldPos.y = bounds.center.y;
			return mCaratWorldPos;
		}
	}
	public Transform inputTransform
	{
		get
		{
			if (mInputTrans == null)
			{
				mInputTrans = transform;
			}
			return mInputTrans;
		}
	}
	public int caratTextPosition
	{
		get{ return beforeCarat != null ? beforeCarat.Length : 0; }
	}
	/// <summary>
	/// The selection as an ordered (start, end) pair built from the anchor selectionStart and the
	/// caret, or (-1, -1) when there is no anchor. Example: anchor 5 and caret 2 give (2, 5).
	/// </summary>
	[SerializeField]
	public Vector2 selection
	{
		get
		{
			if (selectionStart < 0)
			{
				mSelection.x = mSelection.y = -1f;
				return mSelection;
			}
			
			if (selectionStart < caratTextPosition)
			{
				mSelection.x = selectionStart;
				mSelection.y = caratTextPosition;
			}
			else
			{
				mSelection.x = caratTextPosition;
				mSelection.y = selectionStart;
			}
			return mSelection;
		}
	}
	/// <summary>
	/// Cuts the selected range out of the caret-free text. For the selection (2, 5) this is
	/// Substring(2, 3).
	/// </summary>
	public string selectedText
	{
		get
		{
			if ((selection.x == 0 && selection.y == 0) || mInput.text.Length == 0)
			{
				return string.Empty;
			}
			else
			{
				return GetText(false).Substring((int)selection.x, (int)(selection.y - selection.x));
			}
		}
	}
	public bool isTextSelected
	{
		// A selection counts only when an anchor exists and it differs from the caret position.
		get{ return selection.x >= 0 && selection.y >= 0 ? selection.x != selection.y : false; }
	}
	public bool isShiftPressed
	{
		get{ return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift); }
	}
	
	/// <summary>
	/// The text index where a selection is anchored; -1 means nothing is anchored.
	/// </summary>
	int selectionStart = -1;
	Transform dragPanelTrans
	{
		get
		{
			if (drgPanel == null)
				return null;
			if (mDragPanelTrans == null)
				mDragPanelTrans = drgPanel.transform;
			return mDragPanelTrans;
		}
	}
	#endregion
	
	bool mMultiLine
	{
		get{ return mLabel.multiLine; }
	}
	
	#region Key Pressing
	/// <summary>
	/// Key repeat timing: a press moves the caret once and waits mHoldKeyTime (0.5 s). While the
	/// key is still held, it then moves again every mKeyRate (0.025 s).
	/// </summary>
	float mKeyUpdate, mKeyPress;
	float mKeyRate = .025f;
	float mHoldKeyTime = .5f;
	#endregion
	
	/// <summary>
	/// Hooks the validator so that typed characters go through OnValidation. It caches the label,
	/// font and starting text, and seeds beforeCarat with the current input text.
	/// </summary>
	void Awake()
	{
		if (clearButton != null)
			UIEventListener.Get(clearButton.gameObject).onClick += Clear;
		if (selectedState != null)
			selectedState.alpha = 0;
		
		mInput = GetComponent<UIInput>();
		mInput.validator += OnValidation;
		mDefaultColor = mInput.label.color;
		
		// UIInput's own caret is blanked because this component draws its caret itself.
		mInput.caratChar = string.Empty;
		mLabel = mInput.label;
		mFont = mLabel.font;
		mLabelTrans = mLabel.cachedTransform;
		mText = mLabel.text;
		beforeCarat = new StringBuilder(mInput.text);
		afterCarat = new StringBuilder();
		
		if (mSelectionTexture == null) 
		{
			mSelectionTexture = new Texture2D(1, 1);
			mSelectionTexture.SetPixel(0, 0, Color.white);
			mSelectionTexture.wrapMode = TextureWrapMode.Repeat;
			mSelectionTexture.Apply (false,true);
		}
		
		// The selection material belongs to each instance. It falls back to cachedShader's shader
		// when no selectionShader is assigned.
		if (mSelectionMat == null)
		{
			if (selectionShader == null)
				selectionShader = cachedShader.shader;
			
			mSelectionMat = new Material (selectionShader);
			mSelectionMat.mainTexture = mSelectionTexture;
			mSelectionMat.color = selectionColor;
		}
		
		if (selectedState != null)
		{
			NGUITools.SetActive(selectedState.gameObject, false);
			NGUITools.SetActive(selectedState.gameObject, true);
		}
		if (drgPanel == null)
		{
			drgPanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		}
		
		// Multi-line labels are pivoted top-left because GetTextBounds measures text from the
		// label's position as its top-left corner.
		if (mMultiLine)
		{
			mLabel.pivot = UIWidget.Pivot.TopLeft;
		}
		
		SetCaratChar();
	}
	void Start()
	{
		GetFromClipboard();
		
		if (UITextMenu.instance != null)
			mTextMenu = UITextMenu.instance;
	}
	public static bool GetActive(GameObject go)
	{
		return go && go.activeInHierarchy;
	}
	/// <summary>
	/// Creates the floating "_Carat" label in tween mode, or destroys it in classic mode. The label
	/// sits one z unit in front of the text and one depth above it, and starts inactive until the
	/// input is pressed or selected.
	/// </summary>
	void SetCaratChar()
	{
		mCaratChar = caratChar;
		if (useClassicCarat)
		{
			if (caratLabel)
			{
				NGUITools.Destroy(caratLabel.gameObject);
			}
		}
		else if (!caratLabel)
		{
			GameObject go = new GameObject("_Carat", typeof(UILabel));
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3(0, 0, mLabel.cachedTransform.localPosition.z - 1);
			go.transform.localRotation = Quaternion.identity;
			go.layer = gameObject.layer;
			
			caratLabel = go.GetComponent<UILabel>();
			caratLabel.font = mFont;
			caratLabel.text = caratChar;
			caratLabel.depth = mLabel.depth + 1;
			caratLabel.color = caratColor;
			
			// The ping-pong tween fades the caret between caratColor and the same color with zero
			// alpha.
			if (blinkingCarat && caratTweenSpeed > 0)
			{
				Color nAlpha = caratColor;
				nAlpha.a = 0;
				mCaratTween = TweenColor.Begin(caratLabel.gameObject, caratTweenSpeed, nAlpha);
				mCaratTween.from = caratColor;
				
				mCaratTween.method = UITweener.Method.EaseOut;
				mCaratTween.style = UITweener.Style.PingPong;
			}
			
			// set scale after establishing tweening
			go.transform.localScale = mLabelTrans.localScale;
			NGUITools.SetActive(caratLabel.gameObject, false);
		}
	}
	/// <summary>
	/// Click handler for clearButton: it hides the button, restores the starting text and drops any
	/// selection.
	/// </summary>
	void Clear(GameObject go)
	{
		if (clearButton)
			NGUITools.SetActive(clearButton.gameObject, false);
		
		mInput.text = mText;
		Reset();
	}
	void OnEnable()
	{
		if (blinkingCarat)
			ResetBlink();
	}
	/// <summary>
	/// Makes the caret visible right away by setting mBlink and, in tween mode, by stopping the
	/// fade at full alpha. It then restarts the blink timer.
	/// </summary>
	void ResetBlink()
	{
		mBlink = true;
		
		if (caratLabel != null && !useClassicCarat)
		{
			if (caratTweenSpeed > 0)
			{
				if (mCaratTween != null)
				{
					if (mCaratTween.enabled || caratLabel.alpha != 1)
					{
						mCaratTween.enabled = false;
						caratLabel.alpha = 1;
					}
				}
			}
		}
		
		// Stopping every coroutine first keeps a single Blink loop running at a time.
		StopAllCoroutines();
		StartCoroutine(Blink());
	}
	bool mBlink = true;
	
	/// <summary>
	/// Runs while the component is active. Every blinkTime seconds it re-enables the fade tween and
	/// toggles mBlink, or holds mBlink true when blinking is off.
	/// </summary>
	IEnumerator Blink()
	{
		while (true)
		{
			yield return new WaitForSeconds(blinkTime);
			
			if (mCaratTween != null)
			{
				if (!mCaratTween.enabled)
					mCaratTween.enabled = true;
			}
			
			if (blinkingCarat)
			{
				mBlink = !mBlink;
			}
			else
			{
				mBlink = true;
			}
		}
	}
	
	/// <summary>
	/// Returns the complement of each channel; alpha is left at the Color constructor's default of
	/// 1.
	/// </summary>
	Color InvertColor(Color color)
	{
		return new Color(1 - color.r, 1 - color.g, 1 - color.b);
	}
	/// <summary>
	/// Each frame while the input is selected, this updates the selection highlight and the caret,
	/// then handles arrow keys, Home and End, mouse dragging and Ctrl shortcuts, and finally
	/// rebuilds the input text. While the text menu is open, only the caret is refreshed.
	/// </summary>
	protected void Update()
	{
		if (mForceSelect && !mInput.selected)
		{
			mInput.selected = true;
		}
		
		if (mTextMenu != null && mTextMenu.isOpen)
		{
			UpdateCaratChar();
			return;
		}
		
		if (mInput.selected)
		{
			if (textSelection)
				UpdateSelection();
			
			UpdateCaratChar();
			
			#region Carat Hold
			// The first condition handles the held repeat and skips the frame of the press itself,
			// which the GetKeyDown branch below handles.
			if (Input.GetKey(KeyCode.LeftArrow) && !Input.GetKeyDown(KeyCode.LeftArrow) && Time.time > mKeyUpdate && Time.time > mKeyPress)
			{
				mKeyUpdate = Time.time + mKeyRate;
				MoveCaratLeft ();
			}
			
			if (Input.GetKeyDown(KeyCode.LeftArrow))
			{
				mKeyPress = Time.time + mHoldKeyTime;
				MoveCaratLeft ();
			}
			
			if (Input.GetKey(KeyCode.RightArrow) && !Input.GetKeyDown(KeyCode.RightArrow) && Time.time > mKeyUpdate && Time.time > mKeyPress)
			{
				mKeyUpdate = Time.time + mKeyRate;
				MoveCaratRight ();
			}
			
			if (Input.GetKeyDown(KeyCode.RightArrow))
			{
				mKeyPress = Time.time + mHoldKeyTime;
				MoveCaratRight();
			}
			
			if (Input.GetKey(KeyCode.UpArrow) && !Input.GetKeyDown(KeyCode.UpArrow) && Time.time > mKeyUpdate && Time.time > mKeyPress)
			{
				mKeyUpdate = Time.time + mKeyRate;
				MoveCaratUp ();
			}
			
			if (Input.GetKeyDown(KeyCode.UpArrow))
			{
				mKeyPress = Time.time + mHoldKeyTime;
				MoveCaratUp ();
			}
			
			if (Input.GetKey(KeyCode.DownArrow) && !Input.GetKeyDown(KeyCode.DownArrow) && Time.time > mKeyUpdate && Time.time > mKeyPress)
			{
				mKeyUpdate = Time.time + mKeyRate;
				MoveCaratDown ();
			}
			
			if (Input.GetKeyDown(KeyCode.DownArrow))
			{
				mKeyPress = Time.time + mHoldKeyTime;
				MoveCaratDown();
			}
			
			// ShiftSelection runs before the caret moves, so with Shift held the anchor stays at
			// the old caret position.
			if (Input.GetKeyDown(KeyCode.Home))
			{
				ShiftSelection();
				SetCaratTo(0);
			}
			
			if (Input.GetKeyDown(KeyCode.End))
			{
				ShiftSelection();
				SetCaratTo(GetText(false).Length);
			}
			
			// mouse hold down ; for text selection
			if (mMouseSelect && Input.GetMouseButton(0))
			{
				// While the left button stays down after a press on the text, the caret follows
				// the mouse and the anchor from OnPress stays put, which extends the selection.
				Vector3 mousePos = Input.mousePosition;
				mousePos = UICamera.mainCamera.ScreenToWorldPoint(mousePos);
				
				SetCaratToWorldPos(mousePos);
			}
			#endregion
			
			#region Select All (Ctrl + A)
			if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl))
			{
				if (Input.GetKeyDown(KeyCode.A))
				{
					SelectAll();
				}
			}
			#endregion
			
			#region Copy (Ctrl + C)
			if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl))
			{
				if (Input.GetKeyDown(KeyCode.C))
				{
					Copy ();
				}
			}
			#endregion
			
			#region Cut (Ctrl + X)
			if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl))
			{
				if (Input.GetKeyDown(KeyCode.X))
				{
					Cut ();
				}
			}
			#endregion
			
			#region Paste (Ctrl + V)
			if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl))
			{
				if (Input.GetKeyDown(KeyCode.V))
				{
					Paste ();
				}
			}
			#endregion
			
			UpdateInput (true);
		}
	}
	/// <summary>
	/// In tween mode this moves the carat label to caratWorldPosition. When caratTweenSpeed is 0 it
	/// shows and hides the label with mBlink. In classic mode it swaps the in-text caret character
	/// instead.
	/// </summary>
	void UpdateCaratChar()
	{
		if (caratLabel && !useClassicCarat)
		{
			if (caratLabel.color != caratColor)
				caratLabel.color = caratColor;
			
			if (caratTweenSpeed == 0)
			{
				if (caratLabel.enabled != mBlink)
					caratLabel.enabled = mBlink;
			}
			
			mCaratPos.x = caratWorldPosition.x;
			mCaratPos.y = caratWorldPosition.y;
			mCaratPos.z = mLabelTrans.position.z;
			if (caratLabel.cachedTransform.position != mCaratPos)
			{
				caratLabel.cachedTransform.position = mCaratPos;
				
				Vector3 pos = caratLabel.cachedTransform.localPosition;
				// rounding pos for tweenColor
				pos.x = Mathf.FloorToInt(pos.x);
				pos.y = Mathf.FloorToInt(pos.y);
				caratLabel.cachedTransform.localPosition = pos;
			}
		}
		else if (blinkingCarat)
		{
			// GetText(true) embeds this character, so blinking in classic mode changes the input
			// text itself.
			caratChar = mBlink ? mCaratChar : string.Empty;
		}
	}
	
	/// <summary>
	/// UIInput validator: it replaces any selection with the typed character at the caret and
	/// rebuilds the text. It returns '\0' so that UIInput does not insert the character a second
	/// time.
	/// </summary>
	char OnValidation(string currentText, char nextChar)
	{
		DeleteSelectedText ();
		beforeCarat.Append(nextChar);
		UpdateInput (true);
		
		SpringDragPanelToCarat ();
		ResetBlink ();
		return '\0';
	}
	/// <summary>
	/// Joins the two buffers. In classic mode, and only when asked, the caret character goes
	/// between them.
	/// </summary>
	string GetText(bool withCarat)
	{
		if (beforeCarat != null && afterCarat != null)
		{
			if (withCarat && useClassicCarat)
			{
				return beforeCarat.ToString () + caratChar + afterCarat.ToString ();
			}
			else
			{
				return beforeCarat.ToString () + afterCarat.ToString ();
			}
		}
		
		return string.Empty;
	}
	/// <summary>
	/// Removes the selected range from whichever buffer holds it. If the selection starts at the
	/// caret, the range lies in afterCarat and its start is cut. Otherwise the caret is at the end
	/// and the range is cut from beforeCarat at selection.x. Example: caret 5 and anchor 2 remove 3
	/// characters from beforeCarat at index 2.
	/// </summary>
	void DeleteSelectedText()
	{
		if (isTextSelected)
		{
			int count = (int)Mathf.Abs (selection.y - selection.x);
			
			if ((int)selection.x == caratTextPosition)
			{
				if (afterCarat.Length > 0)
					afterCarat.Remove(0, count);
			}
			else
			{
				if (beforeCarat.Length > 0)
					beforeCarat.Remove((int)selection.x, count);
			}
			
			selectionStart = -1;
		}
		
		ClearSelection ();
	}
	/// <summary>
	/// With Shift held and selection enabled, this anchors a selection at the caret if none exists
	/// yet; otherwise it drops the selection.
	/// </summary>
	void ShiftSelection()
	{
		if (isShiftPressed && textSelection)
		{
			if (selectionStart < 0) selectionStart = caratTextPosition;
		}
		else
		{
			ClearSelection();
			selectionStart = -1;
		}
	}
	/// <summary>
	/// Redraws the highlight as one quad per wrapped line of the selected text. The first quad is
	/// offset by the width of the text that precedes the selection on its line, and later quads
	/// step down one line height each.
	/// </summary>
	void UpdateSelection()
	{
		if (0 == mLabel.text.Length)
			return;
		
		if (textSelection)
		{
			if (mOldSelection != selection)
			{
				if (isTextSelected && mInput.selected)
				{
					ClearSelection ();
					
					// The wrapped text before the selection fixes the line and horizontal offset
					// where the highlight starts.
					string subSelection = GetFormattedText(GetText(false).Substring (0, (int)selection.x), false);
					int lastLine = GetNumberOfLines(subSelection);
					
					Bounds textLastLineBoundsLocal = GetLineBoundsLocal(subSelection, lastLine - 1);
					
					string selectedTxt = GetFormattedText(selectedText, false);
					int lines = GetNumberOfLines(selectedTxt);
					
					for (int i = 0; i < lines; i++)
					{
						UITexture bkSelection = GetSelectionBackground(base.name + i);
						
						Bounds curTextLineBoundsLocal = GetLineBoundsLocal(selectedTxt, i);
						
						if (i == 0)
						{
							mSelectPos.x = curTextLineBoundsLocal.center.x + textLastLineBoundsLocal.size.x;
							mSelectPos.y = textLastLineBoundsLocal.center.y;
							mSelectPos.z = mLabelTrans.localPosition.z - 1;
							
							bkSelection.cachedTransform.localPosition = mSelectPos;
						}
						else
						{
							mSelectPos.x = curTextLineBoundsLocal.center.x;
							mSelectPos.y = textLastLineBoundsLocal.center.y - (curTextLineBoundsLocal.size.y * i);
							mSelectPos.z = mLabelTrans.localPosition.z - 1;
							
							bkSelection.cachedTransform.localPosition = mSelectPos;
						}
						
						// The quad's transform scale is set to the line's size, so the 1x1 texture
						// covers that line.
						bkSelection.cachedTransform.localScale = curTextLineBoundsLocal.size;
					}
				}
				
				mOldSelection = selection;
			}
		}
	}
	/// <summary>
	/// Highlight quads move between these lists, in use and unused, so that they are reused instead
	/// of created every time the selection changes.
	/// </summary>
	List<UITexture> mUnused = new List<UITexture>();
	List<UITexture> mList = new List<UITexture>();
	
	/// <summary>
	/// Counts down from the end because Delete removes entries from mList.
	/// </summary>
	void ClearSelection()
	{
		for (int i = mList.Count; i > 0; )
			Delete(mList[--i]);
	}
	/// <summary>
	/// Reuses the most recent spare quad when one exists. Setting its color again also restores the
	/// alpha that Delete zeroed.
	/// </summary>
	UITexture GetSelectionBackground(string id)
	{
		if (mUnused.Count > 0)
		{
			UITexture uiTex = mUnused[mUnused.Count - 1];
			uiTex.color = selectionColor;
			uiTex.name = id;
			mUnused.RemoveAt(mUnused.Count - 1);
			mList.Add(uiTex);
			return uiTex;
		}
		
		UITexture ent = NGUITools.AddWidget<UITexture>(gameObject);
		ent.name = id;
		// New quads are hidden in the hierarchy view and share this instance's selection material.
		ent.gameObject.hideFlags = HideFlags.HideInHierarchy;
		ent.material = mSelectionMat;
		ent.color = selectionColor;
		
		mList.Add(ent);
		return ent;
	}
	Vector3 mSelectPos;
	
	/// <summary>
	/// Returns a quad to the pool and makes it invisible rather than destroying it.
	/// </summary>
	void Delete(UITexture ent)
	{
		mList.Remove(ent);
		mUnused.Add(ent);
		ent.alpha = 0f;
	}
	void SetCaratToWorldPos(Vector3 worldPos)
	{
		int[] txtPos = WorldToTextPos(worldPos);
		if (txtPos != null)
		{
			SetCaratTo(txtPos[0], txtPos[1]);
		}
	}
	/// <summary>
	/// Hit-tests a world point against the wrapped text and returns {line, character}, or null when
	/// no line matches. For each line it tries three passes.
	/// </summary>
	int[] WorldToTextPos(Vector3 worldPos)
	{
		string formatted = GetFormattedText(GetText (false), false);
		
		string[] lineArray = formatted.Split(mSplit, System.StringSplitOptions.None);
		
		for (int i = 0, lineCount = lineArray.Length; i < lineCount; i++)
		{
			string line = lineArray[i];
			
			Bounds lineBoundsLocal = new Bounds(Vector3.zero, Vector3.zero);
			
			string s = string.Empty;
			
			// First pass: the first prefix of this line whose box contains the point gives the
			// character index. The z is copied from the box so that only x and y are tested.
			for (int j = 0, charCount = line.Length; j <= charCount; j++)
			{
				s = line.Substring(0, j);
				
				lineBoundsLocal = GetTextBounds(s);
				lineBoundsLocal.center = new Vector3(lineBoundsLocal.center.x, lineBoundsLocal.center.y - lineBoundsLocal.size.y * i, lineBoundsLocal.center.z);
				worldPos.z = lineBoundsLocal.center.z;
				if (lineBoundsLocal.Contains(worldPos))
				{
					return new int[]{i, j }; 
				}
			}
			
			// Second pass: a box as wide as a long run of 'A' on this row catches a point to the
			// right of the text and maps it to the end of the line.
			string sizeText = new string('A', 200);
			
			lineBoundsLocal = GetLineBounds(GetFormattedText(sizeText, false), 0);
			lineBoundsLocal.center = new Vector3(lineBoundsLocal.center.x, lineBoundsLocal.center.y - lineBoundsLocal.size.y * i, lineBoundsLocal.center.z);
			worldPos.z = lineBoundsLocal.center.z;
			
			if (lineBoundsLocal.Contains(worldPos))
			{
				return new int[]{i, line.Length};
			}
			
			// Third pass: each box is recentred on the point's x, so only height is tested. A
			// point left of the text on this row therefore returns the line's start, with j equal
			// to 0.
			for (int j = 0, charCount = line.Length; j <= charCount; j++)
			{
				s = line.Substring(0, j);
				lineBoundsLocal = GetTextBounds(s);
				lineBoundsLocal.center = new Vector3(worldPos.x, lineBoundsLocal.center.y - lineBoundsLocal.size.y * i, lineBoundsLocal.center.z);
				worldPos.z = lineBoundsLocal.center.z;
				
				if (lineBoundsLocal.Contains(worldPos))
				{
					return new int[]{ i, j}; 
				}
			}
		}
		return null;
	}
	int LinePosToStringPos(int line, int pos, bool splitBySpace)
	{
		string formatted = GetFormattedText (GetText (false), splitBySpace);
		
		string[] lines = formatted.Split(splitBySpace ? mSplitSpace : mSplit, splitBySpace ? System.StringSplitOptions.RemoveEmptyEntries : System.StringSplitOptions.None);
		
		int strPos = pos;
		
		for (int i = 0; i < line; i++)
		{
			strPos += (lines[i].Length + 1);
		}
		
		return strPos;
	}
	/// <summary>
	/// Pushes the buffer text into the UIInput, writing only when it changed. Empty text is written
	/// as a single space, which OnSelect treats as empty.
	/// </summary>
	public void UpdateInput(bool withCarat)
	{
		string text = GetText (withCarat);
		
		if (string.IsNullOrEmpty(text))
		{
			if (mInput.text != " ") mInput.text = " "; // label with empty strings tend to return an exception
		}
		else if (mInput.text != text)
		{
			mInput.text = text;
		}
	}
	/// <summary>
	/// When the caret is outside the draggable panel's clip area, this springs the panel
	/// vertically. The spring covers the caret's distance to the nearer edge plus one label height,
	/// so the caret comes back into view.
	/// </summary>
	void SpringDragPanelToCarat()
	{
		if (drgPanel)
		{
			if (panel == null)
				panel = drgPanel.gameObject.GetComponent<UIPanel>();
			
			Vector4 clipRange = panel.clipRange;
			
			Vector3 panelSpringPos = dragPanelTrans.localPosition;
			// The clip range gives the centre in x and y and the size in z and w.
			Bounds panelBounds = new Bounds(new Vector3(clipRange.x, clipRange.y), new Vector3(clipRange.z, clipRange.w));
			
			Vector3 caratHorVer = dragPanelTrans.InverseTransformPoint(caratWorldPosition);
			caratHorVer.z = 0;
			
			float caratHeight = mLabelTrans.localScale.y;
			
			if (panelBounds.Contains(caratHorVer) == false)
			{
				float distance = 0;
				if(caratHorVer.y > panelBounds.center.y)
				{
					Vector3 edge = new Vector3(caratHorVer.x, panelBounds.center.y + panelBounds.extents.y);
					distance = Vector3.Distance(caratHorVer, edge) + caratHeight;
					SpringPanel.Begin(drgPanel.gameObject, new Vector3(panelSpringPos.x, panelSpringPos.y - distance, panelSpringPos.z), 100);
				}
				else
				{
					Vector3 edge = new Vector3(caratHorVer.x, panelBounds.center.y - panelBounds.extents.y);
					distance = Vector3.Distance(caratHorVer, edge) + caratHeight;
					SpringPanel.Begin(drgPanel.gameObject, new Vector3(panelSpringPos.x, panelSpringPos.y + distance, panelSpringPos.z), 100);
				}
			}
		}
	}
	#region Methods Messaged by Ngui
	/// <summary>
	/// A right-click opens the text menu with flags for whether text is selected, the clipboard
	/// content is non-empty, and the label has non-blank text. A click while the menu is open
	/// closes it.
	/// </summary>
	void OnClick()
	{
		if (enabled && GetActive(gameObject)&& mTextMenu != null)
		{
			if (Input.GetMouseButtonDown(1) || Input.GetMouseButtonUp(1))
			{
				mTextMenu.Open(isTextSelected, !string.IsNullOrEmpty(mTextEditor.content.text), !string.IsNullOrEmpty(mLabel.text.Trim()), true);
				return;
			}
			else if (mTextMenu.isOpen)
			{
				if (mTextMenu.isOpen)
					mTextMenu.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
				
				return;
			}
		}
	}
	/// <summary>
	/// A left press gives focus, places the caret at the mouse and anchors a selection there for
	/// dragging. A release hides the text cursor and drops an empty selection.
	/// </summary>
	void OnPress(bool isPressed)
	{
		if (enabled && GetActive(gameObject))
		{
			// Presses with Shift held are ignored here, so the Shift handling further down only
			// ever clears a selection.
			if (isShiftPressed)
				return;
			
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
			{
				if (isPressed) {
					if(selectedState)
						selectedState.alpha = 1;
					if (mTextMenu != null)
					{
						if (Input.GetMouseButtonDown(1) || Input.GetMouseButtonUp(1))
						{
							mTextMenu.Open(isTextSelected, !string.IsNullOrEmpty(mTextEditor.content.text), !string.IsNullOrEmpty(mInput.text.Trim()), true);
	
							return;
						}
						else if (mTextMenu.isOpen)
						{
							if (mTextMenu.isOpen)
								mTextMenu.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
							
							return;
						}
					}
				}
				
				if (isPressed && textSelection)
				{
					if (mInput.selected)
						UpdateInput(false); // OnSelect reads the text from the label: without the classic carat
					mInput.selected = true;
					// OnSelect(true) rebuilds beforeCarat from the label before the caret is moved
					// to the mouse below.
					OnSelect(true);
					
					if (caratLabel && !GetActive(caratLabel.gameObject))
						NGUITools.SetActive(caratLabel.gameObject, true);
					
					if (!isTextSelected)
					{
						selectionStart = -1;
						ClearSelection();
					}
					
					ShiftSelection();
					
					Vector3 mousePos = Input.mousePosition;
					mousePos = UICamera.mainCamera.ScreenToWorldPoint(mousePos);
					
					SetCaratToWorldPos(mousePos);
					mMouseSelect = false;
					
					int[] nPos = WorldToTextPos(mousePos);
					
					if (nPos != null)
					{
						if (nPos.Length == 2)
						{
							// The anchor is set at the clicked index, so dragging in Update
							// selects from here.
							selectionStart = LinePosToStringPos(nPos[0], nPos[1], false);
							
							SetCaratTo(selectionStart);
							mMouseSelect = true;
						}
					}
				}
				else if (!isPressed)
				{
					// deselecting from popup menu
					if (mTextMenu != null && mTextMenu.isOpen)
					{
						if (mTextMenu.isOpen)
							mTextMenu.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
						
						return;
					}
					
					// On release the floating caret is hidden unless the input is still focused or
					// a forced select is pending.
					if (caratLabel && !mForceSelect && !mInput.selected)
						NGUITools.SetActive(caratLabel.gameObject, false);
					
					UITextCursor.Hide();
					mMouseSelect = false;
					
					if (!isTextSelected)
						ClearSelection();
				}
			}
		}
	}
	void OnHover(bool isOver)
	{
		if (isOver)
		{
			UITextCursor.Show();
		}
		else
			UITextCursor.Hide();
	}
	/// <summary>
	/// UIInput calls this after changing its own text. Since typing goes through OnValidation, a
	/// text shorter than the buffers means a deletion, and the same deletion is applied to the
	/// buffers.
	/// </summary>
	void OnInput(string text)
	{
		if (enabled && GetActive(gameObject))
		{
			if (mTextMenu != null  && mTextMenu.isOpen)
			{
				return;
			}
				
			
			if (clearButton != null)
			{
				// The clear button is shown only when the text is non-empty and differs from the
				// starting text.
				NGUITools.SetActive(clearButton.gameObject, mInput.text != mText && !string.IsNullOrEmpty(mInput.text));
			}
			
			if (mInput.text != null)
			{
				if (GetText(true).Length > mInput.text.Length)
				{
					// deleting selected chars
					if (isTextSelected)
					{
						DeleteSelectedText();
					}
					// pressing delete
					else if (Input.GetKey(KeyCode.Delete))
					{
						if (afterCarat.Length > 0)
							afterCarat.Remove(0, 1);
					}
					// pressing backspace
					else
					{
						if (beforeCarat.Length > 0)
							beforeCarat.Remove(beforeCarat.Length - 1, 1);
					}
					
					ResetBlink();
					SpringDragPanelToCarat();
					
					UpdateInput(true);
				}
				
				// Any edit drops the selection anchor and its highlight.
				if (selectionStart != -1)
				{
					selectionStart = -1;
					ClearSelection();
				}
			}
		}
	}
	void OnScroll(float delta)
	{
		if (enabled && GetActive(gameObject) && drgPanel != null)
		{
			drgPanel.Scroll(delta);
		}
	}
	/// <summary>
	/// On focus this refills the buffers from the label, either keeping afterCarat for a forced
	/// select or putting the caret at the end. On losing focus it restores the placeholder when
	/// empty and hides the caret.
	/// </summary>
	void OnSelect(bool isSelected)
	{
		// The placeholder restore and caret hiding are skipped while a menu-driven or forced
		// selection is in progress.
		if (!mMenuSelect && !isSelected && !mForceSelect)
		{
			if (string.IsNullOrEmpty(mInput.text) || mInput.text == " ")
			{
				if (!string.IsNullOrEmpty(mText))
					mInput.text = mText;
			}
			
			if (caratLabel)
				NGUITools.SetActive(caratLabel.gameObject, false);
			if(selectedState)
				selectedState.alpha = 0;
		}
		
		if (enabled && GetActive(gameObject))
		{
			if (mTextMenu != null && mTextMenu.isOpen)
			{
				if (mTextMenu.isOpen && isSelected == false)
				{
					mTextMenu.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
				}
				
				return;
			}
			
			if (mInput.selected == false)
				return;
			
			if (isSelected)
			{
				// clear the text before the carat
				if (beforeCarat.Length > 0)
					beforeCarat.Remove(0, beforeCarat.Length);
				
				current = this;
				
				// For a forced select, afterCarat still holds the text after the caret, so only
				// the label text before it goes into beforeCarat. In classic mode one more
				// character is dropped for the caret character.
				if (mForceSelect)
				{
					mForceSelect = false;
					if (useClassicCarat)
						beforeCarat.Insert(0, mLabel.text.Substring(0, mLabel.text.Length - afterCarat.Length - 1));
					else
						beforeCarat.Insert(0, mLabel.text.Substring(0, mLabel.text.Length - afterCarat.Length));
				}
				else
				{
					// carat position corresponds to label's position (" " is an empty text's)
					if (mLabel.text != " ")
						beforeCarat.Insert(0, mLabel.text);
					afterCarat.Remove(0, afterCarat.Length);
				}
				
				SpringDragPanelToCarat();
			}
			else
			{
				UITextCursor.Hide();
				mLabel.color = mDefaultColor;
	
				if (caratLabel != null && !useClassicCarat)
				{
					if (caratTweenSpeed > 0)
					{
						caratLabel.alpha = 0;
						if (mCaratTween != null) mCaratTween.enabled = false;
					}
				}
				
				UpdateInput (mForceSelect); // with carat if force
				ClearSelection();
			}
		}
	}
	/// <summary>
	/// In multi-line mode Enter replaces any selection with a newline at the caret. mForceSelect
	/// then makes Update select the input again and keeps the caret in place.
	/// </summary>
	void OnSubmit()
	{
		if (mMultiLine)
		{
			DeleteSelectedText();
			beforeCarat.Append("\n");
			
			ResetBlink();
			SpringDragPanelToCarat();
			
			UpdateInput(false);
			mForceSelect = true;
			
			if (caratLabel && !GetActive(caratLabel.gameObject))
				NGUITools.SetActive(caratLabel.gameObject, true);
		}
	}
	/// <summary>
	/// Alternates on each double click: the first selects all, the next selects from the start of
	/// the word before the caret to the clicked position, and so on.
	/// </summary>
	void OnDoubleClick()
	{
		mSelectWord = !mSelectWord;
		
		if (!mSelectWord)
		{
			string formatted = GetFormattedText (GetText (false), true);
			
			// Searches backwards from just before the caret for a space or newline. In "hello
			// world" with the caret at 8, the space at 5 gives wordStart 6.
			int wordStart = formatted.LastIndexOfAny(new char[] {' ', '\n'}, Mathf.Max(caratTextPosition - 1, 0));
			
			if (wordStart < 0)
				wordStart = 0;
			else
				wordStart++;
			
			// When the separator is the last character, the start is pulled back inside the text.
			if (wordStart == formatted.Length)
				wordStart--;
			
			Vector3 mousePos = Input.mousePosition;
			mousePos = UICamera.mainCamera.ScreenToWorldPoint(mousePos);
			
			SetCaratToWorldPos(mousePos);
			mMouseSelect = false;
			
			int[] nPos = WorldToTextPos(mousePos);
			
			if (nPos != null)
			{
				if (nPos.Length == 2)
				{
					selectionStart = wordStart;
					SetCaratTo(LinePosToStringPos(nPos[0], nPos[1], false));
					mMouseSelect = true;
				}
			}
		}
		else
		{
			SelectAll();
		}
	}
	/// <summary>
	/// Forwards key events to the text menu when one exists.
	/// </summary>
	void OnKey(KeyCode key)
	{
		if (enabled && GetActive(gameObject) && mTextMenu != null)
		{
			mTextMenu.SendMessage("OnKey", key, SendMessageOptions.DontRequireReceiver);
		}
	}
	#endregion
	
	#region NGUITools dll dependant Methods
	/// <summary>
	/// A shared Unity TextEditor and GUIContent reach the system clipboard. The clipboard methods
	/// point the editor back at this content before each use.
	/// </summary>
	static TextEditor mTextEditor = new TextEditor();
	static GUIContent mContent = new GUIContent();
	
	/// <summary>
	/// Fills the content with the text and selects all of it, so that Copy places exactly that text
	/// on the clipboard.
	/// </summary>
	void SetToClipboard(string text)
	{
		if (mTextEditor.content != mContent) mTextEditor.content = mContent;
		
		mContent.text = text;
		mTextEditor.SelectAll();
		mTextEditor.Copy();
	}
    
	/// <summary>
	/// Empties the content first, so the editor's Paste leaves only the clipboard text in it.
	/// </summary>
	string GetFromClipboard()
	{
		if (mTextEditor.content != mContent) mTextEditor.content = mContent;
		
        mContent.text = "";
		
        mTextEditor.Paste();
		
        return mTextEditor.content.text;
	}
	#endregion
	
	/// <summary>
	/// Gives focus from code. The forced flag keeps the caret position through the following
	/// OnSelect and keeps Update re-selecting the input.
	/// </summary>
	public void Select (bool menuSelect)
	{
		mMenuSelect = menuSelect;
		mForceSelect = true;
		UICamera.selectedObject = gameObject;
		if (caratLabel)
			NGUITools.SetActive(caratLabel.gameObject, true);
	}
	/// <summary>
	/// An index outside the text leaves the caret where it is, so moving left at position 0 does
	/// nothing.
	/// </summary>
	public void MoveCaratLeft()
	{
		ShiftSelection();
		SetCaratTo(caratTextPosition - 1);
	}
	public void MoveCaratRight()
	{
		ShiftSelection();
		SetCaratTo(caratTextPosition + 1);
	}
	/// <summary>
	/// Moves one caret-character height up in world space and hit-tests there, so the column
	/// follows the pixel position, not the character count.
	/// </summary>
	public void MoveCaratUp()
	{
		ShiftSelection();
		
		Vector3 pos = caratWorldPosition;
		Bounds caratBounds = GetTextBounds(caratChar);
		
		pos.y += caratBounds.size.y;
		
		SetCaratToWorldPos(pos);
	}
	public void MoveCaratDown()
	{
		ShiftSelection();
		
		Vector3 pos = caratWorldPosition;
		Bounds caratBounds = GetTextBounds(caratChar);
		
		pos.y -= caratBounds.size.y;
		
		SetCaratToWorldPos(pos);
	}
	/// <summary>
	/// Places the caret at a wrapped line and column by rebuilding the buffers from the displayed
	/// lines. The length of that prefix is then reused as an index into the unwrapped text.
	/// </summary>
	public void SetCaratTo(int line, int pos)
	{
		string text = GetText (false);
		string formatted = GetFormattedText (text, false);
		
		string[] lineArray = formatted.Split(mSplit, System.StringSplitOptions.None);
		
		beforeCarat = new StringBuilder();
		afterCarat = new StringBuilder();
		
		for (int i = 0; i < line; i++)
		{
			beforeCarat.Append(lineArray[i] + "\n");
		}
		
		beforeCarat.Append(lineArray[line].Substring(0, pos));
		afterCarat.Append(lineArray[line].Substring(pos));
		
		if (line < lineArray.Length - 1)
			afterCarat.Append("\n");
		
		for (int j = line + 1, lineCount = lineArray.Length; j < lineCount; j++)
		{
			afterCarat.Append(lineArray[j]);
			
			if (j < lineArray.Length - 1)
				afterCarat.Append("\n");
		}
		
		// the carat's place is taken from the lines as shown, the text from the text (a wrap is no new line)
		afterCarat = new StringBuilder(text.Substring(beforeCarat.Length));
		beforeCarat = new StringBuilder(text.Substring(0, beforeCarat.Length));
		
		SpringDragPanelToCarat();
		ResetBlink();
	}
	/// <summary>
	/// Splits the caret-free text at pos; an out-of-range pos keeps the current split but still
	/// scrolls and resets the blink.
	/// </summary>
	public void SetCaratTo(int pos)
	{
		string text = GetText(false);
		if (pos >= 0 && pos <= text.Length)
		{
			beforeCarat = new StringBuilder(text.Substring (0, pos));
			afterCarat = new StringBuilder (text.Substring (pos));
		}
		
		SpringDragPanelToCarat();
		ResetBlink();
	}
	string mTextBounds;
	Bounds mBounds = new Bounds(Vector3.zero, Vector3.zero);
	
	/// <summary>
	/// Measures text with the font and scales it by the label's world scale. The box hangs down and
	/// to the right from the label's position. Only the last measured text is cached, and callers
	/// receive a copy of the Bounds struct.
	/// </summary>
	public Bounds GetTextBounds(string text)
	{
		if (mTextBounds != text)
		{
			if (string.IsNullOrEmpty(text))
			{
				// Can't actually calculate 'empty' text.
				Bounds caratBounds = GetTextBounds(mCaratChar);
				// Empty text is given zero width at the height of the caret character, with its
				// centre moved left by half the character's extent.
				caratBounds.center = new Vector3(caratBounds.center.x - caratBounds.extents.x * .5f, caratBounds.center.y, caratBounds.center.z);
				caratBounds.size = new Vector3(0, caratBounds.size.y, caratBounds.size.z);
				
				return caratBounds;
			}
			
			Vector2 size = mFont.CalculatePrintedSize(text, mLabel.supportEncoding, mLabel.symbolStyle);
			
			Vector3 scale = new Vector3(mLabelTrans.lossyScale.x * size.x, mLabelTrans.lossyScale.y * size.y, 1f);
			
			Vector3 center = new Vector3(mLabelTrans.position.x + (scale.x * .5f), mLabelTrans.position.y - (scale.y * .5f), mLabelTrans.position.z);
			
			mTextBounds = text;
			mBounds.center = center;
			mBounds.size = scale;
		}
		return mBounds;
	}
	string mTextBoundsLocal;
	Bounds mBoundsLocal = new Bounds(Vector3.zero, Vector3.zero);
	
	/// <summary>
	/// Does the same as GetTextBounds, but in the label's local space using localScale and
	/// localPosition, with its own one-entry cache.
	/// </summary>
	public Bounds GetTextBoundsLocal(string text)
	{
		if (mTextBoundsLocal != text)
		{
			if (string.IsNullOrEmpty(text))
			{
				// Can't actually calculate 'empty' text.
				Bounds caratBounds = GetTextBoundsLocal(mCaratChar);
				caratBounds.center = new Vector3(caratBounds.center.x - caratBounds.extents.x * .5f, caratBounds.center.y, caratBounds.center.z);
				caratBounds.size = new Vector3(0, caratBounds.size.y, caratBounds.size.z);
				
				return caratBounds;
			}
			
			Vector2 size = mFont.CalculatePrintedSize(text, mLabel.supportEncoding, mLabel.symbolStyle);
			
			Vector3 scale = new Vector3(mLabelTrans.localScale.x * size.x, mLabelTrans.localScale.y * size.y, 1f);
			
			Vector3 center = new Vector3(mLabelTrans.localPosition.x + (scale.x * .5f), mLabelTrans.localPosition.y - (scale.y * .5f), mLabelTrans.localPosition.z);
			
			mTextBoundsLocal = text;
			mBoundsLocal.center = center;
			mBoundsLocal.size = scale;
		}
		return mBoundsLocal;
	}
	/// <summary>
	/// Measures one "\n"-separated line and moves its box down by that many line heights. line must
	/// be a valid index into the split.
	/// </summary>
	public Bounds GetLineBounds(string text, int line)
	{
		string[] lineArray = text.Split(mSplit, System.StringSplitOptions.None);
		
		
		string s = lineArray[line];
		
		mLineBounds = GetTextBounds(s);
		mLineBounds.center = new Vector3(mLineBounds.center.x, mLineBounds.center.y - mLineBounds.size.y * line, mLineBounds.center.z);
		
		return mLineBounds;
	}
	Bounds mLineBounds;
	
	public Bounds GetLineBoundsLocal(string text, int line)
	{
		string[] lineArray = text.Split(mSplit, System.StringSplitOptions.None);
		
		
		string s = lineArray[line];
		
		Bounds lineBounds = GetTextBoundsLocal(s);
		lineBounds.center = new Vector3(lineBounds.center.x, lineBounds.center.y - lineBounds.size.y * line, lineBounds.center.z);
		
		return lineBounds;
	}
	int mNumLines = 0;
	string mNumLinesText;

	/// <summary>
	/// Counts "\n"-separated pieces, so "" counts as 1 line and "a\nb" as 2. The count is cached
	/// for the last text given.
	/// </summary>
	public int GetNumberOfLines(string text)
	{
		if (mNumLinesText != text) {
			mNumLinesText = text;
			mNumLines = text.Split (mSplit, System.StringSplitOptions.None).Length;
		}
		return mNumLines;
	}
	string mFormatted;
	string mFText;
	bool mFFromInput;
	
	/// <summary>
	/// Gets the wrapped form of a text by putting it into the UIInput or label for a moment,
	/// reading back the text or processedText, and then restoring the old text. The result is
	/// cached by text and mode.
	/// </summary>
	public string GetFormattedText(string text, bool fromInput)
	{
		if (mFText != text || mFFromInput != fromInput)
		{
			mFFromInput = fromInput;
			if (fromInput)
			{
				string before = mInput.text;
				
				if (mInput.text != text) mInput.text = text;
				mFormatted = mInput.text;
				
				if (mInput.text != before) mInput.text = before;
				
				mFText = text;
			}
			else
			{
				string before = mLabel.text;
				
				if (mLabel.text != text) mLabel.text = text;
				mFormatted = mLabel.processedText;
				
				if (mLabel.text != before) mLabel.text = before;
				
				mFText = text;
			}
		}
		
		return mFormatted;
	}

	
	string[] mSplit = new string[1] {"\n"};
	string[] mSplitSpace = new string[1] {" "};
	
	public void Copy()
	{
		if (isTextSelected)
		{
			SetToClipboard(selectedText);
		}
	}
	/// <summary>
	/// Copies the selection, if any, and then removes it.
	/// </summary>
	public void Cut()
	{
		if (isTextSelected)
		{
			SetToClipboard(selectedText);
		}
		
		DeleteSelectedText();
	}
	
	/// <summary>
	/// Replaces any selection and appends the clipboard text at the caret; the input text is
	/// rebuilt by the next UpdateInput call.
	/// </summary>
	public void Paste()
	{
		DeleteSelectedText();
		
		string clipboard = GetFromClipboard();
		
		if (beforeCarat != null)
			beforeCarat.Append(clipboard);
	}
	/// <summary>
	/// Anchors at 0 and moves the caret to the end, which selects the whole caret-free text.
	/// </summary>
	public void SelectAll()
	{
		selectionStart = 0;
		SetCaratTo(GetText(false).Length);
	}
	
	/// <summary>
	/// Drops the selection and forgets the drawn one, so the next UpdateSelection compares against
	/// zero.
	/// </summary>
	public void Reset()
	{
		ClearSelection();
		mOldSelection = Vector2.zero;
		
		selectionStart = -1;
	}
}
