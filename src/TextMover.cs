/*
 * Shows short animated text labels on the canvas from a shared static pool of instances. Setup
 * loads the prefab, finds the canvas and creates two hidden instances. CreateTextMover takes a
 * pooled instance or makes a new one, then the instance places itself and plays its animation. It
 * returns to the pool after two seconds, or sooner when scoring stops. Setup must run first,
 * because both methods depend on the static prefab and canvas.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextMover : MonoBehaviour
{
    private static GameObject textObjectPrefab;
    private static GameObject canvasGameObject;

    public Animator anim;
    private RectTransform rectTransformation;
    private Text text;
    /// <summary>
    /// Deactivate adds to this list, CreateTextMover takes from its front, and OnDestroy removes
    /// destroyed instances.
    /// </summary>
    private static List<TextMover> pooledText = new List<TextMover>(10);

    public static void Setup() {
        textObjectPrefab = Resources.Load("Prefabs/GUI/HudText") as GameObject;
        canvasGameObject = GameObject.Find("Canvas");
        for(int i = 0; i < 2; i++) {
            GameObject placedObject = Instantiate(textObjectPrefab);
            placedObject.transform.SetParent(canvasGameObject.transform, false);
            placedObject.GetComponent<TextMover>().Deactivate();
        }
    }

    public static void CreateTextMover(Vector3 position, string textToDisplay, bool withLowSortOrder) {
        TextMover textMoverObject = null;
        if(pooledText.Count > 0) {
            textMoverObject = pooledText[0];
            textMoverObject.gameObject.SetActive(true);
            pooledText.RemoveAt(0);
        }
        else {
            GameObject placedObject = Instantiate(textObjectPrefab);
            placedObject.transform.SetParent(canvasGameObject.transform, false);
            textMoverObject = placedObject.GetComponent<TextMover>();
        }
        if(withLowSortOrder) {
            // The first sibling draws behind the other labels, and the last draws on top.
            textMoverObject.transform.SetAsFirstSibling();
        }
        else {
            textMoverObject.transform.SetAsLastSibling();
        }
        textMoverObject.Setup(position, textToDisplay);
    }

    void Awake() {
        rectTransformation = this.GetComponent<RectTransform>();
        text = this.GetComponent<Text>();
        GlobalEventManager.AddListener(GlobalEvent.UI_SCORING_STOPPED, ScoringStopped);
    }

    void OnDestroy() {
        GlobalEventManager.RemoveListener(GlobalEvent.UI_SCORING_STOPPED, ScoringStopped);
        pooledText.Remove(this);
    }

    private void Setup(Vector3 position, string value) {
        transform.position = position;
        transform.localScale = Vector3.one;
        // Setting the anchored z to zero keeps the label flat on the canvas plane.
        rectTransformation.anchoredPosition3D = new Vector3(rectTransformation.anchoredPosition3D.x, rectTransformation.anchoredPosition3D.y, 0);
        text.text = value;
        anim.SetTrigger("Start");
        Invoke("Deactivate", 2);
    }

    private void ScoringStopped() {
        // Pooled instances are inactive but still listening, so without this check they would be
        // added to the pool twice.
        if (gameObject.activeSelf) {
            Deactivate();
            // Cancelling the pending two-second Deactivate stops it from running again and adding
            // a duplicate.
            CancelInvoke();
        }
    }

    private void Deactivate() {
        anim.SetTrigger("Stop");
        gameObject.SetActive(false);
        pooledText.Add(this);
    }
}
