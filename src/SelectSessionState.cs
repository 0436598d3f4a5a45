using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// State that controls preparation for choosing the group meditation session on the Schedule Event screen of the game flow.
/// </summary>
public class SelectSessionState : MonoBehaviour, IStateControl
{
	public GameObject MakePublicPrivate;											//!< Push this state if Make Event State is entered from GroupMediationPartyState.

	public GameObject CustomDark;													//!< The dark list prefab
	public GameObject CustomLight;													//!< The light list prefab
	public GameObject ThisUIGrid;													//!< The grid associated with this state
	public GameObject Placeholder;													//!< Placeholder object for localScale parameters
	public GameObject Field;														//!< Field object if we add a search
	public List<UISlicedSprite> Sprites;											//!< The sprites for the backgrounds of the lists
	public GameObject NextButton;													//!< The next button object.
	public UILabel NextLabel;														//!< Next button label object.
	public UISlicedSprite NextSprite;												//!< Next button sprite object
	
	public List<GameObject> CustomButtons;											//!< A list of the custom mantra set buttons
	public List<GameObject> AdvancedButtons;										//!< A list of the advanced mantra set buttons
	public List<GameObject> IntermediateButtons;									//!< A list of the intermediate mantra set buttons
	public List<GameObject> BeginnerButtons;										//!< A list of the beginner mantra set buttons
	public List<GameObject> Mantras;												//!< A list of the mantras in the selected set.
	
	private int NumOfButtons;                             							//!< Tracks the number of buttons in each list
	private int ButtonCounter;														//!< Tracks the iterations when creating new list buttons
	private GameObject CustomButton;												//!< The custom button prefab to initialize when creating new buttons
	
	private GameObject SelectedButton;												//!< The button that was selected for the session if not null.

	private bool SetIcon;															//!< Check to see if the icon was set.
	
	private string Difficulty;														//!< The difficulty level to show on screen
	private bool CheckActive;														//!< Check if a button has been selected to enable next button
	
	private bool Processing;															//!< Check if processing has been completed
	
	/// <summary>
	/// Initialize this state.
	/// </summary>
	void Initialize()
	{
		// Removes the previous list at once so it is not shown while data loads.
		ClearButtons ();																//Clear (if any) the remnants of an older list
		ClearSortIcons ();																//Clear the icons before repopulating.
		CustomButton = CustomDark;														//Set the first prefab as dark, the next as light.
		CheckActive = false;															//All new buttons will not checked at the moment
		
		Processing = false;																//Reset the processing sections of this script.
		
		//First check if we have the dirty flag in the persistence manager which indicates if a new command was pushed
		//if so, then we need to retrieve the new mantra data on the server.
		UnityEngine.Debug.Log(PersistenceManager.Instance.mantraDataDirty);
		// A dirty flag means the server copy changed, so fetch it. Otherwise build from the
		// per-user cache, or an empty string when nothing is cached.
		if (PersistenceManager.Instance.mantraDataDirty) {
			PersistenceManager.Instance.GetMantraData(gameObject);						//Send a get request to the server
		} else {
			// use local data if its available
			StartCoroutine(PersistenceManager.Instance.GetMantrasFromData(PlayerPrefs.GetString(ClientServerAPI.getUsername() + "_custom_mantras", string.Empty), gameObject));
		}
	}

	/// <summary>
	/// Server success path. The raw response is cached under the per-user key so later activations
	/// and failed requests can build from it.
	/// </summary>
	void RetrievedData(string data)
	{
		// save for offline
		PlayerPrefs.SetString(ClientServerAPI.getUsername() + "_custom_mantras", data);

		StartCoroutine(PersistenceManager.Instance.GetMantrasFromData(data, gameObject));
	}
	
	void gotMantras()
	{
		ClearButtons ();																//Clear (if any) the remnants of an older list
		ClearSortIcons ();																//Clear the icons before repopulating.
		CustomButton = CustomDark;														//Set the first prefab as dark, the next as light.
		CheckActive = false;															//All new buttons will not checked at the moment
		
		Processing = false;

		// Cleared so the next activation reads the cache instead of asking the server again.
		PersistenceManager.Instance.mantraDataDirty = false;

		// Difficulty is null until the first build, so the first load shows Beginner and later
		// loads rebuild the column last chosen.
		if (Difficulty != null)
		{
			BuildButtons (Difficulty);														//Populate the buttons with current database items and use along with sort
			SetListIcons (Difficulty);														//Set the sprite to selected for the list button
		}
		
		//The first pass will instantiate the Beginner Icon to show the user it has been chosen...
		if (!SetIcon)																	//Only do this one time
		{
			SetIcon = true;																//check to prevent setting sprite on following iterations
			Difficulty = "Beginner";													//the column shown, built again when the state is entered again
			BuildButtons ("Beginner");														//Populate the buttons after picking the Beginner column...
			SetListIcons ("Beginner");														//Set the icon accordingly.
		}

		PopUpManager.Instance.RemoveStatus();
	}

	/// <summary>
	/// Server failure path. Falls back to the same per-user cache, with "{ }" when nothing was
	/// cached.
	/// </summary>
	void FailedToRetrieveData()
	{
		// switch to offline if PHP fail
		StartCoroutine(PersistenceManager.Instance.GetMantrasFromData(PlayerPrefs.GetString(ClientServerAPI.getUsername() + "_custom_mantras", "{ }"), gameObject));
	}

	/// <summary>
	/// Builds the buttons.
	/// </summary>
	/// <param name="DifficultyCriteria">Difficulty criteria.</param>
	private void BuildButtons(string DifficultyCriteria)
	{
		ClearButtons ();																//Clear any stale copies...
		
		// Buttons of every column go into CustomButtons, which ClearButtons has just emptied, so
		// this starts at -1.
		NumOfButtons = CustomButtons.Count-1;											//Get the number of buttons
		ButtonCounter = 0;																//Initialize the iteration counter
		int numberOfButtons = 0;														//Initialize The number of available buttons to instantiate
		int numberOfCustomButtons=0;													//Initialize the number of Custom buttons to instantiate
		Definition thisSession = null;															//Initialize counter for the custom session loop
		Definition session = null;																//Initialize counter for the definition loop
		
		//First figure out how many buttons we are going to need by checking the number in each difficulty list..
		//These lists should have been updated when the session is saved and returned from the server via ClientServerAPI.cs
		if (DifficultyCriteria.Contains ("Beginner"))													//If we want the beginner column...
			numberOfButtons = DefinitionManager.Instance.BeginnerDefs.Count;								//Set number to the maximum available...
		else if (DifficultyCriteria.Contains ("Intermediate"))										//If we want the intermediate column...
			numberOfButtons = DefinitionManager.Instance.IntermediateDefs.Count;							//Set number to the maximum available...
		else if (DifficultyCriteria.Contains ("Advanced"))											//If we want the advanced column...
			numberOfButtons = DefinitionManager.Instance.AdvancedDefs.Count;								//Set number to the maximum available...
		else if (DifficultyCriteria.Contains ("Custom"))												//If we want the custom column...
			numberOfCustomButtons = DefinitionManager.Instance.SessionDefs.Count;																//Set number to the maximum available...
		
		//Get the number to instantiate then start the process for instantiating buttons and placing them in the correct positions...
		if (numberOfCustomButtons > 0) 
		{
			// Only the Custom column sets numberOfCustomButtons, so it alone takes this branch. A
			// criteria matching no column leaves both counts at zero and builds nothing.
			for (int i = 0; i < numberOfCustomButtons; i++) 
			{
				thisSession = DefinitionManager.Instance.SessionDefs[i].GetComponent<Definition>();
				// A custom session gets a button only if it has a mantra and that first mantra's
				// clip has samples. Others are skipped, so fewer buttons than
				// numberOfCustomButtons may be made.
				if(thisSession.Mantras.Count > 0)
				{
					session = thisSession.Mantras[0].GetComponent<Definition>();
					if(session.Clip != null && session.Clip.samples > 0)
					{
						// CustomButton is dark after ClearButtons and flips before each
						// instantiation, so the first button uses CustomLight and rows alternate
						// from there.
						if (CustomButton == CustomDark)													//If the custom prefab is dark...
							CustomButton = CustomLight;														//Set it to light, otherwise it is assumed to be light...
						else
							CustomButton = CustomDark;														//Set it to dark...
						
						GameObject newButton = Instantiate (CustomButton) as GameObject;				//Instantiate a copy of passed in object
						newButton.transform.parent = ThisUIGrid.transform;                                    	//Parent the new button to the grid
						newButton.transform.localScale = Placeholder.transform.localScale;                    	//Get the local scale from the placeholder for consistency...
						newButton.transform.localPosition = Vector3.zero;                                     	//Make sure the positions are local to the grid...
						
						// NumOfButtons is -1 right after ClearButtons. So the first button sits
						// 166 above the placeholder's y, the second 83 above, the third level with
						// it, and each later one 83 lower.
						float buttonPos = Placeholder.transform.position.y - (83*(NumOfButtons-1));		//Get the position +83 pixels for each new button...
						
						//Set the new positions on the screen and save off the new button for processing later...
						newButton.transform.localPosition = new Vector3(0,buttonPos,0);
						CustomButtons.Add (newButton);													//Save off the buttons for processing
						newButton.GetComponent<ManageMasks>().DeactivateMasks();
						NumOfButtons = CustomButtons.Count-1;											//Set the new number of buttons each loop
						ButtonCounter++;																//Increment the counter...
						Definition thisDef = newButton.GetComponent<Definition>();
						thisDef.ID = thisSession.ID;
						thisDef.Difficulty = "Custom";
						thisDef.Title = thisSession.name;
						// Component.name is the GameObject's name, so the title set on the next
						// line replaces this ID as the button's name. That title is what
						// OnButtonPressed switches on.
						thisDef.name = thisSession.ID;
						newButton.name = thisSession.Title;
						newButton.GetComponent<Data>().Text.text = thisSession.Title;
						// The custom button carries the first mantra's clip.
						thisDef.Clip = session.Clip;
					}
				}
			}
		}
		else if (numberOfButtons > 0) 													//Otherwise, check if this is a valid number to iterate from...
		{
			for (int i = 0; i < numberOfButtons; i++) 									//Iterate from 0 to the total number of buttons needed...
			{
				if (DifficultyCriteria.Contains ("Beginner"))										//If we want the beginner column...
					session = DefinitionManager.Instance.BeginnerDefs[i].GetComponent<Definition>();									//Set a counter for the data to set...
				else if (DifficultyCriteria.Contains ("Intermediate"))							//If we want the intermediate column...
					session = DefinitionManager.Instance.IntermediateDefs[i].GetComponent<Definition>();									//Set counter for the data to set...
				else if (DifficultyCriteria.Contains ("Advanced"))							//If we want the advanced column...
					session = DefinitionManager.Instance.AdvancedDefs[i].GetComponent<Definition>();										//Set Index for the data to set...
				
				if (CustomButton == CustomDark)													//If the custom prefab is dark...
					CustomButton = CustomLight;														//Set it to light, otherwise it is assumed to be light...
				else
					CustomButton = CustomDark;														//Set it to dark...
				
				GameObject newButton = Instantiate (CustomButton) as GameObject;				//Instantiate a copy of passed in object
				newButton.transform.parent = ThisUIGrid.transform;                                    	//Parent the new button to the grid
				newButton.transform.localScale = Placeholder.transform.localScale;                    	//Get the local scale from the placeholder for consistency...
				newButton.transform.localPosition = Vector3.zero;                                     	//Make sure the positions are local to the grid...
				
				// Same spacing as the custom column: +166, +83, 0, -83 and so on from the
				// placeholder's y.
				float buttonPos = Placeholder.transform.position.y - (83*(NumOfButtons-1));		//Get the position +83 pixels for each new button...
				
				//Set the new positions on the screen and save off the new button for processing later...
				newButton.transform.localPosition = new Vector3(0,buttonPos,0);
				CustomButtons.Add (newButton);													//Save off the buttons for processing
				newButton.GetComponent<ManageMasks>().DeactivateMasks();
				NumOfButtons = CustomButtons.Count-1;											//Set the new number of buttons each loop
				ButtonCounter++;																//Increment the counter...
				Definition thisDef = newButton.GetComponent<Definition>();
				thisDef.ID = session.ID;
				thisDef.Difficulty = session.Difficulty;
				thisDef.Title = session.name;
				// As in the custom branch, the next line overwrites this name with the title.
				thisDef.name = session.ID;
				thisDef.MaxBeads = session.MaxBeads;
				thisDef.MaxMalas = session.MaxMalas;
				newButton.name = session.Title;
				newButton.GetComponent<Data>().Text.text = session.Title;
				thisDef.Clip = session.Clip;
			}
		}
		
		//Activate the scrollview so we can scroll through the list
		if (CustomButtons.Count > 0)
		{
			// Only the last button has its masks activated; each button had them deactivated as it
			// was made.
			CustomButtons[CustomButtons.Count-1].GetComponent<ManageMasks> ().ActivateMasks ();					
		}
		// Releases the flag set by ProcessButtons; the whole build runs within that call.
		Processing = false;//Concludes the build button process...  
	}										
	
	/// <summary>
	/// Controls the sprites on backgrounds for lists.
	/// </summary>
	/// <param name="thisIcon">This icon.</param>
	private void SetListIcons(string thisIcon)
	{
		CheckActive = false;														//Not every button in a new list has been checked so set to false
		for (int i = 0; i < Sprites.Count; i++)
		{
			// Selected when the sprite's name contains the column name, so each list sprite's name
			// must include its column's name.
			if (Sprites[i].name.Contains(thisIcon))				//If the button we are checking through is the same as the sprite name then it will be selected...
			{
				Sprites[i].spriteName = "btn_level_select";				//If we want to animate the sprite...
			}
			else
				Sprites[i].spriteName = "btn_level_unselected";			//If we want to animate the sprite...
		}
	}
	
	/// <summary>
	/// Resets and reprepares the active lists icon when a new list is made active
	/// </summary>
	private void ClearSortIcons()
	{

		for (int i = 0; i < Sprites.Count; i++)
		{
			Sprites[i].spriteName = "btn_level_unselected";			//If we want to animate the sprite...
		}
	}
	
	/// <summary>
	/// Clears the buttons for the new lists to be created
	/// </summary>
	private void ClearButtons()
	{
		// Unity defers Destroy until after the current update. The lists are emptied right after
		// so they no longer hold these objects.
		for (int i = 0; i < CustomButtons.Count; i++)
			Destroy (CustomButtons[i]);
		
		for (int i = 0; i < BeginnerButtons.Count; i++)
			Destroy (BeginnerButtons[i]);
		
		for (int i = 0; i < IntermediateButtons.Count; i++)
			Destroy (IntermediateButtons[i]);
		
		for (int i = 0; i < AdvancedButtons.Count; i++)
			Destroy (AdvancedButtons[i]);
		
		CustomButtons.Clear ();
		BeginnerButtons.Clear ();
		IntermediateButtons.Clear ();
		AdvancedButtons.Clear ();
		
		CustomButton = CustomDark;															//Reset the button color to Dark...
	}
	
	/// <summary>
	/// Prepares and sets the selected item and ensures its the only button selected...
	/// </summary>
	/// <param name="thisButton">This button.</param>
	private void PrepareSession(GameObject thisButton)
	{
		// Unchecks every button first so exactly one check mark shows. SelectedButton is what
		// SaveSession reads.
		for (int i = 0; i < BeginnerButtons.Count; i++)										//run through each list and make sure only the current selected button is checked.
			BeginnerButtons[i].GetComponent<Definition>().Check.SetActive(false);
		for (int i = 0; i < IntermediateButtons.Count; i++)
			IntermediateButtons[i].GetComponent<Definition>().Check.SetActive(false);
		for (int i = 0; i < AdvancedButtons.Count; i++)
			AdvancedButtons[i].GetComponent<Definition>().Check.SetActive(false);
		for (int i = 0; i < CustomButtons.Count; i++)
			CustomButtons[i].GetComponent<Definition>().Check.SetActive(false);
		
		thisButton.GetComponent<Definition>().Check.SetActive(true);						//Set the check to true for the selected item
		CheckActive = true;																	//Set the boolean so that the position can be checked in the update loop
		SelectedButton = thisButton;                                                   		//Set the data so that the Update loop can get the data for the selected item
	}
	
	/// <summary>
	/// To Update use this script and listen for the next UIButton press to save the session in the persistencemanager and move onto the next state
	/// </summary>
	void Update()
	{
		// Polled every frame. Next stays unclickable and gray until an entry is chosen, and
		// SetListIcons turns it off again when the column changes.
		if(CheckActive)																		//if the tag was set as selected then we need this button to check and enable the next button
		{
			NextButton.GetComponent<BoxCollider>().enabled = true;								
			NextLabel.color = Color.white;
			NextSprite.color = Color.white;
		}
		else                                                                                   				//otherwise, do not enable next button...                                                                               
		{                                                                                               
			NextButton.GetComponent<BoxCollider>().enabled = false;								
			NextLabel.color = Color.gray;
			NextSprite.color = Color.gray;
		}
		
		
	}
	
	/// <summary>
	/// Saves the current state's session before pushing the next state onto the stack.
	/// </summary>
	private void SaveSession()
	{
		if (!Processing) 
		{
			// Stays set after the push, so repeat presses are ignored until Initialize or
			// gotMantras clears it. With nothing selected it is released at once.
			Processing = true;

			if (SelectedButton != null) 
			{
				PersistenceManager.Instance.currentParty.SessionID = SelectedButton.GetComponent<Definition>().ID;
				PersistenceManager.Instance.currentParty.Difficulty = SelectedButton.GetComponent<Definition>().Difficulty;
				// The agenda is looked up by the selected button's ID.
				PersistenceManager.Instance.currentParty.Agenda = PersistenceManager.Instance.GetSessionJSON(SelectedButton.GetComponent<Definition>().ID);
				AppStateManager.Instance.PushState (MakePublicPrivate);                                        //Push the next state onto the stack...
			}
			else
				Processing = false;
		}
	}

	/// <summary>
	/// Callback from UI Prefabs when button is pressed.
	/// </summary>
	/// <param name="thisButton">This button.</param>
	private void OnButtonPressed(GameObject thisButton)
	{
		
		// Every press is ignored while Processing is set. List buttons are named by mantra title,
		// so a title equal to a case name below is routed as that command rather than as a
		// selection.
		if (!Processing)
		{
			switch(thisButton.name)
			{
			case "Exit":
				PersistenceManager.Instance.PopOutOfSeeAndDo ();
				break;
			case "Back":
				AppStateManager.Instance.PopState ();
				break;
			case "Next":
				SaveSession();
				break;
			case "Custom":
				ProcessButtons("Custom");
				break;
			case "Advanced":
				ProcessButtons("Advanced");
				break;
			case "Intermediate":
				ProcessButtons("Intermediate");
				break;
			case "Beginner":
				ProcessButtons("Beginner");
				break;
			// Any unmatched name is a list entry.
			default:
				PrepareSession(thisButton);
				break;
			}
		}
	}
	
	/// <summary>
	/// Processes the buttons.
	/// </summary>
	/// <param name="newDifficulty">New difficulty.</param>
	private void ProcessButtons(string newDifficulty)
	{
		if (!Processing) 
		{
			Processing = true;
			
			// BuildButtons clears again and resets Processing before returning, so this guard
			// spans only the rebuild.
			SetListIcons (newDifficulty);
			ClearButtons ();
			// Kept so gotMantras rebuilds this column on the next data load.
			Difficulty = newDifficulty;
			BuildButtons (newDifficulty);
			
		}
	}

	#region IStateControl methods
	/// <summary>
	/// Initialize this state. Works with IStateControl methods.
	/// </summary>
	public void Activate()
	{
		Initialize ();
	}

	/// <summary>
	/// Deactivate this state. Works with IStateControl methods.
	/// </summary>
	public void Deactivate()
	{
	}
	
	/// <summary>
	/// Completed the Transition. Works with IStateControl methods.
	/// </summary>
	public void CompletedTransition()
	{
	}
	
	/// <summary>
	/// See and do push.  Works with IStateControl methods.
	/// </summary>
	public void SeeAndDoPush(){
	}
	#endregion
}
