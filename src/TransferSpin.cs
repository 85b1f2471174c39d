/*
 * When struck by a Cue-tagged body, replaces its own spin with rotation about the vertical axis,
 * opposite to that body's.
 */
using UnityEngine;

public class TransferSpin : MonoBehaviour {

    void OnCollisionEnter(Collision collision) {
        if (collision.collider.tag == "Cue") {
            GetComponent<Rigidbody>().angularVelocity = Vector3.up * -1 * collision.collider.gameObject.GetComponent<Rigidbody>().angularVelocity.y; 
        }
    }
}
