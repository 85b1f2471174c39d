// Stand-in for Unity's asset types (UnityEngine): Texture, Texture2D, Sprite, Material, AudioClip as blank placeholders.
namespace UnityEngine
{
	public class Texture : Object
	{
		protected int w = 2;
		protected int h = 2;

		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { w = width; h = height; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			return s;
		}
	}

	public class Material : Object
	{
	}

	// A blank clip lasts one second of game time, so a source playing it is seen playing and then ends.
	public class AudioClip : Object
	{
		public float length { get { return 1f; } }
	}
}
