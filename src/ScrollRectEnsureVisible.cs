/*
 * Moves a ScrollRect's content so a chosen item lines up with the mask, either centred or with
 * corners aligned. Both points are converted into the scroll rect's local space, their difference
 * is added to the content's anchored position, and axes the ScrollRect cannot scroll are not
 * moved. With clampValues the result stays within xBound and yBound, which UpdateBounds derives
 * from the content and mask sizes and which must be recomputed whenever the content is resized.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectEnsureVisible : MonoBehaviour
{
	public float _AnimTime = 0.15f;
    public bool _Snap;
    public RectTransform _MaskTransform;

    private ScrollRect mScrollRect;
    private RectTransform mScrollTransform;
    private RectTransform mContent;
    private Bounds m_ViewBounds;

    public bool clampValues = false;
    public bool smoothDamping = false;

 
    private float xBound = 0;
    private float yBound = 0;

    void Awake()
    {
        mScrollRect = GetComponent<ScrollRect>();
        mScrollTransform = transform as RectTransform;
        mContent = mScrollRect.content;
        UpdateBounds();
    }

    public void CenterOnItem(RectTransform target)
    {
        Vector3 itemCenterPositionInScroll = GetWorldPointInWidget(mScrollTransform, GetWidgetWorldPointCenter(target));
        Vector3 targetPositionInScroll    = GetWorldPointInWidget(mScrollTransform, GetWidgetWorldPointCenter(_MaskTransform));

        ScrollTo(itemCenterPositionInScroll, targetPositionInScroll); 
    }

    public void ShowItemAtLeftBound(RectTransform target)
    {
		// Uses the pivot-0 corner, the bottom-left in local space, of both the item and the mask.
		Vector3 itemCenterPositionInScroll = GetWorldPointInWidget(mScrollTransform, GetWidgetWorldPointLeft(target));
		Vector3 targetPositionInScroll    = GetWorldPointInWidget(mScrollTransform, GetWidgetWorldPointLeft(_MaskTransform));
		
		ScrollTo(itemCenterPositionInScroll, targetPositionInScroll); 
    }

    public void UpdateBounds()
    {
        m_ViewBounds = new Bounds(mContent.rect.center, mContent.rect.size);
        // Negative when the scaled content is larger than the mask, e.g. content width 1000, scale
        // 1 and mask 400 give -600, so x may range from -600 to 0.
        xBound = -(m_ViewBounds.size.x * mContent.transform.localScale.x - _MaskTransform.rect.width);
        yBound = -(m_ViewBounds.size.y * mContent.transform.localScale.y - _MaskTransform.rect.height);
    }
    

    private void ScrollTo(Vector3 itemCenterPositionInScroll, Vector3 targetPositionInScroll)
    {

        // How far the content must move for the item point to land on the mask point; z is dropped
        // so the content stays in its plane.
        Vector3 delta = targetPositionInScroll - itemCenterPositionInScroll;
        delta.z = 0.0f;

        if (!mScrollRect.horizontal) {
            delta.x = 0;
        }

        if (!mScrollRect.vertical) {
            delta.y = 0;
        }

        Vector3 newPosition = mContent.anchoredPosition3D + delta;



        if (clampValues)
        {
            if (mScrollRect.horizontal)
            {
	            // A positive bound means the content is smaller than the mask, so the range
	            // becomes 0 to that bound.
	            if (xBound < 0){
	                newPosition.x = Mathf.Clamp(newPosition.x, xBound, 0);
	            }
	            else{
	                newPosition.x = Mathf.Clamp(newPosition.x, 0, xBound); 
	            }
            }

            if (mScrollRect.vertical)
            {
    			if (yBound < 0){
					newPosition.y = Mathf.Clamp(newPosition.y, yBound, 0);
    			}
    			else{
    				newPosition.y = Mathf.Clamp(newPosition.y, 0, yBound); 
    			}
            }
        }


 
        mContent.anchoredPosition3D = newPosition;
    }


      
    private Vector3 GetWidgetWorldPointLeft(RectTransform target)
    {
        // Offset from the pivot to the pivot-0 corner, e.g. pivot 0.5 on a 200-wide rect gives
        // -100 in x.
        Vector3 pivotOffset = new Vector3(
            (0 - target.pivot.x) * target.rect.size.x,
            (0 - target.pivot.y) * target.rect.size.y, 
            0.0f);
       
        Vector3 localPosition = target.localPosition + pivotOffset;
        // localPosition is in the parent's space, so the parent converts the corner to world
        // space.
        return target.parent.TransformPoint(localPosition);
    }

   
     
    private Vector3 GetWidgetWorldPointCenter(RectTransform target)
    {
        Vector3 pivotOffset = new Vector3(
            (0.5f - target.pivot.x) * target.rect.size.x,
            (0.5f - target.pivot.y) * target.rect.size.y, 
            0.0f);

        Vector3 localPosition = target.localPosition + pivotOffset;
        return target.parent.TransformPoint(localPosition);
    }

    private Vector3 GetWorldPointInWidget(RectTransform target, Vector3 worldPoint)
    {
        return target.InverseTransformPoint(worldPoint);
    }

    
   
    
}
