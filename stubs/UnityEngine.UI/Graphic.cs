// Stand-in for Unity's UI graphics (UnityEngine.UI): Graphic, Text and Image keep what they show; nothing is drawn.
// Also TextGenerator (UnityEngine), the size that Text's best fit used.
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;
		public bool resizeTextForBestFit;

		// No canvas scaling here: one pixel per unit.
		public float pixelsPerUnit { get { return 1f; } }

		// Best fit would pick the size that fits; with no layout the set size is the one used.
		public TextGenerator cachedTextGenerator
		{
			get { return new TextGenerator { fontSizeUsedForBestFit = fontSize }; }
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite;

		[SerializeField]
		private float m_FillAmount = 1f;

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}
}

namespace UnityEngine
{
	public class TextGenerator
	{
		public int fontSizeUsedForBestFit;
	}
}
