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
			// MyPage: so far its takeover panel (the title's takeover button shows it) and the panels home opens
			Engine.RegisterScene("MyPage", () => { Logic<TakeoverPanel>(); HomePanels(); });
		}

		/// <summary>The first scene: GameMaster and DefaultUI (kept by initLogic) and the object carrying initLogic with its camera.</summary>
		static void InitGame()
		{
			Engine.Activate(Engine.NewSceneObject("GameMaster", typeof(GameMaster), typeof(SoundManager)));
			Engine.Activate(Engine.NewSceneObject("DefaultUI", typeof(DialogManager)));
			DefaultUIHeader();
			var logic = Engine.NewSceneObject("initLogic", typeof(Camera), typeof(initLogic));
			logic.GetComponent<initLogic>().WhiteCamera = logic.GetComponent<Camera>();
			Engine.Activate(logic);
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
			foreach (var type in new[] { typeof(Jallerio.Scripts.UI.Panel.NewMyPagePanel), typeof(CreatorRankingPanel), typeof(DailyBonusPanel) })
				Engine.Activate(Engine.NewSceneObject(type.Name, type));
		}
	}
}
