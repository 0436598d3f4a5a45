/*
 * Runs uniform scale and position tweens through iTween, reached by way of the Instance set in
 * Awake. ScaleTo tweens to maxScale when scaleUp is true, else to minScale, and it sends
 * OnComplete to target at the end only when a target is given.
 */
using UnityEngine;

/// <summary>
/// Scale and move tweens (through iTween); a scale sends OnComplete to its target at the end.
/// </summary>
public class UtilitiesManager : MonoBehaviour
{
	public static UtilitiesManager Instance;

	private void Awake ()
	{
		Instance = this;
	}

	public void ScaleTo (GameObject thisObject, bool scaleUp, float minScale, float maxScale, GameObject target, float time)
	{
		float scale = scaleUp ? maxScale : minScale;
		if (target != null)
		{
			iTween.ScaleTo (thisObject, iTween.Hash ("scale", new Vector3 (scale, scale, scale), "time", time, "oncompletetarget", target, "oncomplete", "OnComplete"));
		}
		else
		{
			iTween.ScaleTo (thisObject, iTween.Hash ("scale", new Vector3 (scale, scale, scale), "time", time));
		}
	}

	public void MoveTo (GameObject thisObject, Transform from, Transform to, float time)
	{
		// A null from starts the move wherever the object already is.
		if (from != null)
		{
			thisObject.transform.position = from.position;
		}
		iTween.MoveTo (thisObject, iTween.Hash ("position", to.position, "time", time));
	}
}
