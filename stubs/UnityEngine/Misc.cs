// Stand-in for smaller Unity types (UnityEngine): Time, Screen, Handheld, Camera, Renderer, WWW, attributes, UnityException.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	// One frame is 0.02 s of game time, also the fixed step.
	public static class Time
	{
		internal const float FrameTime = 0.02f;
		internal static double now;
		private static int frames;

		public static float time { get { return (float)now; } }
		/// <summary>
		/// Never varies here, where Unity's deltaTime is the measured length of the last frame.
		/// </summary>
		public static float deltaTime { get { return FrameTime; } }
		public static float fixedDeltaTime { get { return FrameTime; } }
		public static int frameCount { get { return frames; } }

		internal static void Advance() { frames++; now = frames * (double)FrameTime; }
		internal static void Reset() { frames = 0; now = 0; }
	}

	public static class Screen
	{
		/// <summary>
		/// This is a fixed portrait size that code may change, where Unity's Screen.width and
		/// height are read-only and report the real display.
		/// </summary>
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum AndroidActivityIndicatorStyle
	{
		Large
	}

	public static class Handheld
	{
		/// <summary>
		/// Does nothing here; in Unity it sets the style of the indicator that
		/// Handheld.StartActivityIndicator shows.
		/// </summary>
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
	}

	// A plain orthographic camera: orthographicSize is half the view's height in world units, the width follows the screen.
	public class Camera : Behaviour
	{
		public Color backgroundColor;
		public float orthographicSize = 5f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.objects)
					if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
				return null;
			}
		}

		private float ViewHeight { get { return 2f * orthographicSize; } }
		private float ViewWidth { get { return ViewHeight * Screen.width / Screen.height; } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(0.5f + l.x / ViewWidth, 0.5f + l.y / ViewHeight, l.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 l = new Vector3((position.x / Screen.width - 0.5f) * ViewWidth, (position.y / Screen.height - 0.5f) * ViewHeight, position.z);
			return transform.position + transform.rotation * l;
		}
	}

	public class Renderer : Component
	{
		public Material material;
	}

	// Real HTTP(S) GET/POST through HttpClient, file:// read from disk; texture is a blank Texture2D.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient http = new HttpClient();
		private readonly Task<byte[]> task;
		private string m_Error;

		public WWW(string url) : this(url, (byte[])null) { }

		public WWW(string url, byte[] postData)
		{
			this.url = url;
			task = Fetch(url, postData);
		}

		public string url { get; private set; }
		public bool isDone { get { return task.IsCompleted; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { return isDone ? m_Error : null; } }
		public byte[] bytes { get { return isDone ? task.Result : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { return new Texture2D(); } }
		/// <summary>
		/// Does nothing here; Unity's Dispose aborts an unfinished download and frees the request.
		/// </summary>
		public void Dispose() { }

		private async Task<byte[]> Fetch(string url, byte[] postData)
		{
			try
			{
				if (url.StartsWith("file://")) return File.ReadAllBytes(new Uri(url).LocalPath);
				using (HttpResponseMessage response = postData == null
					? await http.GetAsync(url).ConfigureAwait(false)
					: await http.PostAsync(url, new ByteArrayContent(postData)).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
					return body;
				}
			}
			catch (Exception e)
			{
				m_Error = e.Message;
				return new byte[0];
			}
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type required;
		public RequireComponent(Type required) { this.required = required; }
	}
}
