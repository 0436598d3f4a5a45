/*
 * Handles the buttons of an information screen, matched by name: they leave the flow, step back
 * one app state, or open a web page.
 */
using UnityEngine;

public class InfoState : MonoBehaviour, IStateControl {
    bool Created = false;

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
            // Both the link and the content label open the same page in the system browser.
            case "WebLink":
            case "ContentLabel":
                Application.OpenURL("http://www.meditation-help.example/meditation/help");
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
    private void Initialize(){

    }
}
