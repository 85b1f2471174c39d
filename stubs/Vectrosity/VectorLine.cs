// Stand-in for Vectrosity's VectorLine (line renderer): keeps its points and settings; drawing shows nothing but logs the points now and then.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous }
	public enum Joins { Weld, None }
	public enum EndCap { Back }

	public class VectorLine
	{
		static Canvas vectorCanvas;
		static float logged = float.NegativeInfinity;
		public static Dictionary<string, EndCap> endCaps = new Dictionary<string, EndCap>();

		public string name;
		public List<Vector3> points3;
		public Texture texture;
		public float lineWidth;
		public LineType lineType;
		public Joins joins;
		public Material material;
		public float textureScale;
		public string endCap;
		public int drawEnd;
		public RectTransform rectTransform;

		public static Canvas canvas
		{
			get
			{
				if (vectorCanvas == null)
				{
					GameObject go = new GameObject("VectorCanvas");
					go.AddComponent<RectTransform>();
					vectorCanvas = go.AddComponent<Canvas>();
					Object.DontDestroyOnLoad(go);
				}
				return vectorCanvas;
			}
		}

		public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType, Joins joins)
		{
			// As in Vectrosity, an empty list is filled with zero points up to its capacity.
			while (points.Count < points.Capacity)
				points.Add(Vector3.zero);
			this.name = name;
			points3 = points;
			this.texture = texture;
			lineWidth = width;
			this.lineType = lineType;
			this.joins = joins;
			drawEnd = points.Count - 1;
			rectTransform = new GameObject(name).AddComponent<RectTransform>();
			rectTransform.SetParent(canvas.transform, false);
		}

		public VectorLine(string name, List<Vector3> points, float width, LineType lineType, Joins joins) : this(name, points, null, width, lineType, joins)
		{
		}

		public static void SetEndCap(string name, EndCap capType, float offsetFront, float offsetBack, float scaleFront, float scaleBack, Texture2D lineTexture, Texture2D capTexture)
		{
			endCaps[name] = capType;
		}

		public static void Destroy(ref VectorLine line)
		{
			if (line == null)
				return;
			Object.Destroy(line.rectTransform.gameObject);
			line = null;
		}

		// Points around center in the plane facing up; the last one closes the circle.
		public void MakeCircle(Vector3 center, Vector3 up, float radius)
		{
			Vector3 side = Vector3.Cross(up, Mathf.Abs(up.x) < 0.9f ? Vector3.right : Vector3.forward).normalized;
			Vector3 other = Vector3.Cross(up.normalized, side);
			int segments = points3.Count - 1;
			for (int i = 0; i <= segments; i++)
			{
				float angle = 2 * Mathf.PI * i / segments;
				points3[i] = center + (side * Mathf.Cos(angle) + other * Mathf.Sin(angle)) * radius;
			}
		}

		// Nothing is drawn. Lines with points are logged with them, those of one frame at most every half second of game time
		// (aiming draws each frame), so a run shows where they go.
		public void Draw()
		{
			List<Vector3> shown = points3.GetRange(0, Mathf.Min(drawEnd + 1, points3.Count));
			if ((Time.time != logged && Time.time < logged + 0.5f) || shown.TrueForAll(p => p == Vector3.zero))
				return;
			logged = Time.time;
			Debug.Log("Line " + name + ": " + string.Join(" ", shown));
		}
	}
}
