// Unity's part for the prefabs: there are no prefab files, so the blank fill gives each prefab its serialized
// fields; what a prefab carries beyond them (components the code finds by GetComponent, the inspector's event
// wiring) is set here, per component type, as the prefab would carry it.
using UnityEngine;
using UnityEngine.StandIn;

namespace Jallerio.Host
{
	public static class Prefabs
	{
		public static void Register()
		{
			Engine.RegisterPrefab<DefaultDialog>(d => ScaleTween(d.dialogBody, d));
			Engine.RegisterPrefab<DefaultDialogButton>(b => Button(b, "OnClickButton"));
		}

		/// <summary>The dialog's body scales in and out; the end of each play calls the dialog's ShowFinished.</summary>
		static void ScaleTween(GameObject body, MonoBehaviour dialog)
		{
			var tween = body.AddComponent<TweenScale>();
			tween.from = Vector3.zero;
			tween.to = Vector3.one;
			tween.duration = 0.2f;
			tween.enabled = false;
			tween.onFinished.Add(new EventDelegate(dialog, "ShowFinished"));
		}

		/// <summary>A collider and a UIButton whose click calls the method with the button.</summary>
		static void Button(MonoBehaviour target, string method)
		{
			target.gameObject.AddComponent<BoxCollider>();
			var button = target.gameObject.AddComponent<UIButton>();
			var click = new EventDelegate(target, method);
			click.parameters[0].obj = button;
			button.onClick.Add(click);
		}
	}
}
