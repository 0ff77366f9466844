// Unity's part of the start: the scenes are not written, so each scene is built here as the engine would
// load it, one root object named after the scene's logic class, carrying it.
using System.Linq;
using System.Reflection;
using Assets.Scripts.Common;
using Jallerio.Remake.StageSelect;
using Jallerio.Remake.UI;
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
			Engine.RegisterScene("MyPage", () => { MyPage(); Options(); HomePanels(); });
			Engine.RegisterScene("Level", Level);
			Engine.RegisterScene("WorldClear", WorldClear);
			Engine.RegisterScene("Select", Select);
			Engine.RegisterScene("Main", MainScene);
			Engine.RegisterScene("StageEdit", StageEdit);
			Engine.RegisterScene("Book", Book);
			Engine.RegisterScene("Mission", Mission);
			Engine.RegisterScene("Shop", Shop);
		}

		/// <summary>The first scene: GameMaster (with GameManager, which keeps the run's lives, coins and times across stages) and DefaultUI (kept by initLogic), and the object carrying initLogic with its camera.</summary>
		static void InitGame()
		{
			Engine.Activate(Engine.NewSceneObject("GameMaster", typeof(GameMaster), typeof(SoundManager), typeof(GameManager)));
			Engine.Activate(Engine.NewSceneObject("DefaultUI", typeof(DialogManager)));
			var logic = Engine.NewSceneObject("initLogic", typeof(Camera), typeof(initLogic));
			logic.GetComponent<initLogic>().WhiteCamera = logic.GetComponent<Camera>();
			Engine.Activate(logic);

			// Remote Config and Adbrix ride on the kept GameMaster, so they live from the start on
			var gameMaster = GameObject.Find("GameMaster");
			gameMaster.AddComponent<RemoteConfig>();
			gameMaster.AddComponent<AdbrixManager>();
			// the parts' manager (what the debug panel's "release all parts" finds) rides on it too
			gameMaster.AddComponent<PartsManager>();
			// DefaultUI is the dialogs' UI root (layer 18), with the camera that web views take their size from
			var ui = GameObject.Find("DefaultUI");
			ui.layer = 18;
			ui.AddComponent<UIRoot>();
			var uiCamera = Engine.NewSceneObject("DefaultUICamera", typeof(Camera), typeof(UICamera));
			uiCamera.tag = "DefaultUICamera";
			uiCamera.transform.SetParent(ui.transform, false);
			Engine.Activate(uiCamera);
			DefaultUIHeader();
		}

		/// <summary>
		/// The stage: the cameras and the background, the walls, the stage container (built by MapGenerator), the
		/// player with its body, attack, sensors and nine characters, the on-screen controls, and StageLogic with
		/// the loading panel (skin buttons), the status header, the result panels, the boss warning and the black
		/// screen of a character change. GameManager stays on GameMaster from initGame.
		/// </summary>
		static void Level()
		{
			Part<Coin>(DefaultPartsKey.Coin);
			Part<Goal>(DefaultPartsKey.Goal);
			EnemyStage();
			OneSidePart("OneSide");

			var camera = Engine.NewSceneObject("Main Camera", typeof(Camera), typeof(TrackingCamera));
			camera.tag = "MainCamera";
			Engine.Activate(camera);
			var sky = Engine.NewSceneObject("SkyBoxCamera", typeof(Camera), typeof(Skybox));
			sky.tag = "SkyBoxCamera";
			sky.GetComponent<Skybox>().material = new Material();
			Engine.Activate(sky);
			Engine.Activate(Engine.NewSceneObject("StageMaterial", typeof(StageMaterial)));
			Engine.Activate(Engine.NewSceneObject("FrontView"));
			Engine.Activate(Engine.NewSceneObject("GameWallLeft", typeof(BoxCollider2D)));
			foreach (var name in new[] { "BossWall", "BossWall2" })
			{
				var wall = Engine.NewSceneObject(name, typeof(BoxCollider2D));
				wall.GetComponent<BoxCollider2D>().enabled = false;
				Engine.Activate(wall);
			}
			var map = Engine.NewSceneObject("MapGenerator", typeof(MapGenerator));
			map.GetComponent<MapGenerator>().stageContainer = Engine.Activate(Engine.NewSceneObject("StageContainer"));
			var controls = Controls();
			Engine.Activate(Player(controls.GetComponent<InputController>()));
			Engine.Activate(controls);
			// the parts find the player as they wake, as in a loaded scene
			Engine.Activate(map);

			var logic = Engine.NewSceneObject("StageLogic", typeof(StageLogic));
			var stage = logic.GetComponent<StageLogic>();
			var loading = Child(logic, "LoadingPanel", typeof(StageLoading));
			stage.loadingPanel = loading.GetComponent<StageLoading>();
			stage.loadingPanel.worldDetailPanel = Child(loading, "WorldDetailPanel", typeof(WorldDetailPanel));
			var skins = new[] { "Skin1", "Skin2", "Skin3" }.Select(name => Child(loading, name, typeof(UIEventTrigger), typeof(BoxCollider), typeof(UISprite))).ToArray();
			foreach (var skin in skins) Child(skin, "Price", typeof(UILabel));
			stage.attackButton = skins[0].GetComponent<UIEventTrigger>();
			stage.dashButton = skins[1].GetComponent<UIEventTrigger>();
			stage.jumpButton = skins[2].GetComponent<UIEventTrigger>();
			stage.textures = skins.Select(skin => Child(skin, "Texture", typeof(UITexture)).GetComponent<UITexture>()).ToArray();
			stage.favarite = Child(Child(loading, "Favorite", typeof(UIEventTrigger), typeof(BoxCollider), typeof(UISprite)), "Texture", typeof(UITexture)).GetComponent<UITexture>();
			var header = Child(logic, "StatusHeader", typeof(GameStatusHeader)).GetComponent<GameStatusHeader>();
			header.lifes = new[] { "Life1", "Life2", "Life3" }.Select(name => Child(header.gameObject, name, typeof(UISprite)).GetComponent<UISprite>()).ToArray();
			header.lblTime = Child(Child(header.gameObject, "Timer", typeof(UISprite)), "Time", typeof(UILabel)).GetComponent<UILabel>();
			stage.statusHeader = header;
			var result = Child(logic, "ResultPanels", typeof(GameResultPanels)).GetComponent<GameResultPanels>();
			result.failurePanel = Child(result.gameObject, "FailurePanel", typeof(StageFailurePanel)).GetComponent<StageFailurePanel>();
			result.failurePanel.gameObject.SetActive(false);
			result.statusPanel = Child(result.gameObject, "StatusPanel");
			result.statusPanel.SetActive(false);
			stage.resultPanel = result;
			stage.bossWarningPanel = Child(logic, "BossWarning", typeof(BossWarning)).GetComponent<BossWarning>();
			stage.bossWarningPanel.gameObject.SetActive(false);
			stage.Black = Child(logic, "Black", typeof(UISprite), typeof(TweenAlpha));
			stage.Black.SetActive(false);
			Engine.Activate(logic);
		}

		/// <summary>
		/// What enemies meet in the stage: the plain block part as a solid wall on the Ground layer (walkers turn at
		/// walls, shots break on them), and the views that bubbles, tears and the sea snake's attack are drawn in.
		/// </summary>
		static void EnemyStage()
		{
			Engine.Activate(Engine.NewSceneObject("LevelView"));
			Engine.Activate(Engine.NewSceneObject("BGView", typeof(Script_SpriteStudio_ManagerDraw)));
			var block = Resources.Load<GameObject>("Parts/" + DefaultPartsKey.Block);
			if (block.GetComponent<Collider2D>() != null) return;
			block.AddComponent<BoxCollider2D>();
			block.tag = "Wall";
			block.layer = LayerMask.NameToLayer("Ground");
		}

		/// <summary>The player: body (with its foot), attack with its three weapons, ground and front sensors, and the nine characters, each under its own holder.</summary>
		static GameObject Player(InputController controls)
		{
			var player = Engine.NewSceneObject("Player", typeof(Rigidbody2D), typeof(CapsuleCollider2D), typeof(PlayerControl));
			player.tag = "Player";
			var control = player.GetComponent<PlayerControl>();
			control.rigid = player.GetComponent<Rigidbody2D>();
			control.isUseTimeCount = true;
			control.inputController = controls;
			var body = Child(player, "Body", typeof(CapsuleCollider2D), typeof(PlayerBody));
			body.tag = "PlayerBody";
			control.playerBody = body.GetComponent<PlayerBody>();
			control.playerBody.bodyCollider = body.GetComponent<CapsuleCollider2D>();
			control.playerFoot = Child(body, "Foot", typeof(CircleCollider2D));
			control.playerFoot.tag = "PlayerFoot";
			control.playerBody.footCollider = control.playerFoot.GetComponent<CircleCollider2D>();
			control.playerBody.footCollider.isTrigger = true;
			control.playerAttack = Child(player, "Attack", typeof(PlayerAttack)).GetComponent<PlayerAttack>();
			control.playerAttack.weapons = new[] { "Zetton", "Zangeki", "Shuriken" }.Select(Weapon).ToList();
			control.playerGround = Child(player, "Ground", typeof(CircleCollider2D), typeof(PlayerGround)).GetComponent<PlayerGround>();
			control.playerFront = Child(player, "Front", typeof(BoxCollider2D), typeof(PlayerFront)).GetComponent<PlayerFront>();
			control.playerGround.GetComponent<Collider2D>().isTrigger = control.playerFront.GetComponent<Collider2D>().isTrigger = true;
			foreach (var field in new[] { "Agira", "Pigumon", "Mikulas", "Redking", "Eleking", "Gomora", "Windum", "Zetton", "Zandurius" })
				typeof(PlayerControl).GetField(field).SetValue(control, Child(Child(player, field), "Root", typeof(Script_SpriteStudio_Root)).GetComponent<Script_SpriteStudio_Root>());
			control.ssPartsRoot = control.Agira;
			control.dashEffectPref = Resources.Load<GameObject>("Effects/DashEffect");
			if (control.dashEffectPref.GetComponentInChildren<ParticleSystem>(true) == null)
				new GameObject("Particle", typeof(ParticleSystem)).transform.SetParent(control.dashEffectPref.transform, false);
			return player;
		}

		static GameObject Weapon(string name)
		{
			var weapon = Resources.Load<GameObject>("PlayItem/" + name);
			if (weapon.GetComponent<Rigidbody2D>() == null) weapon.AddComponent<Rigidbody2D>().gravityScale = 0f;
			if (weapon.GetComponent<Collider2D>() == null) weapon.AddComponent<BoxCollider2D>().isTrigger = true;
			weapon.tag = "PlayerAttack";
			return weapon;
		}

		/// <summary>The on-screen controls: left, right, attack and jump buttons.</summary>
		static GameObject Controls()
		{
			var go = Engine.NewSceneObject("InputController", typeof(InputController));
			foreach (var field in new[] { "leftButton", "rightButton", "attackButton", "jumpButton" })
				typeof(InputController).GetField(field).SetValue(go.GetComponent<InputController>(), Child(go, field, typeof(UIButton), typeof(UIEventTrigger), typeof(BoxCollider), typeof(UISprite)));
			return go;
		}

		/// <summary>The stage part prefab Parts/key carries T, with a trigger collider, as the project's prefab would.</summary>
		static void Part<T>(string key) where T : Component
		{
			var prefab = Resources.Load<GameObject>("Parts/" + key);
			if (prefab.GetComponent<T>() != null) return;
			prefab.AddComponent<T>();
			prefab.AddComponent<BoxCollider2D>().isTrigger = true;
		}

		/// <summary>The one-sided block's part Parts/key: the block, a trigger, is a child at the part's origin (it moves its part when touched).</summary>
		static void OneSidePart(string key)
		{
			var prefab = Resources.Load<GameObject>("Parts/" + key);
			if (prefab.transform.childCount > 0) return;
			var block = Resources.Load<OneSideBlock>("Parts/" + key + "/OneSideBlock");
			block.transform.SetParent(prefab.transform, false);
		}

		internal static GameObject Child(GameObject parent, string name, params System.Type[] components)
		{
			var go = Engine.NewSceneObject(name, components);
			go.transform.SetParent(parent.transform, false);
			go.SetActive(true);
			return go;
		}

		static T Logic<T>() where T : MonoBehaviour
		{
			return Engine.Activate(Engine.NewSceneObject(typeof(T).Name, typeof(T))).GetComponent<T>();
		}

		/// <summary>
		/// Title and home: the characters (HomeKaburinManager, whose video-ad part starts first) on their walking
		/// spots; MyPageLogic with the start panel (a tap on it starts; takeover, offline and help buttons; the hidden
		/// takeover panel with its done and close buttons), the menu buttons, the news banner and the scene's UI root (layer 5) with its camera.
		/// </summary>
		static void MyPage()
		{
			var ads = Engine.NewSceneObject("HomeVideoAdManager", typeof(HomeVideoAdManager));
			var home = Engine.NewSceneObject("HomeKaburinManager", typeof(HomeKaburinManager));
			var kaburin = home.GetComponent<HomeKaburinManager>();
			kaburin.homeVideoAdManager = ads.GetComponent<HomeVideoAdManager>();
			var spots = Child(home, "CharacterPositions");
			kaburin.characterPositions = Enumerable.Range(0, 15).Select(i => Child(spots, "Position" + i).transform).ToArray();
			for (int i = 0; i < 15; i++) kaburin.characterPositions[i].localPosition = new Vector3(-560 + 80 * i, -300 + 10 * (i % 5), 0);
			kaburin.characterPrefabs = Utilities.Jallerio.Config.CharaName.Select(name => Resources.Load<Script_SpriteStudio_Root>("Home/" + name).gameObject).ToArray();

			var go = Engine.NewSceneObject("MyPageLogic", typeof(MyPageLogic));
			var logic = go.GetComponent<MyPageLogic>();
			logic.startPanel = Child(go, "startPanel", typeof(BoxCollider), typeof(UIButton));
			Click(logic.startPanel, logic, "OnClickStart");
			logic.btnTakeover = Click(Child(logic.startPanel, "btnTakeover", typeof(BoxCollider), typeof(UIButton)), logic, "OnClickTakeover");
			Click(Child(logic.startPanel, "btnOffline", typeof(BoxCollider), typeof(UIButton)), logic, "OnClickOfflineMode");
			Click(Child(logic.startPanel, "btnHelp", typeof(BoxCollider), typeof(UIButton)), logic, "OnClickHelpButton");
			logic.panelTakeover = Child(logic.startPanel, "TakeoverPanel", typeof(TakeoverPanel)).GetComponent<TakeoverPanel>();
			logic.panelTakeover.btnDone = Click(Child(logic.panelTakeover.gameObject, "btnDone", typeof(BoxCollider), typeof(UIButton)), logic.panelTakeover, "OnClickDone");
			Click(Child(logic.panelTakeover.gameObject, "btnClose", typeof(BoxCollider), typeof(UIButton)), logic.panelTakeover, "OnClickDismiss");
			logic.panelTakeover.gameObject.SetActive(false);
			var menu = Child(go, "Menu");
			foreach (var method in new[] { "OnClickPlayTitle", "OnClickEditTitle", "OnClickShop", "OnClickDictionary", "OnClickMissions", "OnClickMyPage", "OnClickGatya", "OnClickReview" })
				Click(Child(menu, method.Substring(7), typeof(BoxCollider), typeof(UIButton)), logic, method);
			logic.UIRoot = Child(go, "UIRoot", typeof(UIRoot));
			logic.UIRoot.layer = 5;
			Child(logic.UIRoot, "MyPageUICamera", typeof(Camera), typeof(UICamera));
			logic.DailyBonusPanelPref = Resources.Load<DailyBonusPanel>("Prefabs/DailyBonusPanel");
			Engine.Activate(ads);
			Engine.Activate(home);
			Engine.Activate(go);
		}

		static UIButton Click(GameObject button, MonoBehaviour target, string method)
		{
			var b = button.GetComponent<UIButton>();
			b.onClick.Add(new EventDelegate(target, method));
			return b;
		}

		/// <summary>
		/// DefaultUI's header: coins, the stamina icons (a lit and an unlit one per point), the refill countdown, the
		/// present badge holding its count, the notice badge and the panels it opens.
		/// </summary>
		static void DefaultUIHeader()
		{
			var go = Engine.NewSceneObject("Header", typeof(Header));
			go.transform.SetParent(GameObject.Find("DefaultUI").transform, false);
			var header = go.GetComponent<Header>();
			header.lblPresentCount = Child(Child(go, "PresentBadge", typeof(UISprite)), "lblPresentCount", typeof(UILabel)).GetComponent<UILabel>();
			header.staminaUI = Child(go, "Stamina", typeof(HeaderStaminaUI)).GetComponent<HeaderStaminaUI>();
			header.staminaUI.activeIconGrid = Icons(header.staminaUI.gameObject, "Active");
			header.staminaUI.inactiveIconGrid = Icons(header.staminaUI.gameObject, "Inactive");
			Engine.Activate(go);
		}

		static Transform Icons(GameObject parent, string name)
		{
			var grid = Child(parent, name, typeof(UIGrid));
			for (int i = 0; i < Utilities.Jallerio.Config.MaxStamina; i++) Child(grid, "Icon", typeof(UISprite));
			return grid.transform;
		}

		/// <summary>The options panel: the volume sliders, and a button per choice of the controller's range and size and of push notices (off, on), each telling the panel which it is.</summary>
		static void Options()
		{
			var panel = Logic<OptionsSettingPanel>();
			panel.sliderBGM.onChange.Add(new EventDelegate(panel, "OnValueChangeBGM"));
			panel.sliderSE.onChange.Add(new EventDelegate(panel, "OnValueChangeSE"));
			foreach (var (grid, names, method) in new[] { (panel.gridRange, System.Enum.GetNames(typeof(DataConst.KeyControllerRange)), "OnClickRange"),
				(panel.gridSize, System.Enum.GetNames(typeof(DataConst.KeyControllerSize)), "OnClickSize"), (panel.gridPush, new[] { "Off", "On" }, "OnClickPush") })
				foreach (var name in names)
				{
					var button = Button(grid.gameObject, name);
					button.onClick.Add(Prefabs.Call(panel, method, button.transform));
				}
		}

		/// <summary>The panels home opens: profile, notices, creator ranking and a user's play history.</summary>
		static void HomePanels()
		{
			foreach (var type in new[] { typeof(Jallerio.Scripts.UI.Panel.NewMyPagePanel), typeof(NoticePanel), typeof(CreatorRankingPanel), typeof(BeginHistoryPopUp) })
				Engine.Activate(Engine.NewSceneObject(type.Name, type));
		}

		/// <summary>
		/// The world's result: the result UI (world name, the "stage clear" message, the clear panel with the
		/// times and the first play, best time and first clear badges, the coin count, the portrait and the
		/// kanban's video button, the like bubble, the footer with return, and the creator's like, report, follow,
		/// share and movie buttons), hidden until the logic shows it; and the offline panel.
		/// </summary>
		static void WorldClear()
		{
			var go = Engine.NewSceneObject("WorldClearLogic", typeof(WorldClearLogic));
			var logic = go.GetComponent<WorldClearLogic>();
			var ui = logic.UIParent = Child(go, "UIParent");
			logic.lblWorldName = Child(ui, "WorldName", typeof(UILabel)).GetComponent<UILabel>();
			logic.stageClearMsg = Hidden(ui, "StageClearMsg", typeof(UISprite)).GetComponent<UISprite>();
			var panel = Hidden(ui, "ClearPanel", typeof(UISprite));
			logic.clearPanel = panel.GetComponent<UISprite>();
			logic.StageLabel = Child(panel, "StageName", typeof(UILabel)).GetComponent<UILabel>();
			logic.lblClearTime = Child(panel, "ClearTime", typeof(UILabel)).GetComponent<UILabel>();
			logic.lblBestTime = Child(panel, "BestTime", typeof(UILabel)).GetComponent<UILabel>();
			logic.firstPlay = Badge(panel, "FirstPlay", out logic.globalFirstPlayLabel);
			logic.bestTime = Badge(panel, "NewRecord", out logic.bestTimeLabel);
			logic.firstClear = Badge(panel, "FirstClear", out logic.localFirstPlayLabel);
			var reward = logic.clearRewardPanel = Hidden(ui, "ClearRewardPanel");
			var count = Child(reward, "CoinCount", typeof(UILabel), typeof(NumberLabelTweener)).GetComponent<NumberLabelTweener>();
			count.label = count.GetComponent<UILabel>();
			logic.lblCoinCount = count;
			logic.gridDropItems = Child(reward, "DropItems", typeof(UIGrid)).GetComponent<UIGrid>();
			logic.btnClearOpen = Button(reward, "ClearOpen", logic, "OnClickOpening").gameObject;
			logic.character = Hidden(ui, "Character", typeof(UI2DSprite)).GetComponent<UI2DSprite>();
			logic.charaSprites = Utilities.Jallerio.Config.CharaName.Select(name => new Sprite { name = name }).ToArray();
			var kanban = Hidden(ui, "Kanban", typeof(UISprite), typeof(WorldClearKanbanKaburin)).GetComponent<WorldClearKanbanKaburin>();
			kanban.button = Child(kanban.gameObject, "VideoButton", typeof(UISprite), typeof(BoxCollider), typeof(UIButton)).GetComponent<UIButton>();
			kanban.text = Child(kanban.gameObject, "Text", typeof(UILabel)).GetComponent<UILabel>();
			logic.kanbanKaburin = kanban;
			logic.likeGlobe = Hidden(ui, "LikeGlobe", typeof(UISprite));
			var footer = logic.footer = Hidden(ui, "Footer", typeof(UISprite));
			logic.btnReturn = Button(footer, "Return", logic, "OnClickReturn", true);
			logic.btnReturn.GetComponent<Collider>().enabled = false;
			var follow = logic.userFollowFrame = Hidden(ui, "UserFollow");
			logic.lblCreaterName = Child(follow, "CreatorName", typeof(UILabel)).GetComponent<UILabel>();
			logic.imgIcon = Child(follow, "Icon", typeof(UISprite)).GetComponent<UISprite>();
			logic.texIcon = Child(follow, "IconTexture", typeof(UITexture)).GetComponent<UITexture>();
			logic.btnLike = Button(follow, "Like", logic, "OnClickLike");
			logic.lblFollow = Child(follow, "LikeCount", typeof(UILabel)).GetComponent<UILabel>();
			logic.btnBad = Button(follow, "Bad", logic, "OnClickBad");
			logic.btnFollow = Button(follow, "Follow", logic, "OnClickFollow", true);
			logic.btnShare = Button(follow, "Share", logic, "OnClickShare");
			logic.btnMovie = Button(follow, "Movie", logic, "OnClickMovie");
			logic.Offline = Hidden(go, "Offline");
			logic.lblTitle = Child(Hidden(logic.Offline, "Title"), "Label", typeof(UILabel)).GetComponent<UILabel>();
			logic.lblOfflineTitle = Child(Hidden(logic.Offline, "OfflineTitle"), "Label", typeof(UILabel)).GetComponent<UILabel>();
			ui.SetActive(false);
			Engine.Activate(go);
		}

		static GameObject Hidden(GameObject parent, string name, params System.Type[] components)
		{
			var go = Child(parent, name, components);
			go.SetActive(false);
			return go;
		}

		/// <summary>A result badge, hidden until shown: its flash and its coins.</summary>
		static GameObject Badge(GameObject parent, string name, out UILabel coins)
		{
			var badge = Hidden(parent, name);
			Child(badge, "Flash", typeof(UISprite));
			coins = Child(badge, "Coins", typeof(UILabel)).GetComponent<UILabel>();
			return badge;
		}

		/// <summary>A labelled button whose click calls the logic's method (with the button where the method takes it).</summary>
		static UIButton Button(GameObject parent, string name, MonoBehaviour target, string method, bool withButton = false)
		{
			var button = Button(parent, name);
			button.onClick.Add(withButton ? Prefabs.Call(target, method, button) : new EventDelegate(target, method));
			return button;
		}

		/// <summary>
		/// The stage select: the official and user tabs, the sort and search buttons, the ID search input, the result
		/// list (rows as prefabs, 30 a page as the scroll bar reaches the end) and the search dialog, hidden until the
		/// search button shows it.
		/// </summary>
		static void Select()
		{
			var go = Engine.NewSceneObject("SearchManagement", typeof(SearchManagement));
			var select = go.GetComponent<SearchManagement>();
			foreach (var name in new[] { "userTab", "officialTab", "searchButton", "newButton", "likeButton", "recommendedButton", "idSearchButton", "backButton" })
				Set(select, name, Button(go, name));
			var input = Child(go, "IdSearchInput", typeof(UILabel), typeof(UIInput));
			select.idsearchLabel = input.GetComponent<UILabel>();
			input.GetComponent<UIInput>().label = select.idsearchLabel;
			select.offlineLogo = Child(go, "OfflineLogo");
			select.offlineLogo.SetActive(false);

			var list = Child(go, "ScrollView", typeof(UIScrollView), typeof(SearchScrollView), typeof(DataScroller));
			select.scrollView = list.GetComponent<SearchScrollView>();
			select.scrollView.scrollView = list.GetComponent<UIScrollView>();
			select.scrollView.dataScroller = list.GetComponent<DataScroller>();
			select.scrollView.grid = Child(list, "Grid", typeof(UIGrid)).GetComponent<UIGrid>();
			select.scrollView.scrollBar = Child(go, "ScrollBar", typeof(UIScrollBar)).GetComponent<UIScrollBar>();
			select.scrollView.scrollBar.onChange.Add(new EventDelegate(list.GetComponent<DataScroller>(), "OnChangeScrollEvent"));
			select.scrollView.officialItemPrefab = Resources.Load<GameObject>("Prefabs/OfficialSelectItem");
			select.scrollView.userItemPrefab = Resources.Load<GameObject>("Prefabs/WorldSelectItem");

			var dialog = Child(go, "SearchDialog", typeof(UiChanger), typeof(SearchDialog));
			Set(dialog.GetComponent<UiChanger>(), "_defaultHide", true);
			select.searchDialog = dialog.GetComponent<SearchDialog>();
			select.searchDialog.uiChanger = dialog.GetComponent<UiChanger>();
			foreach (var name in new[] { "newButton", "likeButton", "recommendedButton", "randomButton", "creatorButton", "favoriteButton", "historyButton", "followButton", "followerButton" })
				Set(select.searchDialog, name, Button(dialog, name));
			select.searchButton.onClick.Add(new EventDelegate(select.searchDialog.uiChanger, "Show"));
			Engine.Activate(go);
		}

		/// <summary>A button (sprite, collider) with its label, which shows its name.</summary>
		static UIButton Button(GameObject parent, string name)
		{
			var button = Child(parent, name, typeof(UIButton), typeof(BoxCollider), typeof(UISprite));
			Child(button, "Label", typeof(UILabel)).GetComponent<UILabel>().text = name;
			return button.GetComponent<UIButton>();
		}

		/// <summary>Main: the list of the player's worlds, a row per world and the add row, each from its prefab.</summary>
		static void MainScene()
		{
			var go = Engine.NewSceneObject("MainLogic", typeof(MainLogic));
			var logic = go.GetComponent<MainLogic>();
			logic.grid = Child(go, "Grid", typeof(UIGrid)).GetComponent<UIGrid>();
			logic.worldEditItemPrefab = Resources.Load<GameObject>("Prefabs/WorldEditItem");
			logic.worldEditAddItemPrefab = Resources.Load<GameObject>("Prefabs/WorldEditAddItem");
			Engine.Activate(go);
		}

		/// <summary>
		/// StageEdit: the stage layer (built by MapGenerator) and the frame layer, the camera with its limits (left and
		/// bottom where MovingMap starts, right and top from the map), the touch plane (EditItem), and "Logic" with the
		/// palette (a frame that guards touches, the eraser first), the selected part, the trash, the start marker, the
		/// time label and the time picker (kept off screen until shown).
		/// </summary>
		static void StageEdit()
		{
			var map = Engine.NewSceneObject("MapGenerator", typeof(MapGenerator));
			map.GetComponent<MapGenerator>().stageContainer = Engine.Activate(Engine.NewSceneObject("StageContainer"));
			Engine.Activate(map);
			var camera = Engine.NewSceneObject("Main Camera", typeof(Camera), typeof(StageEditCamera));
			camera.tag = "MainCamera";
			var editCamera = camera.GetComponent<StageEditCamera>();
			editCamera.mapGenerator = map.GetComponent<MapGenerator>();
			editCamera.Left = Engine.Activate(Engine.NewSceneObject("Left")).transform;
			editCamera.Left.position = new Vector3(10.7f, 0f, 0f);
			editCamera.Bottom = Engine.Activate(Engine.NewSceneObject("Bottom")).transform;
			editCamera.Bottom.position = new Vector3(0f, 3.95f, 0f);
			editCamera.Right = Engine.Activate(Engine.NewSceneObject("Right")).transform;
			editCamera.Top = Engine.Activate(Engine.NewSceneObject("Top")).transform;
			Engine.Activate(camera);

			var go = Engine.NewSceneObject("Logic", typeof(StageEditLogic));
			var logic = go.GetComponent<StageEditLogic>();
			logic.mapGenerator = map.GetComponent<MapGenerator>();
			logic.frameContainer = Engine.Activate(Engine.NewSceneObject("FrameContainer"));
			logic.editCamera = editCamera;
			var palette = Child(go, "Palette", typeof(UIParts), typeof(BoxCollider));
			logic.eraserParts = Child(palette, "Eraser", typeof(ClickParts)).GetComponent<ClickParts>();
			logic.eraserParts.partsKey = DefaultPartsKey.Eraser;
			Prefabs.PaletteButton(logic.eraserParts);
			logic.deleteButton = logic.eraserParts.GetComponent<UIButton>();
			logic.partsGrid = Child(palette, "Grid", typeof(UIGrid)).GetComponent<UIGrid>();
			logic.partsPrefab = Resources.Load<GameObject>("Prefabs/ClickParts");
			var time = Child(go, "TimePanel", typeof(TimePanel)).GetComponent<TimePanel>();
			time.logic = logic;
			time.transform.position = new Vector3(0f, 10000f, 0f);
			logic.timePanel = time;
			var touch = Engine.NewSceneObject("EditItem", typeof(BoxCollider), typeof(EditItem));
			var editItem = touch.GetComponent<EditItem>();
			editItem.logic = logic;
			editItem.editCamera = editCamera;
			editItem.trash = Child(go, "Trash", typeof(Trash), typeof(BoxCollider)).GetComponent<Trash>();
			Engine.Activate(go);
			Engine.Activate(touch);
		}

		/// <summary>
		/// The book: BookUI with the four tabs' pages, each a scroll view holding the grid of BookItemUI cells, and the
		/// item panels.
		/// </summary>
		static void Book()
		{
			var ui = Engine.NewSceneObject("BookUI", typeof(BookUI)).GetComponent<BookUI>();
			ui.itemPrefab = Resources.Load<BookItemUI>("Prefabs/BookItemUI");
			ui.girlPage = Page(ui, "girlPage");
			ui.enemyPage = Page(ui, "enemyPage");
			ui.gimmickPage = Page(ui, "gimmickPage");
			ui.decorationPage = Page(ui, "decorationPage");
			Presenter(ui, typeof(BookUIPresenter), typeof(BookUIUnitTestPresenter));
		}

		/// <summary>The missions: MissionUI with the daily and permanent pages of MissionItemUI rows.</summary>
		static void Mission()
		{
			var ui = Engine.NewSceneObject("MissionUI", typeof(MissionUI)).GetComponent<MissionUI>();
			ui.itemPrefab = Resources.Load<MissionItemUI>("Prefabs/MissionItemUI");
			ui.dailyMissionPage = Page(ui, "dailyMissionPage");
			ui.permanentMissionPage = Page(ui, "permanentMissionPage");
			Presenter(ui, typeof(MissionUIPresenter), typeof(MissionUIUnitTestPresenter));
		}

		/// <summary>The scene's root: the presenter, holding the view (made first, so it starts first), and the unit test presenter, off.</summary>
		static void Presenter(Component ui, System.Type presenter, System.Type unitTest)
		{
			var logic = Engine.NewSceneObject(presenter.Name, presenter, unitTest);
			ui.transform.SetParent(logic.transform, false);
			ui.gameObject.SetActive(true);
			var test = (MonoBehaviour)logic.GetComponent(unitTest);
			test.enabled = false;
			unitTest.GetField("ui").SetValue(test, ui);
			presenter.GetField("ui").SetValue(logic.GetComponent(presenter), ui);
			presenter.GetField("unitTestPresenter").SetValue(logic.GetComponent(presenter), test);
			Engine.Activate(logic);
		}

		/// <summary>A page of rows: a scroll view holding the grid.</summary>
		static GameObject Page(Component ui, string name)
		{
			var page = Child(ui.gameObject, name);
			Child(Child(page, "ScrollView", typeof(UIScrollView)), "Grid", typeof(UIGrid));
			return page;
		}

		/// <summary>
		/// The shop: ShopLogic switches between its lineups, the gem packs (a grid it fills with PaymentItem rows) and
		/// what coins buy (a top panel, the stamina and the stage slot panels, switched by their own manager); its
		/// tabs, back button and the top panel's buttons call its handlers; the legal notice's button opens its page.
		/// </summary>
		static void Shop()
		{
			var logic = Engine.NewSceneObject("ShopLogic", typeof(ShopLogic), typeof(UiChangeManager));
			var money = Child(logic, "MoneyPanel", typeof(UiChanger));
			var coins = Child(logic, "GameCurrencyPanel", typeof(UiChanger), typeof(UiChangeManager));
			var top = Child(coins, "TopPanel", typeof(UiChanger));
			var stamina = Child(coins, "StaminaPanel", typeof(StaminaPanel)).GetComponent<StaminaPanel>();
			var stage = Child(coins, "StagePanel", typeof(StagePanel)).GetComponent<StagePanel>();
			UiChangeManager lineup = logic.GetComponent<UiChangeManager>(), main = coins.GetComponent<UiChangeManager>();
			Set(lineup, "_uiList", new[] { money, coins }.Select(p => p.GetComponent<UiChanger>()).ToList());
			Set(main, "_uiList", new[] { top, stamina.gameObject, stage.gameObject }.Select(p => p.GetComponent<UiChanger>()).ToList());
			var shop = logic.GetComponent<ShopLogic>();
			foreach (var (field, value) in new (string, Object)[] { ("lineupPanel", lineup), ("moneyPanel", money.GetComponent<UiChanger>()),
				("gameCurrencyPanel", coins.GetComponent<UiChanger>()), ("mainPanel", main), ("topPanel", top.GetComponent<UiChanger>()), ("staminaPanel", stamina), ("stagePanel", stage),
				("paymentGrid", Child(money, "Grid", typeof(UIGrid)).GetComponent<UIGrid>()), ("paymentItemPrefab", Resources.Load<PaymentItem>("Prefabs/PaymentItem")) })
				Set(shop, field, value);
			stamina._mainPanel = main;
			stamina._topPanel = top.GetComponent<UiChanger>();
			foreach (var (field, value) in new (string, Object)[] { ("_mainPanel", main), ("_topPanel", top.GetComponent<UiChanger>()), ("_changeManager", lineup), ("_moneyChanger", money.GetComponent<UiChanger>()) })
				Set(stage, field, value);
			foreach (var (parent, name) in new[] { (logic, "Money"), (logic, "GameCurrency"), (logic, "Back"), (top, "Stamina"), (top, "Stage") })
				Click(Child(parent, "btn" + name, typeof(UIButton), typeof(BoxCollider)), shop, "OnClick" + name);
			var tokusho = Child(logic, "TokushoButton", typeof(UIButton), typeof(BoxCollider), typeof(TokushoButton)).GetComponent<TokushoButton>();
			tokusho.button = tokusho.GetComponent<UIButton>();
			Engine.Activate(logic);
		}

		static void Set(Object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
		}
	}
}
