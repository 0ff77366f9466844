// Unity's part for the prefabs: there are no prefab files, so the blank fill gives each prefab its serialized
// fields; what a prefab carries beyond them (components the code finds by GetComponent, the inspector's event
// wiring) is set here, per component type, as the prefab would carry it.
using System.Linq;
using SimpleLocalize;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Jallerio.Host
{
	public static class Prefabs
	{
		public static void Register()
		{
			Engine.RegisterPrefab<DefaultDialog>(d => ScaleTween(d.dialogBody, d));
			Engine.RegisterPrefab<DefaultDialogButton>(b => Button(b, "OnClickButton"));
			Engine.RegisterPrefab<DialogAgeInput>(d =>
			{
				ScaleTween(d.dialogBody, d);
				d.dialogBody.AddComponent<UISprite>();
				foreach (var label in new[] { d.lblYear, d.lblMonth, d.lblDay }) Input(label, d, "ChangedValue");
			});
			Engine.RegisterPrefab<DialogShare>(d => ScaleTween(d.dialogBody, d));
			Engine.RegisterPrefab<WebViewPanel>(w =>
			{
				w.gameObject.AddComponent<UniWebView>();
				w.btnClose.onClick.Add(new EventDelegate(w, "OnClickWebClose"));
			});
			// one character (a SpriteStudio prefab) per Config.CharaName
			Engine.RegisterPrefab<VideoRewardDialog>(d => d.charas = Utilities.Jallerio.Config.CharaName
				.Select(name => Resources.Load<Script_SpriteStudio_Root>("Dialogs/VideoRewardDialog/" + name).gameObject).ToArray());
			Engine.RegisterPrefab<Shadow>(s =>
			{
				s.makimono.AddComponent<Rigidbody2D>();
				foreach (var sprite in new[] { s.makimono, s.nindo, s.nazuna }) sprite.AddComponent<SpriteRenderer>();
			});

			// the panels home opens: tabs and buttons wired as in the inspector, rows that are prefabs of their own
			Engine.RegisterPrefab<FollowFollowerPopUp>(p =>
			{
				p.gameObject.AddComponent<UIScrollView>();
				Object.Destroy(p.FollowSelectItemPrefab);
				p.FollowSelectItemPrefab = Resources.Load<GameObject>("Prefabs/MyPageFollowingSelectItem");
				p.FollowButton.onClick.Add(new EventDelegate(p, "SetFollow"));
				p.FollowerButton.onClick.Add(new EventDelegate(p, "SetFollower"));
			});
			Engine.RegisterPrefab<CreatorRankingPanel>(p =>
			{
				foreach (var name in new[] { "btnFollower", "btnTotalPlay" })
				{
					var go = new GameObject(name);
					go.transform.SetParent(p.transform, false);
					go.AddComponent<UISprite>();
					go.AddComponent<BoxCollider>();
					var button = go.AddComponent<UIButton>();
					button.onClick.Add(Call(p, "OnClickSwitch", button));
					p.btnSwitches.Add(button);
				}
			});
			Engine.RegisterPrefab<PresentItem>(i =>
			{
				i.imgItem.gameObject.AddComponent<UISprite>();
				i.btnGet.onClick.Add(new EventDelegate(i, "OnClickGet"));
			});
			Engine.RegisterPrefab<NoticePanel>(p => p.noticeDetailPanel.gameObject.SetActive(false));
			Engine.RegisterPrefab<DailyBonusPanel>(p =>
			{
				p.twPosMain.onFinished.Add(new EventDelegate(p, "OnFinishShowPanel"));
				for (int i = 0; i < 7; i++)
					p.imgStamps.Add(NGUITools.AddChild(p.gameObject, Resources.Load<GameObject>("Prefabs/DailyBonusItem")).GetComponent<DailyBonusItem>());
			});
			Engine.RegisterPrefab<DailyBonusItem>(d =>
			{
				d.imgStamp.AddComponent<UISprite>();
				d.imgStamp.AddComponent<TweenScale>().enabled = false;
				d.imgStamp.AddComponent<TweenAlpha>().enabled = false;
			});
			Engine.RegisterResource("Sellaza/Tutorial/Tutorial_Home", TutorialHome);
		}

		/// <summary>
		/// The home tutorial: the how-to carousel, the name input (its OK button sets the name, or shows the NG notice),
		/// then the greeting lines that say the name; its close registers the player (HomeTutorialEnd).
		/// </summary>
		static void TutorialHome(GameObject root)
		{
			var tutorial = root.AddComponent<TutorialPrefab>();
			var carousel = Part<TutorialCarousel>(root, "Carousel", true);
			carousel.bodyKeys = new[] { "tutorial_home_1", "tutorial_home_2", "tutorial_home_3" };
			carousel.pigmonFaces = new[] { 'a', 'b', 'c' };
			carousel.dots = carousel.bodyKeys.Select(_ => Part<Image>(carousel.gameObject, "Dot", true)).ToArray();
			var name = Part<NameInput>(root, "Name", false);
			name.prefab = tutorial;
			Part<Button>(name.gameObject, "OK", true).onClick.AddPersistentListener(name, "NameSet", false);
			var message = Part<TutorialMessage>(root, "Message", false);
			message.parent = tutorial;
			message.prefab = new[] { Line(message, "Hello_a", "tutorial_home_hello_{name}", true), Line(message, "Start_b", "tutorial_home_start", false) };
			message.prefab[0].AddComponent<NameView>();
			Part<Button>(message.gameObject, "Next", true).onClick.AddPersistentListener(message, "Next");
			tutorial.prefab = new[] { carousel.gameObject, name.gameObject, message.gameObject };
			Engine.Activate(root);
		}

		static GameObject Line(Component page, string name, string key, bool active)
		{
			var line = Part<LocalizedText>(page.gameObject, name, active);
			line.key = key;
			return line.gameObject;
		}

		/// <summary>A part of a prefab, carrying a T.</summary>
		static T Part<T>(GameObject parent, string name, bool active) where T : Component
		{
			var go = Engine.NewSceneObject(name, typeof(T));
			go.transform.SetParent(parent.transform, false);
			go.SetActive(active);
			return go.GetComponent<T>();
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

		/// <summary>A UIInput typing into the label, whose change calls the method with the input.</summary>
		static void Input(UILabel label, MonoBehaviour target, string method)
		{
			var input = label.gameObject.AddComponent<UIInput>();
			input.label = label;
			input.onChange.Add(Call(target, method, input));
		}

		/// <summary>A collider and a UIButton whose click calls the method with the button.</summary>
		static void Button(MonoBehaviour target, string method)
		{
			target.gameObject.AddComponent<BoxCollider>();
			var button = target.gameObject.AddComponent<UIButton>();
			button.onClick.Add(Call(target, method, button));
		}

		static EventDelegate Call(MonoBehaviour target, string method, Object argument)
		{
			var call = new EventDelegate(target, method);
			call.parameters[0].obj = argument;
			return call;
		}
	}
}
