using UnityEngine;

/// <summary>
/// This script makes the specified sprite follow the mouse (when NGUI is present it supports anchoring the sprite to the screen)
/// </summary>

[RequireComponent(typeof(UISprite))]
[AddComponentMenu("NJG/Ultimate Input/Text Cursor")]
public class UITextCursor : MonoBehaviour
{
    /// <summary>
    /// Show, Hide and Clear dereference this without a null check. They need an instance that has
    /// already run Awake, and the last instance to run Awake wins.
    /// </summary>
    private static UITextCursor mInstance;

    public Camera uiCamera;

    private Transform mTrans;
    private UISprite  mSprite;
    
    private UIAtlas  mAtlas;
    private string   mSpriteName;

    private GameObject mLastHover;

    // Awake.
    void Awake()
    {
        mInstance = this;
        // mSprite is still unset here because Start assigns it, so this call returns at once.
        Hide();
    }

    void OnDestroy()
    {
    }

    // Use this for initialization.
    void Start()
    {
        mTrans  = transform;
        mSprite = GetComponentInChildren<UISprite>();
        mSprite.alpha = 0f;
        // The initial atlas and sprite name are kept so that Clear can restore them.
        mAtlas  = mSprite.atlas;
        mSpriteName = mSprite.spriteName;
        mSprite.depth = 100;

        // Find the camera for this layer.
		if(uiCamera == null)
		{
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		}

        // Disable the component until Show (the sprite is hidden).
        enabled = false;
    }

    // Update by frame.
    void Update()
    {
        // Update is also called directly from Set, where the component may be disabled.
        if(enabled && mSprite.atlas != null)
        {
            // Position the mouse cursor.
            Vector3 pos = Input.mousePosition;

            // Get the mouse position for the UI camera space.
			if(uiCamera != null)
			{
                // Show the cursor when a new object is hovered.
				if(UICamera.hoveredObject != null && mLastHover != UICamera.hoveredObject)
				{
					mLastHover = UICamera.hoveredObject;
					Show();
				}

                // Set the viewport position.
                pos.x = Mathf.Clamp01(pos.x / Screen.width);
                // Pixels become 0..1 viewport units, e.g. x 480 on a 1920 wide screen gives 0.25.
                // Clamping keeps the sprite on screen.
                pos.y = Mathf.Clamp01(pos.y / Screen.height);

                // Set the mouse position.
                mTrans.position = uiCamera.ViewportToWorldPoint(pos);

				if(uiCamera.isOrthoGraphic)
				{
					
				}
			}
			else
            {
                // Without a UI camera, local coordinates are centred on the screen. For example,
                // mouse (960,540) on 1920x1080 gives (0,0).
                pos.x -= Screen.width  * 0.5f;
                pos.y -= Screen.height * 0.5f;
                mTrans.localPosition = pos;
            }
        }
    }

    // Show the mouse cursor.
    public static void Show()
    {
        if(mInstance.mSprite == null)
        {
            return;
        }

        if(!mInstance.enabled)
        {
            mInstance.enabled = true;
            mInstance.mSprite.alpha = 1f;
            // The system cursor is hidden while the sprite stands in for it. Hide shows it again.
            Screen.showCursor = false;
        }
    }

    // Hide the mouse cursor.
    public static void Hide()
    {
        if (mInstance.mSprite == null)
        {
            return;
        }

        if(mInstance.enabled)
        {
            mInstance.enabled = false;
            mInstance.mSprite.alpha = 0f;
            Screen.showCursor = true;
        }
    }

    // Clear the last sprite.
    public static void Clear()
    {
        Set(mInstance.mAtlas, mInstance.mSpriteName);
    }

    // Set a different sprite for the mouse cursor.
    public static void Set (UIAtlas atlas, string sprite)
    {
        if(mInstance != null)
        {
            mInstance.mSprite.atlas      = atlas;
            mInstance.mSprite.spriteName = sprite;
            mInstance.mSprite.MakePixelPerfect();
            // This repositions the sprite immediately, but only while the component is enabled.
            mInstance.Update();
        }
    }
}
