// Unity's part of the start: the scenes are not written, so each scene is built here as the engine would
// load it, one root object named after the scene's logic class, carrying it.
using UnityEngine;
using UnityEngine.StandIn;

namespace Jallerio.Host
{
	public static class Scenes
	{
		public static void Register()
		{
			Prefabs.Register();
			Engine.RegisterScene("initGame", InitGame);
			Engine.RegisterScene("Splash", () => Logic<SplashLogic>());
			// MyPage: so far its takeover panel (the title's takeover button shows it), the options panel and the panels
			// home opens
			Engine.RegisterScene("MyPage", () => { Logic<TakeoverPanel>(); Logic<OptionsSettingPanel>(); HomePanels(); });
		}

		/// <summary>The first scene: GameMaster and DefaultUI (kept by initLogic) and the object carrying initLogic with its camera.</summary>
		static void InitGame()
		{
			Engine.Activate(Engine.NewSceneObject("GameMaster", typeof(GameMaster), typeof(SoundManager)));
			Engine.Activate(Engine.NewSceneObject("DefaultUI", typeof(DialogManager)));
			var logic = Engine.NewSceneObject("initLogic", typeof(Camera), typeof(initLogic));
			logic.GetComponent<initLogic>().WhiteCamera = logic.GetComponent<Camera>();
			Engine.Activate(logic);

			// Remote Config and Adbrix ride on the kept GameMaster, so they live from the start on
			var gameMaster = GameObject.Find("GameMaster");
			gameMaster.AddComponent<RemoteConfig>();
			gameMaster.AddComponent<AdbrixManager>();
			// DefaultUI is the dialogs' UI root (layer 18), with the camera that web views take their size from
			var ui = GameObject.Find("DefaultUI");
			ui.layer = 18;
			ui.AddComponent<UIRoot>();
			var uiCamera = Engine.NewSceneObject("Camera", typeof(Camera), typeof(UICamera));
			uiCamera.tag = "DefaultUICamera";
			uiCamera.transform.SetParent(ui.transform, false);
			Engine.Activate(uiCamera);
			DefaultUIHeader();
		}

		static T Logic<T>() where T : MonoBehaviour
		{
			return Engine.Activate(Engine.NewSceneObject(typeof(T).Name, typeof(T))).GetComponent<T>();
		}

		/// <summary>DefaultUI's header, as much of it as is in the build (the present box and the notice badge).</summary>
		static void DefaultUIHeader()
		{
			var header = Engine.NewSceneObject("Header", typeof(Header));
			header.transform.SetParent(GameObject.Find("DefaultUI").transform, false);
			Engine.Activate(header);
		}

		/// <summary>The panels home opens: profile, notices, creator ranking and the daily bonus card.</summary>
		static void HomePanels()
		{
			foreach (var type in new[] { typeof(Jallerio.Scripts.UI.Panel.NewMyPagePanel), typeof(NoticePanel), typeof(CreatorRankingPanel), typeof(DailyBonusPanel) })
				Engine.Activate(Engine.NewSceneObject(type.Name, type));
		}
	}
}
