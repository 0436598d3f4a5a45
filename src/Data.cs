/*
 * Unity component that, at start, sends the events of two input fields to Target, which is set to
 * the parent object when one exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class Data : MonoBehaviour {
    public UIButtonMessage ReTargetButtonOne, ReTargetButtonTwo;
    public UILabel Username;
    public UILabel Password;
    public UILabel Text;
    public GameObject Background;
    public GameObject Target;
    public GameObject Input1,Input2;

    List<GameObject> Inputs = new List<GameObject>();

	// Use this for initialization
	void Start () {
        // Both inputs must be assigned; if either is null, neither is added and the loop below
        // does nothing.
        if(Input1 != null && Input2 != null)
        {
            Inputs.Add(Input1);
            Inputs.Add(Input2);
        }
        // Without a parent, Target keeps its Inspector value.
        if(transform.parent!=null) {
        Target = transform.parent.gameObject;
                                }

        for (int i = 0; i < Inputs.Count; i++)
        {
            Inputs[i].GetComponent<UIInput>().eventReceiver = Target;
        }
    }
}
