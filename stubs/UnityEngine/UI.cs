// Stand-in for Unity's own UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems) as the tutorial
// pages use it: texts, images, an input field and buttons keep what is set; a click is the event system's
// OnPointerClick on the button (host: send <path> OnPointerClick), which runs its onClick listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	/// <summary>
	/// Listeners: the inspector's wiring (kept as data, so Instantiate copies it onto the copy's objects; a scene
	/// or prefab builder adds it as the editor would) and those added at run time.
	/// </summary>
	[Serializable]
	public class UnityEvent
	{
		[Serializable]
		class PersistentCall
		{
			public Object target;
			public string methodName;
			public object argument;
		}

		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		[NonSerialized] UnityAction listeners;

		public void AddListener(UnityAction call) => listeners += call;
		public void RemoveListener(UnityAction call) => listeners -= call;
		public void AddPersistentListener(Object target, string methodName, object argument = null)
			=> m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });

		public void Invoke()
		{
			foreach (var call in m_PersistentCalls)
			{
				var method = StandIn.Engine.FindMethod(call.target.GetType(), call.methodName, call.argument == null ? 0 : 1);
				method.Invoke(call.target, call.argument == null ? new object[0] : new[] { call.argument });
			}
			listeners?.Invoke();
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position { get; set; }
	}

	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }

	public class EventTrigger : MonoBehaviour
	{
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class Graphic : MonoBehaviour
	{
		public void SetNativeSize() { }
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public class InputField : MonoBehaviour
	{
		public string text { get; set; } = "";
	}

	public class Button : MonoBehaviour
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick => m_OnClick;

		public void OnPointerClick(PointerEventData eventData)
		{
			if (isActiveAndEnabled) onClick.Invoke();
		}
	}
}
