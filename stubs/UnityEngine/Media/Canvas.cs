// Stand-in for Unity's Canvas (UnityEngine): keeps its render settings; draws nothing.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay,
		ScreenSpaceCamera,
		WorldSpace
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public int sortingOrder;
		public float planeDistance = 100f;
		public Camera worldCamera;
		public float scaleFactor = 1f;
	}
}
