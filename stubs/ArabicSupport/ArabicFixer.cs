// Stand-in for the ArabicSupport text shaper: Fix returns the text as given.
namespace ArabicSupport
{
	public static class ArabicFixer
	{
		public static string Fix(string text, bool showTashkeel, bool useHinduNumbers)
		{
			return text;
		}
	}
}
