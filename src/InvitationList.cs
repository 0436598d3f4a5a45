using UnityEngine;

/// <summary>
/// The invitations of a month.
/// </summary>
public class InvitationList : MonoBehaviour {
}
