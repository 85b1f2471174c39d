/*
 * Turns drags on a circular UI panel into a spin vector. The child "SpinDot" follows the pointer,
 * clamped to 80% of the panel's radius, and GetSpinVector reads its offset back as a fraction of
 * that radius. Start must run before the drag handlers, because it sets every field they use.
 */
using UnityEngine;

public class EditorSpinPanel : MonoBehaviour {
    
    // Use this for initialization
    void Start () {
        // Setup nessasary values to translate position to radius
        Rect rect = GetComponent<RectTransform>().rect;
        cueRadius = Mathf.Min(rect.width, rect.height) / 2f;
        maxAllowableSpin = 0.8f * cueRadius;

        Transform spinDotObject = transform.FindChild("SpinDot");
        dotInitialPosition = spinDotObject.position;
        dotRectTransform = spinDotObject.GetComponent<RectTransform>();
    }
    private float cueRadius;
    private float maxAllowableSpin;
    private RectTransform dotRectTransform;
    private Vector3 dotInitialPosition;

    // On Drag move spin dot
    public void OnDrag()
    {
        // MoveTowards from zero caps the pointer offset's length at maxAllowableSpin: with a
        // 200-wide panel the radius is 100, so a 150-pixel drag stops at 80.
        Vector2 newDotPosition = Vector2.MoveTowards(Vector2.zero, (Input.mousePosition - dotInitialPosition), maxAllowableSpin);
        dotRectTransform.anchoredPosition = newDotPosition;
    }

    // On leave return a small spin to zero
    public void OnLeave()
    {
        if (dotRectTransform.anchoredPosition.magnitude < 10)
        {
            dotRectTransform.anchoredPosition = Vector2.zero;
        }
    }

    public Vector2 GetSpinVector()
    {
        float xSpin = dotRectTransform.anchoredPosition.x / (cueRadius);
        float ySpin = dotRectTransform.anchoredPosition.y / (cueRadius);
        
        return new Vector2(xSpin, ySpin);
    }
}
