/*
 * Drives a menu where the user picks a difficulty or opens invitations, and each choice pushes the
 * next app state. While the state is active, Update polls APIManager for invitations every 10
 * seconds. SetStateVaribles shows a count badge and enables the Invitations button only when the
 * count is above zero. Activate clears SuspendState and Deactivate sets it, which starts and stops
 * the polling.
 */
using UnityEngine;
using System.Collections;

public class FindEventsState : MonoBehaviour, IStateControl
{
    public GameObject Invitations;
    public GameObject SelectADay;

    public GameObject Badge;
    public UILabel BadgeText;
    public UILabel InvitationText;

    public GameObject InvitationsButton;
    
    /// <summary>
    /// Seconds left until the next poll. It starts at 0, so the first active frame polls at once,
    /// and later polls follow every InviteCounter seconds.
    /// </summary>
    float InviteTimer;
    float InviteCounter = 10f;
    
    bool SuspendState;
    
    private void Initialize()
    {
        SuspendState = false;
        
        //If there's no invites, don't show it.
        if (APIManager.Instance.Invitations < 1)
        {
            Badge.SetActive(false);
        }
        
        // Shows the shared SeeAndDoBack control after a 0.6 second delay.
        StartCoroutine(DelayInit(0.6f));
    }

    public void Deactivate()
    {
        SuspendState = true;
    }

    IEnumerator DelayInit(float time)
    {
        yield return new WaitForSeconds(time);
        AppStateManager.Instance.SeeAndDoBack.SetActive(true);
    }

    void Update()
    {
        if(!SuspendState)
        {
            if (InviteTimer > 0)
            {
                // Counts down by frame time; a poll fires on the first frame where the timer is at
                // or below zero.
                InviteTimer -= 1 * Time.deltaTime;
            }
            else
            {
                InviteTimer = InviteCounter;
                GetInvitations();
            }
        }
    }

    void SetSelection(string thisSelection)
    {
        // Stores the chosen difficulty; GetParties in FindAnEventState reads it back as
        // TempDifficulty.
        PersistenceManager.Instance.TempDifficulty = thisSelection;
    }

    void GetInvitations()
    {
        APIManager.Instance.GetInvitations(gameObject);
    }

    void SetStateVaribles()
    {
        string newBadgeText = APIManager.Instance.Invitations.ToString();

        // Above zero, the badge shows the count and the button's collider and color feedback are
        // enabled. Otherwise the label is grayed and both are disabled.
        if (APIManager.Instance.Invitations > 0)
        {
            Badge.SetActive(true);
            BadgeText.text = newBadgeText;
            InvitationText.color = Color.white;
            InvitationsButton.GetComponent<BoxCollider>().enabled = true;
            InvitationsButton.GetComponent<UIButtonColor>().enabled = true;
        }
        else
        {
            Badge.SetActive(false);
            InvitationText.color = Color.gray;
            InvitationsButton.GetComponent<BoxCollider>().enabled = false;
            InvitationsButton.GetComponent<UIButtonColor>().enabled = false;
        }
    }


    void OnButtonPressed(GameObject thisButton)
    {
        switch (thisButton.name)
        {
            case "Exit":
                PersistenceManager.Instance.PopOutOfSeeAndDo();
                break;
            case "Back":
                AppStateManager.Instance.PopState();
                break;
            case "Beginner":
                SetSelection("Beginner");
                AppStateManager.Instance.PushState(SelectADay);
                break;
            case "Intermediate":
                SetSelection("Intermediate");
                AppStateManager.Instance.PushState(SelectADay);
                break;
            case "Advanced":
                SetSelection("Advanced");
                AppStateManager.Instance.PushState(SelectADay);
                break;
            case "Custom":
                SetSelection("Custom");
                AppStateManager.Instance.PushState(SelectADay);
                break;
            case "Invitations":
                // Invitations also sets TempDifficulty to Beginner before pushing its state.
                SetSelection("Beginner");
                AppStateManager.Instance.PushState(Invitations);
                break;
            default:
                break;
        }
    }
    
    public void Activate() {
        Initialize();
    }

    public void CompletedTransition() {
    }

    public void SeeAndDoPush() {
    }
}
