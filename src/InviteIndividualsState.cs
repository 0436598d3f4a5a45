/*
 * Collects the email addresses and names of people to invite, shows each as a row button in a
 * grid, and then either starts session creation for a new party or sends invitations for an
 * existing one. Activate runs Initialize, which either asks APIManager for the party's current
 * invitation list (answered in SetInvitationList) or rebuilds rows from the lists already held by
 * PersistenceManager. Adding a person goes from the add overlay through SaveEmail to
 * APIManager.VerifyUser, and ValidUser takes the verdict, stores the entry and rebuilds the rows.
 * PersistenceManager's IndividualEmails and emailNames are parallel lists that every add and
 * delete here changes together, so index i of one always matches index i of the other. Overlay
 * animations are gated by OverlayReady and finished off in OnComplete, which reads the Scale and
 * Remove flags to decide whether to destroy the overlay.
 */
using UnityEngine;
using System.Collections.Generic;

public class InviteIndividualsState : MonoBehaviour, IStateControl, ITimeOutControl {

    public GameObject MyEvents;
    /// <summary>
    /// Parent transform for every generated row button.
    /// </summary>
    public GameObject ThisUIGrid;
    /// <summary>
    /// CustomDark and CustomLight are the two row prefabs, used alternately so neighbouring rows
    /// differ in color.
    /// </summary>
    public GameObject CustomDark;
    public GameObject CustomLight;
    /// <summary>
    /// Supplies the scale given to each new row and the base y from which row positions are
    /// computed.
    /// </summary>
    public GameObject Placeholder;
    public List<GameObject> EmailButtons; //This list will hold a reference to all of the buttons, it's used to calculate spacing the positions of the buttons
    public GameObject AddOverlayView;
    public GameObject AddOverlayView_iOS;
    public GameObject VerifyOverlayView;
    public GameObject Next;
    public UILabel NextLabel;

    GameObject newButton;
    /// <summary>
    /// Kept at EmailButtons.Count - 1 during a build and used to compute each new row's y position.
    /// </summary>
    int NumOfButtons;
    private int ButtonCounter;
    GameObject CustomButton;
    GameObject thisOverlay;
    /// <summary>
    /// Scale and Remove flags tell OnComplete which overlay animation just finished and whether the
    /// overlay must be destroyed afterwards.
    /// </summary>
    private bool ScaleAddOverlay;
    private bool RemoveAddOverlay;
    private bool ScaleVerifyOverlay;
    private bool RemoveVerifyOverlay;
    /// <summary>
    /// Only while this is true may an overlay open or close, so at most one overlay animation runs
    /// at a time.
    /// </summary>
    private bool OverlayReady;
    /// <summary>
    /// Blocks a second verification while one is pending; cleared by ValidUser, the error paths,
    /// PopulateEmails and DeactivateTimeOut.
    /// </summary>
    private bool SavingEmail;
    /// <summary>
    /// Blocks a second session creation request; only DeactivateTimeOut clears it.
    /// </summary>
    private bool CreatingParty;
    /// <summary>
    /// Email and Name hold the last entry verified through the overlay and are re-added in
    /// SetInvitationList after a fetch.
    /// </summary>
    private string Email;
    private string Name;
    private string PartyID;
    /// <summary>
    /// The list from the first fetch after activation; rows whose email appears here keep their
    /// Delete button hidden.
    /// </summary>
    private List<Rsvp> originalList = new List<Rsvp>();
    /// <summary>
    /// Merged list of invitees shown as rows when editing an existing party.
    /// </summary>
    private List<Rsvp> Rsvps = new List<Rsvp>();
    /// <summary>
    /// Lowercased emails that the party already holds; AddEmails skips these when creating RSVPs.
    /// </summary>
    private List<string> alreadyInvited = new List<string>();
    /// <summary>
    /// Set only while waiting for the first fetched list, and cleared at the end of the next
    /// PopulateEmails.
    /// </summary>
    private bool removeDeleteButtons;

    private void Initialize()
    {
        PersistenceManager.Instance.SetTarget(gameObject);

        // Editing an existing party: Next is relabeled and renamed "Invite", so OnButtonPressed
        // routes it to the Invite case instead of the Next case.
        if (PersistenceManager.Instance.FromEventManager)
        {
            PartyID = PersistenceManager.Instance.TempPartyID.ToString();
                NextLabel.text = "Invite";
                Next.name = "Invite";
            // The reply arrives in SetInvitationList, which merges the list and builds the rows.
            APIManager.Instance.GetListFromParty(PartyID, gameObject);
            removeDeleteButtons = true;
        }

        // New party with entries already saved, for example when returning to this screen with
        // Back, so the rows are rebuilt right away.
        if (PersistenceManager.Instance.IndividualEmails.Count != 0 && !PersistenceManager.Instance.FromEventManager)
        {
            PopulateEmails();
        }

        OverlayReady = true;
        alreadyInvited = new List<string>();
    }

    void Awake()
    {
        // Starts on the dark prefab so the first row of the first build toggles to the light one.
        CustomButton = CustomDark;
    }

    /// <summary>
    /// Destroys all rows and rebuilds them, from Rsvps when editing a party or from the persisted
    /// parallel lists otherwise. Each row's GameObject is named after its email, which DeleteEmail
    /// later reads back.
    /// </summary>
    void PopulateEmails()
    {
        RemoveButtons();
        NumOfButtons = EmailButtons.Count - 1;
        ButtonCounter = 0;

        if (PersistenceManager.Instance.FromEventManager)
        {
            for (int i = 0; i < Rsvps.Count; i++)
            {
                //Alternate button color
                if (CustomButton == CustomDark)
                {
                    CustomButton = CustomLight;
                }
                else
                {
                    CustomButton = CustomDark;
                }

                GameObject newButton = Instantiate(CustomButton) as GameObject;
                newButton.transform.parent = ThisUIGrid.transform;
                newButton.transform.localScale = Placeholder.transform.localScale;
                newButton.transform.localPosition = Vector3.zero;

                // After RemoveButtons NumOfButtons is -1, so the first row sits at Placeholder y +
                // 166, the second at + 83, the third at the Placeholder's y, and each later row 83
                // lower.
                float yPos = Placeholder.transform.position.y - (83) * (NumOfButtons - 1);
                newButton.transform.localPosition = new Vector3(0, yPos, 0);
                EmailButtons.Add(newButton);
                newButton.GetComponent<ManageMasks>().DeactivateMasks();
                NumOfButtons = EmailButtons.Count - 1;
                ButtonCounter++;
                newButton.GetComponent<CustomButtonBehavior>().Title.text = Rsvps[i].firstName + " (" + Rsvps[i].email + ")";
                newButton.GetComponent<CustomButtonBehavior>().name = Rsvps[i].firstName;
                // DeleteEmail reads this name back from the Delete button's parent to find the
                // entry to remove.
                newButton.name = Rsvps[i].email;

                // On the first build after a fetch, every fetched invitee is recorded as already
                // invited and loses its Delete button. Later builds hide Delete only for rows
                // present in originalList.
                if (removeDeleteButtons)
                {
                    // Lowercased to match the lowercased entries of IndividualEmails that
                    // AddEmails compares against.
                    alreadyInvited.Add(Rsvps[i].email.ToLower());
                    newButton.transform.FindChild("Delete").gameObject.SetActive(false);
                }
                else
                {
                    for (int x = 0; x < originalList.Count; x++)
                    {
                        if (Rsvps[i].email == originalList[x].email)
                        {
                            newButton.transform.FindChild("Delete").gameObject.SetActive(false);
                            break;
                        }
                    }
                }
            }

            
        }
        else
        {
            // Reads the two persisted lists by the same index, so emailNames must have an entry
            // for each IndividualEmails entry.
            for (int i = 0; i < PersistenceManager.Instance.IndividualEmails.Count; i++)
            {
                //Alternate button color
                if (CustomButton == CustomDark)
                {
                    CustomButton = CustomLight;
                }
                else
                {
                    CustomButton = CustomDark;
                }

                GameObject newButton = Instantiate(CustomButton) as GameObject;
                newButton.transform.parent = ThisUIGrid.transform;
                newButton.transform.localScale = Placeholder.transform.localScale;
                newButton.transform.localPosition = Vector3.zero;

                float yPos = Placeholder.transform.position.y - (83) * (NumOfButtons - 1);
                newButton.transform.localPosition = new Vector3(0, yPos, 0);
                EmailButtons.Add(newButton);
                newButton.GetComponent<ManageMasks>().DeactivateMasks();
                NumOfButtons = EmailButtons.Count - 1;
                ButtonCounter++;
                newButton.GetComponent<CustomButtonBehavior>().Title.text = PersistenceManager.Instance.emailNames[i] + " (" + PersistenceManager.Instance.IndividualEmails[i] + ")";
                newButton.GetComponent<CustomButtonBehavior>().name = PersistenceManager.Instance.emailNames[i];
                newButton.name = PersistenceManager.Instance.IndividualEmails[i];
            }
        }

        // Allows the next add now that the rows reflect the saved entry.
        SavingEmail = false;

        if (removeDeleteButtons)
        {
            removeDeleteButtons = false;
        }
    }

    /// <summary>
    /// Dispatches on the pressed button's GameObject name; names not listed here are ignored.
    /// </summary>
    void OnButtonPressed(GameObject thisButton)
    {
        switch(thisButton.name)
        {
            case "Exit":
                // Exit also empties the persisted lists, while Back keeps them so Initialize can
                // rebuild the rows on a later visit.
                ResetState();
                clearLists();
                PersistenceManager.Instance.PopOutOfSeeAndDo();
                break;

            case "Back":
                ResetState();
                AppStateManager.Instance.PopState();
                break;

            case "Add":
                AddOverlay();
                break;

            case "Next":
                VerifyOverlay();
                break;

            case "CancelAddOverlay":
                RemoveOverlay();
                break;

            case "OkAddOverlay":
                // With null text, SaveEmail takes the address from the add overlay's Email field.
                SaveEmail(null);
                break;

            case "VerifyOk":
                OnNextButton();
                break;

            case "Invite":
                ResetState();
                AddEmails();
                break;

            case "Delete":
                DeleteEmail(thisButton);
                break;

            case "Cancel":
                RemoveOverlay();
                break;
        }
    }

    private void clearLists()
    {
        PersistenceManager.Instance.IndividualEmails.Clear();
        PersistenceManager.Instance.emailNames.Clear();
    }

    /// <summary>
    /// Submitting the input field goes through the same path as pressing Ok.
    /// </summary>
    public void OnSubmit(string text)
    {
        SaveEmail(text);
    }

    /// <summary>
    /// Clears the edit-party mode so that the next activation starts as a new party unless the flag
    /// is set again.
    /// </summary>
    private void ResetState()
    {
        if(PersistenceManager.Instance.FromEventManager)
        {
            PersistenceManager.Instance.FromEventManager = false;
        }
    }

    /// <summary>
    /// The Delete button is a child of its row, and the row is named after the email. The persisted
    /// list is matched in lowercase, while Rsvps is matched on the raw name. Both lists stay
    /// aligned, and when both end up empty the rows stay cleared.
    /// </summary>
    private void DeleteEmail(GameObject thisButton)
    {
        string valueToDelete = thisButton.transform.parent.transform.name;


        for(int i=0; i < PersistenceManager.Instance.IndividualEmails.Count;i++)
        {
            if(PersistenceManager.Instance.IndividualEmails[i] == valueToDelete.ToLower())
            {
                PersistenceManager.Instance.IndividualEmails.RemoveAt(i);
                PersistenceManager.Instance.emailNames.RemoveAt(i);
            }
        }

        for(int i=0; i < Rsvps.Count; i++)
        {
            if(Rsvps[i].email == valueToDelete)
            {
                Rsvps.RemoveAt(i);
            }
        }

        RemoveButtons();

        if (Rsvps.Count > 0 || PersistenceManager.Instance.IndividualEmails.Count > 0)
        {
            PopulateEmails();
        }
    }

    /// <summary>
    /// Creates an RSVP for each persisted email that the party did not already hold, then leaves
    /// the screen and clears the edit-party mode.
    /// </summary>
    private void AddEmails()
    {
        for (int i = 0; i < PersistenceManager.Instance.IndividualEmails.Count; i++)
        {
            if (!alreadyInvited.Contains(PersistenceManager.Instance.IndividualEmails[i]))
            {
                PersistenceManager.Instance.CreateRSVP(PersistenceManager.Instance.IndividualEmails[i]);
            }
        }

        AppStateManager.Instance.PopState();
        PersistenceManager.Instance.FromEventManager = false;
    }

    /// <summary>
    /// Shows the status overlay and asks PersistenceManager to build the party data. CreatingParty
    /// keeps repeated presses from sending it twice.
    /// </summary>
    private void OnNextButton()
    {
        if(!CreatingParty)
        {
            PopUpManager.Instance.CreateStatusOverlay("Creating session...");
            CreatingParty = true;
            PersistenceManager.Instance.CreateDictionary();
        }
    }

    /// <summary>
    /// Merges a fetched list into Rsvps by email, mirrors it into the persisted lists and rebuilds
    /// the rows. Incoming duplicates collapse: once Rsvps holds an entry, each further one is
    /// checked by email.
    /// </summary>
    public void SetInvitationList(List<Rsvp> rsvps)
    {
        // Captured only for the first reply after activation, which fixes which rows count as
        // existing invitees.
        if (removeDeleteButtons)
        {
            originalList = rsvps;
        }

        for (int i = 0; i < rsvps.Count; i++)
        {
            if (Rsvps.Count > 0)
            {
                bool found = false;
                for (int x = 0; x < Rsvps.Count; x++)
                {
                    if (Rsvps[x].email == rsvps[i].email)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    Rsvps.Add(rsvps[i]);
                }
            }
            else
            {
                if (!Rsvps.Contains(rsvps[i]))
                {
                    Rsvps.Add(rsvps[i]);
                }
            }
        }

        // Adds each missing Rsvp to the persisted lists as a lowercase email plus its first name,
        // keeping both lists the same length.
        for (int i = 0; i < Rsvps.Count; i++)
        {
            if (!PersistenceManager.Instance.IndividualEmails.Contains(Rsvps[i].email.ToLower()))
            {
                PersistenceManager.Instance.IndividualEmails.Add(Rsvps[i].email.ToLower());
                PersistenceManager.Instance.emailNames.Add(Rsvps[i].firstName);
            }
        }

        // The entry just verified in the overlay is added as a new Rsvp with its typed casing.
        if (!string.IsNullOrEmpty(Email))
        {
            Rsvp newRsvp = new Rsvp();
            newRsvp.email = Email;
            newRsvp.firstName = Name;

            if (!Rsvps.Contains(newRsvp))
            {
                Rsvps.Add(newRsvp);
            }
        }

        PopulateEmails();

    }

    /// <summary>
    /// Rejects the user's own address and any address already in the list, both compared in
    /// lowercase, and otherwise asks the server to verify the address. thisOverlay must hold an
    /// open add overlay, since the check always reads its Email field.
    /// </summary>
    private void SaveEmail(string text)
    {
        string listEmail = null;
        if (!SavingEmail)
        {
            SavingEmail = true;

            if (string.IsNullOrEmpty(text))
            {
                listEmail = text;
            }
            else
            {
                listEmail = thisOverlay.GetComponent<AddOverlayData>().Email.text;
            }

            string tempEmail = thisOverlay.GetComponent<AddOverlayData>().Email.text.ToLower();

            if (tempEmail == ClientServerAPI.getUsername().ToLower())
            {
                PopUpManager.Instance.CreateErrorOverlay("You can not invite yourself.\nYou're already planning on going!");
                SavingEmail = false;
            }
            else
            {
                // A 10-second timeout is armed before the duplicate check. DeactivateTimeOut, part
                // of ITimeOutControl, clears both guards.
                APIManager.Instance.ActivateTimeOut(gameObject, 10.0f);
                for (int i = 0; i < PersistenceManager.Instance.IndividualEmails.Count; i++)
                {
                    if (tempEmail == PersistenceManager.Instance.IndividualEmails[i].ToLower())
                    {
                        PopUpManager.Instance.CreateErrorOverlay("That user has already been invited.");
                        SavingEmail = false;
                        return;
                    }
                }
                APIManager.Instance.VerifyUser(tempEmail, gameObject);
            }
        }
    }

    public void ActivateTimeOut(GameObject callBackTarget, float Duration)
    {
        
    }

    /// <summary>
    /// Releases both request guards so Ok and Next work again.
    /// </summary>
    public void DeactivateTimeOut()
    {
        SavingEmail = false;
        CreatingParty = false;
    }

    /// <summary>
    /// On a valid result, stores the overlay's name and email in the persisted lists, shrinks the
    /// overlay with the remove flags set so OnComplete destroys it, and rebuilds the rows. It
    /// re-fetches when editing a party and builds directly otherwise. If an overlay animation is
    /// running, the entry is dropped and only the guard is cleared.
    /// </summary>
    void ValidUser(int validUser)
    {
        //1 = Valid user
        if (validUser == 1)
        {
            if (OverlayReady)
            {
                
                    Name = thisOverlay.GetComponent<AddOverlayData>().Name.text;

                    Email = thisOverlay.GetComponent<AddOverlayData>().Email.text;

                    PersistenceManager.Instance.IndividualEmails.Add(Email.ToLower());
                    PersistenceManager.Instance.emailNames.Add(Name);

                    //DestroyButtons
                    
                    RemoveButtons();

                    ScaleAddOverlay = true;
                    RemoveAddOverlay = true;
                    OverlayReady = false;

                    UtilitiesManager.Instance.ScaleTo(thisOverlay, false, 0.001f, 1.0f, gameObject, 0.5f);

                    if (PersistenceManager.Instance.FromEventManager)
                    {
                        APIManager.Instance.GetListFromParty(PartyID, gameObject);
                    }
                    else
                    {
                        PopulateEmails();
                    }
            }

            SavingEmail = false;
        }
        else
        {
            PopUpManager.Instance.CreateErrorOverlay("That user is not a registered user \n with Useful Health Tools.");
            SavingEmail = false;
        }
    }

    /// <summary>
    /// Empties EmailButtons right away, so the next build starts with NumOfButtons at -1.
    /// </summary>
    private void RemoveButtons()
    {
        for (int i = 0; i < EmailButtons.Count; i++)
        {
            Destroy(EmailButtons[i]);
        }

        EmailButtons.Clear();
    }

    /// <summary>
    /// Creates the add overlay at a nearly zero scale at z -150, then animates it to full size.
    /// OnComplete sets OverlayReady again when the growth ends.
    /// </summary>
    private void AddOverlay()
    {
        if(OverlayReady)
        {
            ScaleAddOverlay = true;
            OverlayReady = false;

            thisOverlay = Instantiate(AddOverlayView_iOS) as GameObject;
            thisOverlay.transform.parent = gameObject.transform;
            thisOverlay.transform.localPosition = new Vector3(0, 0, -150);
            thisOverlay.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);


            UtilitiesManager.Instance.ScaleTo(thisOverlay, true, 0.001f, 1.0f, gameObject, 0.5f);
        }
    }

    /// <summary>
    /// Opens the confirmation overlay and fills it from currentParty with the title, the time and
    /// date, the number of invitees, a difficulty icon and the description.
    /// </summary>
    private void VerifyOverlay()
    {
        if(OverlayReady)
        {
            ScaleVerifyOverlay = true;
            OverlayReady = false;

            thisOverlay = Instantiate(VerifyOverlayView) as GameObject;
            thisOverlay.transform.parent = gameObject.transform;
            thisOverlay.transform.localPosition = new Vector3(0, 0, -150);
            thisOverlay.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
            UtilitiesManager.Instance.ScaleTo(thisOverlay, true, 0.001f, 1.0f, gameObject, 0.5f);

            VerifyOverlayData thisVerifyOverlay = thisOverlay.GetComponent<VerifyOverlayData>();

            Note thisNote = PersistenceManager.Instance.currentParty;

            thisVerifyOverlay.SessionTitle.text = "You're creating the party " + thisNote.Title;
            thisVerifyOverlay.PartyTitle.text = thisNote.Title;
            int invitedCount = PersistenceManager.Instance.IndividualEmails.Count;
            System.DateTime thisDate = thisNote.Date;
            string amPm = thisDate.ToString("tt").ToLower();
            string month = PersistenceManager.Instance.GetMonth(thisDate.Month);
            // Pads the minute to two digits, so 5 becomes "05" and 30 stays "30".
            string minuteZero = "00";
            if (thisDate.Minute < 10)
            {
                minuteZero = "0" + thisDate.Minute.ToString();
            }
            else
            {
                minuteZero = thisDate.Minute.ToString();
            }
            int hour = PersistenceManager.Instance.ConvertHourToTwelve(thisDate.Hour);
            thisVerifyOverlay.DatePeopleInvited.text = hour.ToString() + ":" + minuteZero
                + amPm + " " + month + " " + thisDate.Day + ", " + thisDate.Year + " - " + invitedCount + " invited";

            // Picks the private icon by difficulty first. The next chain replaces it with the
            // public variant when Visibility contains "Public", and Custom has no public variant.
            if (PersistenceManager.Instance.currentParty.Difficulty.Contains("Beginner"))
            {
                thisVerifyOverlay.Icon.spriteName = "icon_beginner_private";
                thisVerifyOverlay.Icon.transform.localScale = new Vector3(72.0f, 82.0f, 1.0f);
            }
            else if (PersistenceManager.Instance.currentParty.Difficulty.Contains("Intermediate"))
            {
                thisVerifyOverlay.Icon.spriteName = "icon_intermediate_private";
                thisVerifyOverlay.Icon.transform.localScale = new Vector3(78.0f, 82.0f, 1.0f);
            }
            else if (PersistenceManager.Instance.currentParty.Difficulty.Contains("Advanced"))
            {
                thisVerifyOverlay.Icon.spriteName = "icon_advanced_private";
                thisVerifyOverlay.Icon.transform.localScale = new Vector3(74.0f, 80.0f, 1.0f);
            }
            else if (PersistenceManager.Instance.currentParty.Difficulty.Contains("Custom"))
            {
                thisVerifyOverlay.Icon.spriteName = "icon_custom_private";
                thisVerifyOverlay.Icon.transform.localScale = new Vector3(42, 71, 1);
            }

            if (PersistenceManager.Instance.currentParty.Difficulty.Contains("Beginner") && PersistenceManager.Instance.currentParty.Visibility.Contains("Public"))
            {
                thisVerifyOverlay.Icon.spriteName = "icon_beginner_public";
                thisVerifyOverlay.Icon.transform.localScale = new Vector3(72.0f, 82.0f, 1.0f);
            }
            else if (PersistenceManager.Instance.currentParty.Difficulty.Contains("Intermediate") && PersistenceManager.Instance.currentParty.Visibility.Contains("Public"))
            {
                thisVerifyOverlay.Icon.spriteName = "icon_intermediate_public";
                thisVerifyOverlay.Icon.transform.localScale = new Vector3(78.0f, 82.0f, 1.0f);
            }
            else if (PersistenceManager.Instance.currentParty.Difficulty.Contains("Advanced") && PersistenceManager.Instance.currentParty.Visibility.Contains("Public"))
            {
                thisVerifyOverlay.Icon.spriteName = "icon_advanced_public";
                thisVerifyOverlay.Icon.transform.localScale = new Vector3(74.0f, 80.0f, 1.0f);
            }

            thisVerifyOverlay.Description.text = PersistenceManager.Instance.currentParty.Description;
            thisVerifyOverlay.RemainingInvitations.text = string.Empty;
        }
    }

    /// <summary>
    /// Cancel and CancelAddOverlay both set the add-overlay flags, so OnComplete destroys whatever
    /// overlay thisOverlay holds.
    /// </summary>
    private void RemoveOverlay()
    {
        if(OverlayReady)
        {
            ScaleAddOverlay = true;
            RemoveAddOverlay = true;
            OverlayReady = false;

            UtilitiesManager.Instance.ScaleTo(thisOverlay, false, 0.001f, 1.0f, gameObject, 0.5f);

        }
    }

    /// <summary>
    /// When a grow animation ends, only OverlayReady is restored. When a shrink ends with a remove
    /// flag set, the overlay is destroyed first.
    /// </summary>
    private void OnComplete()
    {
        if (ScaleAddOverlay)
        {
            ScaleAddOverlay = false;

            if (RemoveAddOverlay)
            {
                RemoveAddOverlay = false;
                Destroy(thisOverlay);
                OverlayReady = true;
            }
            else
            {
                OverlayReady = true;
            }
        }

        if (ScaleVerifyOverlay)
        {
            ScaleVerifyOverlay = false;

            if (RemoveVerifyOverlay)
            {
                RemoveVerifyOverlay = false;
                Destroy(thisOverlay);
                OverlayReady = true;
            }
            else
            {
                OverlayReady = true;
            }
        }
    }

    #region State Machine Functions

    // Called when this particular state is starting
    public void Activate()
    {
        // Initialize runs on every activation, so the mode, the Next button's label and the rows
        // are set up again each time the screen returns.
        Initialize();
    }

    /// <summary>
    /// Tell this state that it's about to be replaced by another state
    /// If this state needs to do anything to the UI before being pushed off or deactivated, it should be done now
    /// </summary>
    public void Deactivate()
    {

    }

    /// <summary>
    /// Tell this state that another state just finished transitioning
    /// This state can use this to chain states onto the stack if necessary.
    /// </summary>
    public void CompletedTransition()
    {

    }

    public void SeeAndDoPush()
    {
        
    }

    #endregion
}
