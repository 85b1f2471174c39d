/*
 * Launches this rigidbody from UI slider values and times how long it rolls. push sets velocity
 * and spin, hides the first child and starts the clock; FixedUpdate counts physics steps until
 * speed falls under 0.01, then logs the time and step count and shows the child again.
 */
using UnityEngine;
using UnityEngine.UI;

public class CueHitter : MonoBehaviour {
    static float MAX_AV = 150.0f;
    static float MAX_V = 900.0f;
    static float MIN_V = 40.0f;

    Slider sx, sy;
    Rigidbody rb;
    bool capture;
    float st;
    int ticks;
    Vector3 sp;

    void Start () {
        rb = gameObject.GetComponent<Rigidbody> ();
        sp = transform.position;
        sx = GameObject.Find ("sx").GetComponent<Slider> ();
        sy = GameObject.Find ("sy").GetComponent<Slider> ();
    }

    void FixedUpdate(){
        Debug.DrawLine (sp, sp + Vector3.forward * 100, Color.red);
        ticks++;
        if (capture) {
            if (rb.velocity.magnitude < .01) {
                print ("Stopped " + gameObject.name + " " + (Time.time - st) + " ticks:" + ticks);
                capture = false;
                transform.GetChild (0).gameObject.SetActive (true);
            }
        }
    }

    public void push(){
        if (rb != null) {
            float gsx = sx.GetComponent<Slider>().value;
            float gsy = sy.GetComponent<Slider>().value;
            Vector3 spin = Vector3.zero;
            spin.x = gsx;
            spin.y = gsy;
            Debug.Log ("Spin " + spin);

            float angle = GameObject.Find("RSlider").GetComponent<Slider>().value;
			Vector3 direction = Quaternion.Euler(0, angle, 0) * Vector3.forward;
            Debug.Log ("dir " + direction);

            float powerPercent = GameObject.Find("PowerSlider").GetComponent<Slider>().value;
            Debug.Log ("powerPercent " + powerPercent);
            // Maps the slider value linearly from MIN_V to MAX_V; for example, 0.5 gives 40 + 0.5
            // × 860 = 470.
            float power = MIN_V + powerPercent * (MAX_V - MIN_V);
            Debug.Log ("power " + power);


            float spinMag = spin.magnitude;
            print ("Spin Vector " + spin + "  mag:" + spinMag);
            float angularV = spinMag * MAX_AV;
                     
            Vector3 angularV2 = Vector3.zero;  
            // Side spin becomes rotation about the vertical axis, negated.
            angularV2.y = -spin.x; 

            Vector3 a = direction * spin.y;
  
            // Turns the scaled direction a quarter turn in the ground plane to give a horizontal
            // axis across the shot; a forward shot with spin.y 1 yields (1, 0, 0).
            angularV2.x = a.z;
            angularV2.z = -a.x;  

            print (" angularV " + angularV2);
            // The axis already has length spinMag, so the final rate is spinMag² × 150; spin (0.6,
            // 0.8) gives 150.
            angularV2 *= angularV;
            rb.angularVelocity = angularV2;
            print ("Global angularVelocity " + rb.angularVelocity);
            ticks = 0;
            st = Time.time;
            rb.velocity = direction * power;
            capture = true;
            transform.GetChild (0).gameObject.SetActive (false);
        }
    }
}
