// Stand-in for the Unity engine (not Unity's code): UI components as plain data, and UnityEvent.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine {
	public enum RenderMode { ScreenSpaceOverlay }

	public class Canvas : Behaviour {
		public RenderMode renderMode;
		public int sortingOrder;
	}

	public class CanvasRenderer : Component { }
}

namespace UnityEngine.UI {
	public class CanvasScaler : Behaviour {
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
		public enum ScreenMatchMode { MatchWidthOrHeight }
		public ScaleMode uiScaleMode;
		public Vector2 referenceResolution = new Vector2(800, 600);
		public ScreenMatchMode screenMatchMode;
	}

	public class Image : Behaviour {
		public Sprite sprite;
		public Color color = Color.white;
		public bool raycastTarget = true;
	}

	public class Text : Behaviour {
		public string text = "";
	}

	public class Slider : Behaviour {
		/// <summary>
		/// Not clamped, unlike Unity's Slider, which keeps value between its minimum and maximum, 0
		/// and 1 by default.
		/// </summary>
		public float value;
	}

	// The host clicks a button by invoking onClick.
	public class Button : Behaviour {
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		List<UnityAction> _calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { _calls.Add(call); }
		public void Invoke() {
			foreach (UnityAction call in _calls.ToArray()) { call(); }
		}
	}
}
