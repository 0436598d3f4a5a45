/*
 * Declares how an implementer starts a timeout for a GameObject callback target with a duration,
 * and how it stops one.
 */
using UnityEngine;

interface ITimeOutControl
{
	void ActivateTimeOut (GameObject callBackTarget, float Duration);

	void DeactivateTimeOut ();
}
