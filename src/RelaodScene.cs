using UnityEngine;

public class RelaodScene : MonoBehaviour {

    GameObject spinPanel;
	// Use this for initialization
	void Start () {
        // Find only returns active objects, so the panel must start active. It is hidden here.
        spinPanel = GameObject.Find("SpinPanel");
        spinPanel.SetActive(false);

	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void reloadScene() {
        // Reloading the current scene restores every ball and pocketed object.
        Application.LoadLevel(Application.loadedLevel);
    }

    public void showSpin() {
        spinPanel.SetActive(true);
    }

    public void hideSpin() {
        spinPanel.SetActive(false);
    }


}
