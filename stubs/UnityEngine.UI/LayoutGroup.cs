// Stand-in for Unity's HorizontalLayoutGroup and VerticalLayoutGroup (UnityEngine.UI): once a frame, before the screen is drawn, the
// active children sit in order from the top-left corner, each as wide and high as its rect; no padding, spacing or child sizing.
namespace UnityEngine.UI
{
	public abstract class HorizontalOrVerticalLayoutGroup : MonoBehaviour
	{
		protected abstract bool Vertical { get; }

		void LateUpdate()
		{
			float offset = 0;
			foreach (Transform t in transform)
			{
				RectTransform child = t as RectTransform;
				if ((object)child == null || !child.gameObject.activeSelf) continue;
				Vector2 size = child.rect.size;
				child.anchorMin = child.anchorMax = new Vector2(0, 1);
				child.anchoredPosition = Vertical
					? new Vector2(child.pivot.x * size.x, -offset - (1 - child.pivot.y) * size.y)
					: new Vector2(offset + child.pivot.x * size.x, -(1 - child.pivot.y) * size.y);
				offset += Vertical ? size.y : size.x;
			}
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		protected override bool Vertical { get { return false; } }
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		protected override bool Vertical { get { return true; } }
	}
}
