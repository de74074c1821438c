// Stand-in for the engine's UI components (headless: values are stored, nothing is drawn or laid out).
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
	}

	public class Text : Graphic
	{
		string _text = "";
		public string text { get => _text; set => _text = value ?? ""; }
	}

	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color disabledColor { get; set; }
	}

	public class Selectable : Behaviour
	{
		public bool interactable { get; set; } = true;
		public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white, disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5f) };
		/// <summary>
		/// Select does nothing in this stub, unlike Unity, which makes this object the event
		/// system's current selection.
		/// </summary>
		public void Select() { }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		internal override void OnCloned() => onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		bool _isOn;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public bool isOn
		{
			get => _isOn;
			set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); }
		}
		internal override void OnCloned() => onValueChanged = new ToggleEvent();
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		string _text = "";
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public string text
		{
			get => _text;
			set { value ??= ""; if (_text == value) return; _text = value; onValueChanged.Invoke(value); }
		}
		internal override void OnCloned() => onValueChanged = new OnChangeEvent();
	}

	public class ScrollRect : Behaviour
	{
		public float verticalNormalizedPosition { get; set; }
	}

	public class Shadow : Behaviour
	{
		public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
	}

	public class GridLayoutGroup : Behaviour
	{
		public Vector2 cellSize { get; set; } = new Vector2(100, 100);
		public Vector2 spacing { get; set; }
		public int constraintCount { get; set; } = 2;
	}
}
