/* SUMMARY
 * 
 * Make Public or Private for new party state.
 * 
 * */

using UnityEngine;

public class MakePublicPrivateState : MonoBehaviour, IStateControl {
	/*============== Properties and References ===================*/
	public GameObject InviteOrganization;		//Reference to invite organization state
	public GameObject InviteIndividuals;		//Reference to invite individuals state
	public UISlicedSprite Public;				//Reference to Public button
	public UISlicedSprite Private;				//Reference to Private button
	
	bool PublicSelected = false;				//Boolean signifying the selection of Public:TRUE, or Private: FALSE
	
	/* ---------------INITIALIZATION METHODS--------------- */
	//Initialize variables and load data for State based on passed in information
	private void Initialize()
	{
		SetPublic(gameObject);
	}
	/* ---------------END INITIALIZATION METHODS--------------- */
	
	private void SetPublic(GameObject thisButton)
	{
		PublicSelected = true;
		Public.spriteName = "btn_public_private_sel";
		Private.spriteName = "btn_public_private_unsel";
	}
	
	private void SetPrivate(GameObject thisButton)
	{
		PublicSelected = false;
		Public.spriteName = "btn_public_private_unsel";
		Private.spriteName = "btn_public_private_sel";
	}
	
	private void SaveVisibility()
	{
		if(PublicSelected){
			PersistenceManager.Instance.currentParty.Visibility = "Public";
		}else{
			PersistenceManager.Instance.currentParty.Visibility = "Private";
		}
	}
	
	/* ---------------BUTTON AND OTHER CLICK METHODS--------------- */
	//Button delegate method: called from UIEventListener on OnPress for each button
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
			
			case "Next": //Done
				SaveVisibility();
				AppStateManager.Instance.PushState(InviteIndividuals);
			break;
			
			case "Public":
				SetPublic(thisButton);
			break;
			
			case "Private": 
				SetPrivate(thisButton);
			break;
		}
	}
	/* ---------------END BUTTON AND OTHER CLICK METHODS--------------- */
	
	public void Activate ()
	{
		Initialize();
	}
	
	public void Deactivate ()
	{
	}
	
	public void CompletedTransition()
	{
	}
	
	public void SeeAndDoPush()
	{
	}

}
