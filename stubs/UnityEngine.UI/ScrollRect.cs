// Stand-in for Unity's ScrollRect (UnityEngine.UI): which content it scrolls and along which axes; no dragging or inertia.
namespace UnityEngine.UI
{
	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content;
		public bool horizontal = true;
		public bool vertical = true;
	}
}
