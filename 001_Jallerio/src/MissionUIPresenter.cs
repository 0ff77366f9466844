using System;
using System.Collections.Generic;
using UniRx;
using UniRxExtensions;
using UnityEngine;

public sealed class MissionUIPresenter : MonoBehaviour
{
	public static bool TransitioningFromOtherScene = false;
	public MissionUI ui;
	// Unitテスト用のPresenter
	public MissionUIUnitTestPresenter unitTestPresenter;

	private static bool UnitTest {
		get {
#if XFU_TEST && (XFU_TEST_BEHAVIOR_MISSIONCONTENTTEST || XFU_TEST_BEHAVIOR_MANUAL)
			return true;
#else
			return false;
#endif
		}
	}

	private BehaviorSubject<List<Item>> dailyMissionsBehavior
		= new BehaviorSubject<List<Item>>(null);
	private BehaviorSubject<List<Item>> permanentMissionsBehavior
		= new BehaviorSubject<List<Item>>(null);

	private class ItemComparer : IComparer<Item>
	{
		public static readonly ItemComparer Default = new ItemComparer();

		public int Compare(Item first, Item second)
		{
			int order = second.Source.Status.CompareTo(first.Source.Status);
			if(order != 0) {
				return order;
			}

			return first.Source.Order.CompareTo(second.Source.Order);
		}
	}

	public enum ItemType
	{
		Unknown,
		Daily,
		Permanent,
		Limited
	}

	private sealed class Item
	{
		private readonly ObservableApis.FetchAchievementsResult.Item source;
		private MissionUI.Item uiItem;
		private readonly MissionUIPresenter.ItemType type;
		private readonly int order;

		public Item(ObservableApis.FetchAchievementsResult.Item source)
		{
			this.source = source;
			this.uiItem = ToUIItem(source);
			this.type = ToItemType(source.Type);
			this.order = source.Order;
		}

		public ObservableApis.FetchAchievementsResult.Item Source {
			get { return source; }
		}

		public MissionUI.Item UIItem {
			get { return uiItem; }
			set { uiItem = value; }
		}

		public MissionUIPresenter.ItemType Type {
			get { return type; }
		}

		public int Order {
			get { return order; }
		}

		private static MissionUI.Item ToUIItem(ObservableApis.FetchAchievementsResult.Item source)
		{
			return new MissionUI.Item {
				RewardName = source.RewardName,
				RewardCount = source.RewardCount,
				Name = Localization.Format(source.Name, source.MaxProgress),
				CurrentProgress = source.CurrentProgress,
				MaxProgress = source.MaxProgress,
				RewardState = StatusToItemRewardState(source.Status),
			};
		}

		private static MissionUI.ItemRewardState StatusToItemRewardState(int status)
		{
			switch(status) {
				case 0:
					return MissionUI.ItemRewardState.NotReceivable;
				case 1:
					return MissionUI.ItemRewardState.Receivable;
				case 2:
					return MissionUI.ItemRewardState.AlreadyReceived;
				default:
					return MissionUI.ItemRewardState.Unknown;
			}
		}

		private static ItemType ToItemType(int type)
		{
			switch(type) {
				case 2:
					return ItemType.Daily;
				case 3:
					return ItemType.Limited;
				default:
					return ItemType.Permanent;
			}
		}
	}

	private class CountDownTimerObservable : IObservable<TimeSpan>
	{
		private readonly TimeSpan from;
		private readonly System.Func<DateTimeOffset> currentTime;

		public CountDownTimerObservable(TimeSpan from, System.Func<DateTimeOffset> currentTime)
		{
			this.from = from;
			this.currentTime = currentTime;
		}

		public IDisposable Subscribe(IObserver<TimeSpan> observer)
		{
			// UnityのUpdateメッセージの送信量を節約するため、差分で考える
			var startTime = currentTime();
			return
				Observable.EveryUpdate()
				.Select(_ => this.from - (this.currentTime() - startTime))
				.DistinctUntilChanged(x => (int)x.TotalSeconds)
				.TakeWhile(x => x.Ticks > 0)
				.Concat(Observable.Return(TimeSpan.Zero))
				.Subscribe(observer);
		}
	}

	private static void ToItems(ObservableApis.FetchAchievementsResult result, out List<Item> dailyMissions, out List<Item> permanentMissions)
	{
		int initialCapacity = result.ItemCount();
		dailyMissions = new List<Item>(initialCapacity);
		permanentMissions = new List<Item>(initialCapacity);

		for(int i = 0; i < initialCapacity; i++) {
			var item = new Item(result.GetItem(i));
			if(item.Order < 100) {
				dailyMissions.Add(item);
			} else {
				permanentMissions.Add(item);
			}
		}
	}

	private void Start()
	{
		// Unitテスト時はUnitテスト用Presenterを使用する
		if(UnitTest) {
			unitTestPresenter.enabled = true;
			return;
		}
		ui.BackButtonClickAsObservable()
			.TakeUntilDestroy(gameObject)
			.Subscribe(_ => SceneHelper.LoadScene("MyPage", 0.3f));

		var dailyMissionTrigger = ui.TabClickAsObservable(MissionUI.Tab.DailyMissions).Merge();
		dailyMissionTrigger.Connect();

		var permanentMissionTrigger = ui.TabClickAsObservable(MissionUI.Tab.PermanentMissions).Merge();
		permanentMissionTrigger.Connect();

		dailyMissionTrigger
			.TakeUntilDestroy(gameObject)
			.Subscribe(_ => {
				ui.SelectTab(MissionUI.Tab.DailyMissions);
				ui.SelectPage(MissionUI.Page.DailyMissions);
			});

		permanentMissionTrigger
			.TakeUntilDestroy(gameObject)
			.Subscribe(_ => {
				ui.SelectTab(MissionUI.Tab.PermanentMissions);
				ui.SelectPage(MissionUI.Page.PermanentMissions);
			});

		UpdateItems(gameObject, ui.DailyMissionContainer, dailyMissionTrigger, dailyMissionsBehavior);
		UpdateItems(gameObject, ui.PermanentMissionContainer, permanentMissionTrigger, permanentMissionsBehavior);

		ui.DailyMissionContainer.TryClickAsObservable()
			.TakeUntilDestroy(gameObject)
			.Subscribe(index => OnTryClick(dailyMissionsBehavior.Value[index].Source.Name));

		ui.PermanentMissionContainer.TryClickAsObservable()
			.TakeUntilDestroy(gameObject)
			.Subscribe(index => OnTryClick(permanentMissionsBehavior.Value[index].Source.Name));

		ReceiveReward(gameObject, ui.DailyMissionContainer, dailyMissionsBehavior);
		ReceiveReward(gameObject, ui.PermanentMissionContainer, permanentMissionsBehavior);

		ObservableApis.FetchAchievements(SingletonMonoBehaviour<GameMaster>.Instance)
			.TakeUntilDestroy(gameObject)
			.Subscribe(result => {
				List<Item> dailyMissions;
				List<Item> permanentMissions;
				ToItems(result, out dailyMissions, out permanentMissions);

				dailyMissions.Sort(ItemComparer.Default);
				permanentMissions.Sort(ItemComparer.Default);

				dailyMissionsBehavior.OnNext(dailyMissions);
				permanentMissionsBehavior.OnNext(permanentMissions);
			});

		// NOTE: 次の日本時間午前5時までをカウントダウンする仕様
		DateTime now = DateTime.UtcNow + TimeSpan.FromHours(9d);
		DateTime limit = new DateTime(
			now.Year,
			now.Month,
			now.Day,
			0, 0, 0, 0) + TimeSpan.FromHours(now.Hour < 5 ? 5d : 24d + 5d);
		TimeSpan timeSpan = limit - now;
		new CountDownTimerObservable(timeSpan, () => DateTimeOffset.Now)
			.TakeUntilDestroy(gameObject)
			.Subscribe(x => ui.SetTime(x));

		dailyMissionTrigger.OnNext(Unit.Default);
	}

	private static void UpdateItems(GameObject host, MissionUI.PageItemContainer container, SubjectEx<Unit, Unit> clickSubject, BehaviorSubject<List<Item>> itemList)
	{
		clickSubject
			.Select(_ => itemList.TakeFirst(x => x != null))
			.Switch()
			.TakeUntilDestroy(host)
			.Subscribe(xs => {
				container.SetItemCount(xs.Count);
				for(int i = 0; i < xs.Count; i++) {
					container.SetItem(xs[i].UIItem, i);
				}
			});
	}

	private static void ReceiveReward(GameObject host, MissionUI.PageItemContainer container, BehaviorSubject<List<Item>> itemList)
	{
		container.ReceiveClickAsObservable()
			.Select(index =>
				ObservableApis.CompleteAchievement(SingletonMonoBehaviour<GameMaster>.Instance, itemList.Value[index].Source.Id)
				.CatchIgnore((ApiErrorException e) => { })
				.Select(_ => index)
			)
			.SwitchFirst()
			.TakeUntilDestroy(host)
			.Subscribe(index => {
				var item = itemList.Value[index];

				// ※意図的に取得成功をHTTPレスポンスで取得したものを信用していない。
				// サーバから実績報酬ゲット中に画面終了などのレスポンスON-OFFされた場合のアニメーションと合わせてサーバ正直者モデル脱却を考える。
				item.UIItem = ToAlreadyReceived(item.UIItem);
				container.SetItem(item.UIItem, index);
				GameMaster.Header.AddPresentCount(1);

				ShowCompleteDialog(item);
			});
	}

	private static MissionUI.Item ToAlreadyReceived(MissionUI.Item item)
	{
		item.RewardState = MissionUI.ItemRewardState.AlreadyReceived;
		return item;
	}

	private static void OnTryClick(string missionName)
	{
		switch(missionName) {
			case "achievement_like":
				SceneHelper.LoadScene("Select", 0.3f);
				break;
			case "achievement_movie":
				SceneHelper.LoadScene("MyPage", 0.3f);
				break;
			case "achievement_play":
				SceneHelper.LoadScene("Select", 0.3f);
				break;
			case "achievement_publish":
				SceneHelper.LoadScene("Main", 0.3f);
				break;

			case "achievement_coin":
				{
					// NOTE: ショップ画面を開いたとき、ショップ画面Controller側で
					// ゼニーを購入するレーンを開くように指定する
					ShopLogic.DefaultShopLineupEnum = ShopLogic.ShopLineupEnum.GameCurrency;
					SceneHelper.LoadScene("Shop", 0.3f);
					break;
				}

			default:
				Debug.LogWarning("Not supported mission name: " + missionName);
				break;
		}
	}

	private static void ShowCompleteDialog(Item item)
	{
		string title = Localization.Format("achievement_get", GetRewardDisplayName(item.Source.RewardName), item.Source.RewardCount);

		DefaultDialog.ShowDialogAsync(title, string.Empty, DialogButtons.OK)
			.Subscribe();
	}

	private static string GetRewardDisplayName(string rewardName)
	{
		if(Utilities.Jallerio.Common.GetItemCategoryID(rewardName) == PartsCategory.Gem) {
			return Localization.Get("Item_Name_8");
		}

		var parts = PartsManager.FindPartsFromCache(rewardName);
		if(parts != null) {
			return PartUtils.GetName(parts.key, parts.category);
		}

		return null;
	}
}
