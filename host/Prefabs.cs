// Unity's part for the prefabs: there are no prefab files, so the blank fill gives each prefab its serialized
// fields; what a prefab carries beyond them (components the code finds by GetComponent, the inspector's event
// wiring) is set here, per component type, as the prefab would carry it.
using System.Linq;
using System.Reflection;
using SimpleLocalize;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Jallerio.Host.Scenes;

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
				p.gameObject.AddComponent<MyPageWorldListPanel>();
				Object.Destroy(p.PublicStagePopUpPrefab.gameObject);
				p.PublicStagePopUpPrefab = Resources.Load<PublicStagePopUp>("Prefabs/PublicStagePopUp");
				p.FollowButton.onClick.Add(new EventDelegate(p, "SetFollow"));
				p.FollowerButton.onClick.Add(new EventDelegate(p, "SetFollower"));
			});
			Engine.RegisterPrefab<MyPageFollowingSelectItem>(i => i.gameObject.AddComponent<BoxCollider>());
			Engine.RegisterPrefab<PublicStagePopUp>(p => p.WorldDetailPanelPrefab = WorldList(p, p.WorldDetailPanelPrefab));
			Engine.RegisterPrefab<BeginHistoryPopUp>(p => p.WorldDetailPanelPrefab = WorldList(p, p.WorldDetailPanelPrefab));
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

			// stage parts (named after their class, e.g. Parts/GoalAnimation) and what sits under them (a boss's WarpChecker):
			// the collider their code expects (Part), unless a registration below says more
			foreach (var type in typeof(GimmickBase).Assembly.GetTypes().Where(t => !t.IsAbstract && typeof(MonoBehaviour).IsAssignableFrom(t)
				&& (typeof(GimmickBase).IsAssignableFrom(t) || Handles(t, "OnTrigger") || Handles(t, "OnCollision"))))
				Engine.RegisterPrefab(type, Part);
			// stage gimmicks: the colliders the engine reports contacts on (triggers where the part is passed
			// through), and on the blocks that are ridden, the trigger their riders' feet touch
			Engine.RegisterPrefab<JumpBlock>(j => { Collider(j.gameObject, true); Held(j.ssPartsRoot); });
			Engine.RegisterPrefab<JellyBlock>(j => { Part(j); Held(j.ssPartsRoot); j.canFootCollision = j.canHeadCollision = j.canBodyCollision = true; });
			Engine.RegisterPrefab<JumpBlockX>(j => { Part(j); Held(j.ssPartsRoot); });
			Engine.RegisterPrefab<LaunchBlock>(l => { Held(l.ssPartsRoot); l.launchPref.AddComponent<Rigidbody2D>(); });
			Engine.RegisterPrefab<OldLaunchBlock>(l => { Part(l); l.launchPref.AddComponent<Rigidbody2D>(); });
			Engine.RegisterPrefab<OneSideBlock>(o => { Part(o); Held(o.ssPartsRoot); });
			Engine.RegisterPrefab<MoveBlock>(m => Ridden<MoveBlockChild>(m));
			Engine.RegisterPrefab<LittleFallBlock>(l => Ridden<LittleFallBlockChild>(l));
			Engine.RegisterPrefab<ChangeCoinGimmick>(g => { g.collider = Collider(g.gameObject, true); Held(g.ssPartsRoot); });
			Engine.RegisterPrefab<ChangeCoinBlock>(b => Collider(b.gameObject, false));
			Engine.RegisterPrefab<ProperaTub>(p => { Part(p); p.gameObject.AddComponent<Rigidbody2D>(); Collider(Child(p.gameObject, "checker", typeof(ProperaTubFire)), true); });
			Engine.RegisterPrefab<NigeNeko>(n => { Part(n); n.gameObject.AddComponent<Rigidbody2D>(); });
			Engine.RegisterPrefab<KoumeiBlock>(k => k.collider = Collider(k.gameObject, false));
			Engine.RegisterPrefab<BreakableBlock>(b => { Part(b); b.tag = "SpecialBlock"; });
			Engine.RegisterPrefab<MoveDamageBlock>(m => { Collider(m.collider, true); m.collider.tag = "Damage"; });
			Engine.RegisterPrefab<AppearSword>(s => s.col.tag = "Damage");
			// items: the kind the player's body acts on
			Engine.RegisterPrefab<MigawariItem>(m => { Part(m); m.itemTag = ItemTag.Dummy; });
			Engine.RegisterPrefab<ChangeItem>(c => { Part(c); c.itemTag = ItemTag.Change; });
			Engine.RegisterPrefab<DictionarySwordBlockAnimator>(Part);
			// the stick and the bar react to their moving child, whose trigger hands its contacts on to them
			Engine.RegisterPrefab<ZzztStick>(z => ChildTrigger(z.rotateObject));
			Engine.RegisterPrefab<ExtrudedBar>(b => ChildTrigger(b.moveObject));
			// scene effects and decorations wake on a touch of their own trigger
			Engine.RegisterPrefab<Disco>(d => d.collider = Collider(d.gameObject, true));
			Engine.RegisterPrefab<Earthquake>(e => e.collider = Collider(e.gameObject, true));
			Engine.RegisterPrefab<DrunkCamera>(d => Collider(d.gameObject, true));
			Engine.RegisterPrefab<SearchLight>(l => { l.appearCollider = Collider(l.gameObject, true); Collider(l.gameObject, true); });
			Engine.RegisterPrefab<Decorations.WakeUpAnimator>(w => { w.collider = Collider(w.gameObject, true); w.wakeUpAnimations.Add(0); });

			Engine.RegisterPrefab<ClickParts>(PaletteButton);

			// enemies (stage parts named after their class, e.g. Parts/WallkingSmallEnemy) and their attacks
			foreach (var type in typeof(EnemyBase).Assembly.GetTypes().Where(t => !t.IsAbstract && typeof(Component).IsAssignableFrom(t)))
			{
				if (typeof(EnemyBase).IsAssignableFrom(type)) Engine.RegisterPrefab(type, c => Enemy((EnemyBase)c));
				else if (typeof(EnemyAttackBase).IsAssignableFrom(type) || typeof(NoDamageAttack).IsAssignableFrom(type) || type == typeof(Arrow))
					Engine.RegisterPrefab(type, Attack);
			}

			// the world rows of the lists (play button, drag scrolling) and the world detail panel with its two video buttons
			Engine.RegisterPrefab<WorldSelectItem>(i =>
			{
				i.gameObject.AddComponent<UIDragScrollView>();
				PlayButton(i);
			});
			Engine.RegisterPrefab<Jallerio.Remake.StageSelect.Official.OfficialSelectItem>(PlayButton);
			Engine.RegisterPrefab<WorldDetailPanel>(p =>
			{
				p.gameObject.AddComponent<UIPanel>();
				p.gameObject.AddComponent<Jallerio.Remake.UI.UiChanger>();
				foreach (var type in new[] { VideoRewardType.Zanki, VideoRewardType.Favarite })
				{
					var video = Child(p.gameObject, type + "VideoButton", typeof(BoxCollider), typeof(WorldDetailPanelVideoButton), typeof(UIEventTrigger));
					video.GetComponent<WorldDetailPanelVideoButton>().type = type;
					video.GetComponent<WorldDetailPanelVideoButton>().button = video.GetComponent<UIEventTrigger>();
				}
			});

			// the book's panels: their parts under the root they show and hide (hidden at first); the girl's voice
			// buttons are named by their number and call OnClickVoice with themselves
			Engine.RegisterPrefab<BookCommonItemPanel>(p => UnderRoot(p, p.root));
			Engine.RegisterPrefab<BookGirlItemDetailPanel>(p => UnderRoot(p, p.root));
			Engine.RegisterPrefab<BookGirlItemPanel>(p =>
			{
				var voices = new[] { p.voiceButton1, p.voiceButton2, p.voiceButton3, p.voiceButton4, p.voiceButton5 };
				for (int i = 0; i < voices.Length; i++)
				{
					voices[i].name = (i + 1).ToString();
					voices[i].onClick.Add(Call(p, "OnClickVoice", voices[i].gameObject));
				}
				UnderRoot(p, p.root);
			});

			// the banner is a button; the dots are copies of their own prefab
			Engine.RegisterPrefab<Jallerio.Remake.UI.NewsBanner>(b =>
			{
				b.bannerTexture.gameObject.AddComponent<BoxCollider>();
				b.bannerTexture.gameObject.AddComponent<UIButton>();
				Object.Destroy(b.dotPrefab.gameObject);
				b.dotPrefab = Resources.Load<Jallerio.Remake.UI.NewsBannerDot>("Prefabs/NewsBannerDot");
			});
			Engine.RegisterResource("Sellaza/Tutorial/Tutorial_Home", TutorialHome);
			// the shop's stamina panel: its buttons' captions; a gem pack row is a button that buys it
			Engine.RegisterPrefab<Jallerio.Remake.UI.StaminaPanel>(p =>
			{
				foreach (var button in new[] { p.videoButton, p.coinButton }) Child(button.gameObject, "Label", typeof(UILabel));
			});
			Engine.RegisterPrefab<PaymentItem>(i =>
			{
				i.gameObject.AddComponent<BoxCollider>();
				i.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(i, "PaymentGem"));
			});
		}

		/// <summary>
		/// The home tutorial: the how-to carousel, the name input (its OK button sets the name, or shows the NG notice),
		/// then the greeting lines that say the name; its close registers the player (HomeTutorialEnd).
		/// </summary>
		static void TutorialHome(GameObject root)
		{
			var tutorial = root.AddComponent<TutorialPrefab>();
			var carousel = Child(root, "Carousel", typeof(TutorialCarousel)).GetComponent<TutorialCarousel>();
			carousel.bodyKeys = new[] { "tutorial_home_1", "tutorial_home_2", "tutorial_home_3" };
			carousel.pigmonFaces = new[] { 'a', 'b', 'c' };
			carousel.dots = carousel.bodyKeys.Select(_ => Child(carousel.gameObject, "Dot", typeof(Image)).GetComponent<Image>()).ToArray();
			var name = Child(root, "Name", typeof(NameInput)).GetComponent<NameInput>();
			name.prefab = tutorial;
			Child(name.gameObject, "OK", typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(name, "NameSet", false);
			var message = Child(root, "Message", typeof(TutorialMessage)).GetComponent<TutorialMessage>();
			message.parent = tutorial;
			message.prefab = new[] { Line(message, "Hello_a", "tutorial_home_hello_{name}"), Line(message, "Start_b", "tutorial_home_start") };
			message.prefab[0].AddComponent<NameView>();
			Child(message.gameObject, "Next", typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(message, "Next");
			tutorial.prefab = new[] { carousel.gameObject, name.gameObject, message.gameObject };
			foreach (var later in new[] { name.gameObject, message.gameObject, message.prefab[1] }) later.SetActive(false);
			root.AddComponent<HomeTutorialEnd>().prefab = tutorial;
			Engine.Activate(root);
		}

		static GameObject Line(Component page, string name, string key)
		{
			var line = Child(page.gameObject, name, typeof(LocalizedText));
			line.GetComponent<LocalizedText>().key = key;
			return line;
		}

		static void PlayButton(MonoBehaviour item)
		{
			Child(item.gameObject, "PlayButton", typeof(BoxCollider), typeof(UIButton)).GetComponent<UIButton>().onClick.Add(new EventDelegate(item, "OnClickPlayButton"));
		}

		/// <summary>A part's SpriteStudio root sits under a holder of its own, which the part hides while out of range.</summary>
		static void Held(Component root)
		{
			root.transform.SetParent(Child(root.transform.parent.gameObject, "Holder").transform, false);
		}

		static BoxCollider2D Collider(GameObject go, bool trigger)
		{
			var collider = go.AddComponent<BoxCollider2D>();
			collider.isTrigger = trigger;
			return collider;
		}

		/// <summary>
		/// A part's own collider where it has none: solid where its class handles OnCollision*2D or nothing (a block that
		/// others meet), a trigger where it handles OnTrigger*2D, and an item's, tagged Item, that the player's body picks up.
		/// </summary>
		static void Part(Component part)
		{
			var go = part.gameObject;
			if (go.GetComponent<Collider2D>() != null) return;
			bool trigger = Handles(part.GetType(), "OnTrigger") || part is ItemBase;
			if (!trigger || Handles(part.GetType(), "OnCollision")) Collider(go, false);
			if (trigger) Collider(go, true);
			if (part is ItemBase) go.tag = "Item";
		}

		/// <summary>Whether the class or a game class it derives from has a method for the message (e.g. OnTrigger: OnTriggerEnter2D, Stay or Exit).</summary>
		static bool Handles(System.Type type, string message)
		{
			for (var t = type; t != typeof(MonoBehaviour); t = t.BaseType)
				if (t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(m => m.Name.StartsWith(message) && m.Name.EndsWith("2D"))) return true;
			return false;
		}

		/// <summary>A trigger on the part's child, whose contacts ChildColliderFire hands on to the part's Redirected~.</summary>
		static void ChildTrigger(GameObject child)
		{
			child.AddComponent<ChildColliderFire>();
			Collider(child, true);
		}

		/// <summary>A solid block with a child trigger T on its top.</summary>
		static void Ridden<T>(Component block) where T : SpecialBlockTriger
		{
			Collider(block.gameObject, false);
			Collider(Child(block.gameObject, "Top", typeof(T)), true);
		}

		/// <summary>The stage editor's palette button: a button whose click picks the part (or turns the eraser on and off).</summary>
		public static void PaletteButton(ClickParts parts)
		{
			if (parts.GetComponent<UIButton>() != null) return;
			parts.gameObject.AddComponent<BoxCollider>();
			parts.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(parts, "OnClickParts"));
		}

		/// <summary>What each enemy fires: its prefab field and the attack that prefab carries.</summary>
		static readonly (string type, string field, string attack)[] Weapons =
		{
			("Tobiyumibushi", "weaponObject", "Arrow"), ("Yuminabe", "weaponObject", "Arrow"), ("Teponabe", "weaponObject", "NabeWater"),
			("Mizugame", "weaponObject", "MizugameWater"), ("Habatakidori", "weaponObject", "NoDamageAttack"), ("Kaenneko", "weaponPref", "Flame"),
			("Zandorias", "weaponPref", "Flame"), ("ThrowingAttackEnemy", "weaponPref", "FireBall"), ("Hanabineko", "weaponPref", "Fireworks"),
			("BossJumping", "attackObject", "PowerWave"), ("BossWarp", "attackObject", "Laser"), ("ExplosionEnemy", "bombEffectPref", "EnemyExplosion"),
			("Awagani", "bubbleObject", "Bubble"),
		};

		/// <summary>
		/// An enemy: a solid body tagged Enemy (EnemyBoss for the bosses) with its rigidbody, the trigger body (EnemyBody,
		/// which walls turn) and the head a stomp lands on (FootCollision) under it, the SpriteStudio root under a holder
		/// of its own (hidden with the holder off screen), a ghost's sprite, the colliders a diving boss turns off, and the
		/// prefab of what it fires.
		/// </summary>
		static void Enemy(EnemyBase enemy)
		{
			var go = enemy.gameObject;
			go.tag = enemy.GetType().Name.StartsWith("Boss") ? "EnemyBoss" : "Enemy";
			if (go.GetComponent<Rigidbody2D>() == null) go.AddComponent<Rigidbody2D>().fixedAngle = true;
			Collider(go, false);
			var body = enemy.GetComponentInChildren<EnemyBody>(true)?.gameObject ?? Child(go, "Body", typeof(EnemyBody));
			body.tag = "EnemyBody";
			if (body.GetComponent<Collider2D>() == null) Collider(body, true);
			Collider(Child(go, "Head", typeof(FootCollision)), true);
			if (enemy.ssPartsRoot.transform.parent == go.transform) Held(enemy.ssPartsRoot);
			if (enemy is TrackingEnemy) Child(go, "Ghost", typeof(SpriteRenderer));
			if (enemy is BossDive dive) dive.collider = go.GetComponentsInChildren<BoxCollider2D>(true);
			foreach (var (type, field, attack) in Weapons.Where(w => w.type == enemy.GetType().Name))
			{
				var info = enemy.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				Object.Destroy((Object)info.GetValue(enemy));
				info.SetValue(enemy, Resources.Load<GameObject>("Enemies/" + attack));
			}
		}

		/// <summary>An attack: a trigger that moves by its rigidbody (only an arrow falls), tagged as the player's body takes it, breaking where its own body meets a wall or the player.</summary>
		static void Attack(Component attack)
		{
			var body = attack.gameObject.AddComponent<Rigidbody2D>();
			body.gravityScale = attack is Arrow ? 1f : 0f;
			Collider(attack.gameObject, true);
			attack.gameObject.tag = attack is NoDamageAttack ? "NoDamageAttack" : "EnemyAttack";
			if (attack is EnemyAttackBase a)
			{
				Object.Destroy(a.attackBody.gameObject);
				a.attackBody = attack.gameObject.AddComponent<EnemyAttackBody>();
			}
		}

		/// <summary>A user's world list: its panel, the rows (prefabs) in a scroll view, and the world detail panel's prefab in place of the blank.</summary>
		static GameObject WorldList(Component popup, GameObject blank)
		{
			Object.Destroy(blank);
			popup.gameObject.AddComponent<UIPanel>();
			var list = popup.gameObject.AddComponent<MyPageWorldListPanel>();
			list.gridContents = Child(Child(popup.gameObject, "ScrollView", typeof(UIScrollView)), "Grid", typeof(UIGrid)).GetComponent<UIGrid>();
			list.worldSelectItemPref = Resources.Load<GameObject>("Prefabs/WorldSelectItem");
			return Resources.Load<GameObject>("Prefabs/WorldDetailPanel");
		}

		static void UnderRoot(Component panel, GameObject root)
		{
			foreach (var child in panel.transform.Cast<Transform>().Where(t => t != root.transform).ToList()) child.SetParent(root.transform, false);
			root.SetActive(false);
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

		internal static EventDelegate Call(MonoBehaviour target, string method, Object argument)
		{
			var call = new EventDelegate(target, method);
			call.parameters[0].obj = argument;
			return call;
		}
	}
}
