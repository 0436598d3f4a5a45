/*
 * Holds public references to an overlay's text labels and icon sprite, with no logic of its own.
 */
using UnityEngine;

public class VerifyOverlayData : MonoBehaviour {

    public UILabel PartyTitle;
    public UILabel DatePeopleInvited;
    public UISlicedSprite Icon;
    public UILabel SessionTitle;
    public UILabel Description;
    public UILabel RemainingInvitations;

}
