/*
 * Turns this object about the vertical axis to the linked slider's value in degrees, once at start
 * and whenever UpdateRot is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class rotatror : MonoBehaviour {

    public Transform slidr;

	// Use this for initialization
	void Start () {
        UpdateRot();
	}
	

    public void UpdateRot() {

        transform.rotation = Quaternion.identity;

        float angle = slidr.GetComponent<Slider>().value;
        
        Quaternion rotation = Quaternion.identity;
        rotation.eulerAngles = Vector3.up * angle;

        transform.rotation = rotation;

    }
}
