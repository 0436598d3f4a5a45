using UnityEngine;

public class InviteOrganizationState : MonoBehaviour, IStateControl {

    public GameObject InviteIndividuals;
    public GameObject Overlay;
    public GameObject YesCheck;
    public GameObject NoCheck;
    private bool YesChecked;

    private void Initialize()
    {
        ToggleNo();
    }

    private void ToggleYes()
    {
        YesChecked = true;
        YesCheck.SetActive(true);
        NoCheck.SetActive(false);
    }

    private void ToggleNo()
    {
        YesChecked = false;
        YesCheck.SetActive(false);
        NoCheck.SetActive(true);
    }

    private void SaveOrgChoice()
    {
        if(YesChecked)
        {
            PersistenceManager.Instance.currentParty.Organization = "Yes";
        }
        else
        {
            PersistenceManager.Instance.currentParty.Organization = "No";
        }
    }

    private void OnButtonPressed(GameObject thisButton)
    {
        switch(thisButton.name)
        {
            case "Exit":
                PersistenceManager.Instance.PopOutOfSeeAndDo();
                break;

            case "Back":
                AppStateManager.Instance.PopState();
                break;

            case "No":
                ToggleNo();
                break;

            case "Yes":
                ToggleYes();
                break;

            case "Next":
                SaveOrgChoice();
                AppStateManager.Instance.PushState(InviteIndividuals);
                break;
        }
    }

    #region State Machine Functions

    // Called when this particular state is starting
    public void Activate()
    {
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
