/*
 * Collects a title and description for the current party and then moves on to the
 * session-selection state. Activate calls Initialize, which shows the iOS input objects and points
 * Title and Description at their labels. Update then polls those labels every frame to gray out
 * and disable the Next button while the title is empty or still holds placeholder text.
 * OnButtonPressed routes Next to SaveTitleDescription, which writes both texts into
 * PersistenceManager's current party before pushing SelectSession.
 */
using UnityEngine;

public class AddTitleDescriptionState : MonoBehaviour, IStateControl {
	public GameObject SelectSession;

	public UILabel Title;
	public UILabel Description;


    private string thisTitle;
    private string thisDescription;

	public UILabel NextLabel;
	
	public UISlicedSprite NextSprite;

	public GameObject NextButton;
	
	public GameObject Mac_Description;
	public GameObject Mac_Title;
	public GameObject iOS_Description;
	public GameObject iOS_Title;
	
	public UILabel iOS_Description_Label;
	public UILabel iOS_Title_Label;
	
	public UILabel Mac_Description_Label;
	public UILabel Mac_Title_Label;

	// Use this for initialization
	void Initialize () {
		iOS_Description.SetActive(true);
		iOS_Title.SetActive(true);
		
		Title = iOS_Title_Label;
		Description = iOS_Description_Label;
	}
	
	void SaveTitleDescription()
	{
		// A title that is exactly "Title" (length 5) counts as the placeholder, so nothing is
		// saved and no state is pushed.
		if(!(Title.text.Length == 5 && Title.text.Contains("Title")))
		{
	        thisTitle = Title.text;
	        thisDescription = Description.text;
	        PersistenceManager.Instance.currentParty.Title = thisTitle;
	        PersistenceManager.Instance.currentParty.Description = thisDescription;
	        AppStateManager.Instance.PushState(SelectSession);
		}
	}

	void Update()
	{
		if(!(Title.text.Length == 5 && Title.text.Contains("Title")))
		{
			// "Title|" (length 6) is the placeholder with a trailing "|", and it is treated as
			// empty too.
			if(!(Title.text.Length == 6 && Title.text.Contains("Title|")))
			{
				if(Title.text == null || Title.text == string.Empty || Title.text == "|")
				{
					NextButton.GetComponent<BoxCollider>().enabled = false;
					NextLabel.color = Color.gray;
					NextSprite.color = Color.gray;
				}
				else if(Title.text.Length > 1)
				{
					NextButton.GetComponent<BoxCollider>().enabled = true;
					NextLabel.color = Color.white;
					NextSprite.color = Color.white;
				}
			}
			else
			{
				NextButton.GetComponent<BoxCollider>().enabled = false;
				NextLabel.color = Color.gray;
				NextSprite.color = Color.gray;
			}
		}
		else
		{
			NextButton.GetComponent<BoxCollider>().enabled = false;
			NextLabel.color = Color.gray;
			NextSprite.color = Color.gray;
		}
	}
	

    void OnButtonPressed(GameObject thisButton)
    {
        // Buttons are matched by GameObject name, and any other name is ignored.
        switch(thisButton.name)
        {
            case "Exit":
                PersistenceManager.Instance.PopOutOfSeeAndDo();
                break;
            case "Back":
                AppStateManager.Instance.PopState();
                break;
            case "Next":
            	SaveTitleDescription();
                break;
            default:
                break;
        }
    }
    
    public void Activate() {
        Initialize();
    }

    public void Deactivate() {
    }

    public void CompletedTransition() {
    }

    public void SeeAndDoPush() {
    }
}
