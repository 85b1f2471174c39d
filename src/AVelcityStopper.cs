/*
 * Limits this rigidbody's spin by capping its angular velocity at start and stopping slow rotation
 * on each physics step.
 */
using UnityEngine;

public class AVelcityStopper : MonoBehaviour {

	Rigidbody rb;
    Vector3 av;
    public float maxAngularVelocity = 7;

   
    // Use this for initialization
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        rb.maxAngularVelocity = maxAngularVelocity;
    }

    void FixedUpdate()
    {

        if (rb != null && rb.angularVelocity.magnitude != 0)
        {
            // Spin below 0.5 rad/s is set straight to zero instead of being left to decay.
            if (rb.angularVelocity.magnitude < .5f)
            {
                rb.angularVelocity = Vector3.zero;
            }
        }
    }

}
