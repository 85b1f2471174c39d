using UnityEngine;

public class hole : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnCollisionEnter(Collision collision) {

        if (collision.collider.tag == "Ball") {
            // Only colliders tagged "Ball" are removed. They are deactivated, not destroyed.
            collision.collider.gameObject.SetActive(false); 
        }
    }
}
