/*
 * Turns a UIPopupList into a context menu for text. Open fills it with inputOptions or
 * labelOptions, moves it to the mouse while keeping it on screen, sends OnClick to the popup, and
 * greys out options that do not apply. The popup reports the chosen item to OnMenuSelect, which
 * maps the item's index to an action on UIInputExtended.current or UILabelExtended.current.
 * mOpened records whether a choice follows an Open, and the placeholder item None is restored as
 * the selection after every choice.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attaching this script to the popup menu will cause it to reposition the menu to always fit on the screen.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NJG/Ultimate Input/Right Click Menu")]
public class UITextMenu : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened menu is the one held here.
    /// </summary>
    public  static UITextMenu instance;
	public Camera uiCamera;
	private Transform mTrans;
	private Vector3   mPos;
	/// <summary>
	/// Taken from localScale in Awake and used as the menu's size when keeping it within the
	/// screen.
	/// </summary>
	private Vector3   mSize;
	private UIPopupList mMenu;
	
	/// <summary>
	/// Stays false until the first OnMenuSelect call that is not a real choice; that call only
	/// resets the selection.
	/// </summary>
	private bool mInitialized = false;
	private bool mOpened      = false;

	/// <summary>
	/// Order matters because actions and greying go by index: 0 to 3 here mean cut, copy, paste and
	/// select all.
	/// </summary>
	public  string[]  inputOptions = { "Cut", "Copy", "Paste", "Select All" };
    /// <summary>
    /// By index, 0 copies and 1 selects all.
    /// </summary>
    public  string[]  labelOptions = { "Copy", "Select All" };
	public  Vector2   offset       = new Vector2(0f, 0f);
    private bool      mIsInput     = true;

    public bool isOpen
    {
        get { return mOpened; }
    }

    // Awake.
	void Awake ()
	{
        instance       = this;
		mTrans         = transform;
		mPos           = mTrans.localPosition;
		mSize          = mTrans.localScale;
		mMenu          = GetComponent<UIPopupList>();
		// Selections come back to this object's OnMenuSelect by name.
		mMenu.eventReceiver = gameObject;
		mMenu.functionName  = "OnMenuSelect";
		mMenu.selection     = "None";
		mMenu.items.Clear();
		mMenu.items.Add("None");
	}

    // Start.
    void Start()
    {
        if(uiCamera == null)
        {
            uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        }
    }

    static public bool GetActive (GameObject go)
    {
        return go && go.activeInHierarchy;
    }

	// On the menu select.
    void OnMenuSelect(string option)
    {
        if (enabled && GetActive(gameObject))
        {
			if (mInitialized && mOpened)
			{
                // The placeholder is ignored, so resetting the selection to None never triggers an
                // action.
                if (option.StartsWith("None", System.StringComparison.OrdinalIgnoreCase))
				{
					return;
				}

				// This also reaches this component's own OnSelect, which clears mOpened and resets
				// the selection before the action runs.
				SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);

				if (mIsInput && UIInputExtended.current != null)
					{
					for (int i = 0, imax = mMenu.items.Count; i < imax; ++i)
					{
                        var item = mMenu.items[i];

						// The first item whose text starts with the option sets the index; for
						// example, Copy skips Cut at 0 and matches at 1, which calls Copy.
						if (item.StartsWith(option, System.StringComparison.OrdinalIgnoreCase))
						{
							if (i == 0)
							{
								UIInputExtended.current.Cut();
							}
							else if (i == 1)
							{
								UIInputExtended.current.Copy();
							}
							else if (i == 2)
							{
								UIInputExtended.current.Paste();
							}
							else if (i == 3)
							{
								UIInputExtended.current.SelectAll();
							}

							break;
						}
					}

					// Focus goes back to the input after the action.
					UIInputExtended.current.Select(true);
				}
                else if (!mIsInput && UILabelExtended.current != null)
                {
                    for (int i = 0, imax = mMenu.items.Count; i < imax; ++i)
                    {
                        var item = mMenu.items[i];

                        if (item.StartsWith(option, System.StringComparison.OrdinalIgnoreCase))
                        {
                            if (i == 0)
                            {
                                UILabelExtended.current.Copy();
                            }
                            else if (i == 1)
                            {
                                UILabelExtended.current.SelectAll();
                            }

                            break;
                        }
                    }

                    UILabelExtended.current.Select(true);
                }

				mOpened = false;
				mMenu.selection = "None";
			}
			else
			{
				// A call outside an opening only restores the placeholder and marks the menu
				// initialized, so it is never taken as a choice.
				mMenu.selection = "None";
				mInitialized    = true;
			}
		}
	}

	// On selected.
    void OnSelect(bool isSelected)
    {
        if (!isSelected)
		{
			mOpened = false;
            mMenu.selection = "None";
        }
    }

    // Update the position.
	void UpdatePosition()
    {
		mPos = Input.mousePosition;

		if(uiCamera != null)
		{
			mPos.x = Mathf.Clamp01(mPos.x / Screen.width);
			mPos.y = Mathf.Clamp01(mPos.y / Screen.height);
			
			// Calculate the scale of the parent object.
			float scale = uiCamera.orthographicSize / mTrans.parent.lossyScale.y;
			// Example: orthographicSize 1, parent lossyScale.y 0.0025 and Screen.height 800 give
			// scale 400 and pixelSize 1, so a menu 200 units wide on a 1000-pixel-wide screen
			// takes 0.2 of the viewport.
			float pixelSize = Screen.height * 0.5f / scale;
			Vector2 size = new Vector2(pixelSize * mSize.x / Screen.width, pixelSize * mSize.y / Screen.height);
			
			// Keeps the right edge on screen and holds the anchor at least the menu's height above
			// the bottom.
			mPos.x = Mathf.Min(mPos.x, 1f - size.x);
			mPos.y = Mathf.Max(mPos.y, size.y);
			
			// Set the new position.
			mTrans.position = uiCamera.ViewportToWorldPoint(mPos);
			
			mPos = mTrans.localPosition;
			// Adds the offset and truncates to whole local units.
			mPos.x = (int)(mPos.x + offset.x);
			mPos.y = (int)(mPos.y + offset.y);
			mTrans.localPosition = mPos;
		}
		else
        {
			// Without a camera, the same clamping is done in screen pixels, then the origin is
			// moved to the screen centre.
			if (mPos.x + mSize.x > Screen.width)
			{
				mPos.x = Screen.width - mSize.x;
			}
			
			if (mPos.y - mSize.y < 0f)
			{
				mPos.y = mSize.y;
			}

			mPos.x -= Screen.width  * 0.5f;
			mPos.y -= Screen.height * 0.5f;
			mTrans.localPosition = mPos;
		}
	}

    // Open the menu.
    public void Open(bool isTextSelected, bool isContentToPaste, bool isEmpty, bool isInput)
    {
        mIsInput = isInput;

        if (isInput)
        {
            mMenu.items.Clear();
            mMenu.items.AddRange(inputOptions);
        }
        else
        {
            mMenu.items.Clear();
            mMenu.items.AddRange(labelOptions);
        }

        // Set before OnClick so the selection that follows counts as a real choice.
        mOpened = true;
        UpdatePosition();

        SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);

        // Get the children of the drop.down list and grey out the options.
        var picker = this.mTrans.parent.Find("Drop-down List");
        // Child i is treated as item i, so the list's children must follow the order of the items.
        var count = picker.childCount;

        for (var i = 0; i < count; i++)
        {
            var label = picker.GetChild(i).GetComponent<UILabel>();
            var alpha = 1.0f;

            if (label != null)
            {
                var collider = label.GetComponent<Collider>();

                if (isInput)
                {
                    if (i == 0)
                    {
                        alpha = isTextSelected ? 1.0f : 0.2f;
                    }
                    else if (i == 1)
                    {
                        alpha = isTextSelected ? 1.0f : 0.2f;
                    }
                    else if (i == 2)
                    {
                        alpha = isContentToPaste ? 1.0f : 0.2f;
                    }
                    else if (i == 3)
                    {
                        alpha = isEmpty ? 1.0f : 0.2f;
                    }
                }
                else
                {
                    if (i == 0)
                    {
                        alpha = isTextSelected ? 1.0f : 0.2f;
                    }
                    else if (i == 1)
                    {
                        alpha = isEmpty ? 1.0f : 0.2f;
                    }
                }

                // Greyed items get alpha 0.2 and lose their collider so they cannot be clicked.
                collider.enabled = (alpha == 1.0f ? true : false);
                label.alpha      = alpha;
            }
        }
    }
}
