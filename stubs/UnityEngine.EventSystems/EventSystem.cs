// Stand-in for Unity's EventSystem (UnityEngine.EventSystems): there is always a current one, and the pointer is never over UI.
namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		private static EventSystem active;
		private static EventSystem fallback;

		// The enabled EventSystem of the scene, or a default one when the scene has none.
		public static EventSystem current
		{
			get
			{
				if (active != null)
					return active;
				if (ReferenceEquals(fallback, null))
					fallback = new EventSystem();
				return fallback;
			}
		}

		protected virtual void OnEnable() { active = this; }

		protected virtual void OnDisable()
		{
			if (ReferenceEquals(active, this))
				active = null;
		}

		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int pointerId) { return false; }
	}
}
