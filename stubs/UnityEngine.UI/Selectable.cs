// Stand-in for Unity's selectable UI controls (UnityEngine.UI): Selectable, ColorBlock, Button, Toggle, Slider (onValueChanged),
// InputField (onEndEdit).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color disabledColor;

		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					normalColor = new Color(1f, 1f, 1f, 1f),
					highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
					pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f),
					disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5019608f)
				};
			}
		}
	}

	public class Selectable : MonoBehaviour
	{
		private static List<Selectable> s_List;

		// Every enabled selectable in active objects.
		public static List<Selectable> allSelectables
		{
			get { return s_List ?? (s_List = new List<Selectable>()); }
		}

		public bool interactable = true;
		public ColorBlock colors = ColorBlock.defaultColorBlock;

		protected virtual void OnEnable() { allSelectables.Add(this); }
		protected virtual void OnDisable() { allSelectables.Remove(this); }
	}

	public class Button : Selectable
	{
		[System.Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		/// <summary>
		/// Serialized, so a clone keeps listeners added in code; in Unity only listeners set in the
		/// editor are copied by Instantiate.
		/// </summary>
		[SerializeField]
		private ButtonClickedEvent m_OnClick;

		// A click is onClick.Invoke(), as Unity's pointer handling does.
		public ButtonClickedEvent onClick
		{
			get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); }
			set { m_OnClick = value; }
		}
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField]
		private bool m_IsOn;
		/// <summary>
		/// Not serialized, so a cloned toggle starts with no listeners at all, unlike Unity, whose
		/// onValueChanged keeps its editor-set listeners.
		/// </summary>
		[System.NonSerialized]
		private ToggleEvent m_OnValueChanged;

		public ToggleEvent onValueChanged
		{
			get { return m_OnValueChanged ?? (m_OnValueChanged = new ToggleEvent()); }
			set { m_OnValueChanged = value; }
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
					return;
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }

		public float minValue = 0f;
		public float maxValue = 1f;

		[SerializeField]
		private float m_Value;
		[System.NonSerialized]
		private SliderEvent m_OnValueChanged;

		public SliderEvent onValueChanged
		{
			get { return m_OnValueChanged ?? (m_OnValueChanged = new SliderEvent()); }
		}

		public float value
		{
			get { return m_Value; }
			set
			{
				value = Mathf.Clamp(value, minValue, maxValue);
				if (m_Value == value)
					return;
				m_Value = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }

		public string text = "";
		[System.NonSerialized]
		private SubmitEvent m_OnEndEdit;

		// Sent when an edit ends, with the text typed.
		public SubmitEvent onEndEdit
		{
			get { return m_OnEndEdit ?? (m_OnEndEdit = new SubmitEvent()); }
		}
	}
}
