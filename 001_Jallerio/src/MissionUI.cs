/*
 * Drives the mission screen: two tabs and two pages switched through selectors, a countdown label,
 * and one PageItemContainer per page. Each container grows or shrinks its page's grid of
 * MissionItemUI rows and fills the rows from Item values. Every row's try and receive clicks are
 * mapped to the row's index and fed into subjects shared by that page's container, so callers
 * subscribe once per page. The selectors and containers are built in Start and are null before it
 * runs.
 */
using System;
using UnityEngine;
using UniRx;

public sealed class MissionUI : MonoBehaviour
{
    /// <summary>
    /// Values double as selector indexes: DailyMissions is 0 and PermanentMissions 1, matching the
    /// argument order used in Start. Page follows the same scheme.
    /// </summary>
    public enum Tab
    {
        None = -1,
        DailyMissions,
        PermanentMissions,
    }

    public enum Page
    {
        None = -1,
        DailyMissions,
        PermanentMissions,
    }

    public enum ItemRewardState
    {
        Unknown = 0,
        NotReceivable,
        Receivable,
        AlreadyReceived,
    }

    [Serializable]
    public struct Item
    {
        public string Name;
        public string RewardName;
        public int RewardCount;
        public int CurrentProgress;
        public int MaxProgress;
        public ItemRewardState RewardState;
    }

    public MissionItemUI    itemPrefab;

    public UIButton         backButton;
    public UIButton         dailyMissionsTab;
    public UIButton         permanentMissionsTab;

    public UILabel          timeLabel;
    
    public GameObject       dailyMissionPage;
    public GameObject       permanentMissionPage;

    private BinaryObjectSelector<UIButton> tabSelector;
    private BinaryObjectSelector<GameObject> pageSelector;

    private PageItemContainer dailyMissionContainer;
    private PageItemContainer permanentMissionContainer;

    public PageItemContainer DailyMissionContainer
    {
        get { return dailyMissionContainer; }
    }

    public PageItemContainer PermanentMissionContainer
    {
        get { return permanentMissionContainer; }
    }

    public IObservable<UniRx.Unit> BackButtonClickAsObservable()
    {
        return backButton.onClick.AsObservable();
    }

    public IObservable<UniRx.Unit> TabClickAsObservable(Tab tab)
    {
        return tabSelector[(int)tab].onClick.AsObservable();
    }

    public void SelectTab(Tab tab)
    {
        tabSelector.Select((int)tab);
    }

    public void SelectPage(Page page)
    {
        pageSelector.Select((int)page);
    }

    public void SetTime(TimeSpan time)
    {
        // TotalHours is truncated, so spans over a day keep counting hours. For example, 26 h 5
        // min 3 s formats with 26, 5 and 3.
        timeLabel.text = Localization.Format("mission_time_format", (int)time.TotalHours, time.Minutes, time.Seconds);
    }

    private static void SetItemCount(GameObject host, MissionItemUI itemPrefab, GameObject page, Subject<int> tryClick, Subject<int> receiveClick, int count)
    {
        var grid = page.GetComponentInChildren<UIGrid>();

        // The factory runs only for rows that must be added. Each new row's clicks are replaced by
        // its index and multicast into the page's shared subjects.
        GridUtils.AddOrRemoveChildren(grid, count, index =>
        {
            var missionItem = Instantiate(itemPrefab);

            // TakeUntilDestroy ends the stream when the MissionUI object is destroyed, and that
            // completion passes on to the shared subject. AddTo disposes the connection when the
            // row itself is destroyed.
            missionItem.TryButtonClickAsObservable()
                .Select(_ => index)
                .TakeUntilDestroy(host)
                .Multicast(tryClick)
                .Connect()
                .AddTo(missionItem.gameObject);

            missionItem.ReceiveButtonClickAsObservable()
                .Select(_ => index)
                .TakeUntilDestroy(host)
                .Multicast(receiveClick)
                .Connect()
                .AddTo(missionItem.gameObject);

            return missionItem.gameObject;
        });

        var scrollView = page.GetComponentInChildren<UIScrollView>();
        // Resetting after the grid changes keeps the position and scrollbars in step with the new
        // row count.
        scrollView.ResetPosition();
        scrollView.UpdatePosition();
        scrollView.UpdateScrollbars();
    }

    private static void SetItem(GameObject page, Item item, int index)
    {
        var grid = page.GetComponentInChildren<UIGrid>();
        // Rows are found by position in the grid's child list, so index must be below the count
        // last passed to SetItemCount.
        var itemUI = grid.GetChildList()[index].GetComponent<MissionItemUI>();

        itemUI.SetRewardIcon(GetRewardIconSprite(item.RewardName));
        itemUI.SetRewardCount(item.RewardCount);
        itemUI.SetBody(item.Name);
        itemUI.SetProgress(item.CurrentProgress, item.MaxProgress);
        itemUI.SetDisplayButton(ItemRewardStateToButton(item.RewardState));
    }

    private static Sprite GetRewardIconSprite(string rewardName)
    {
        if (IsCoin(rewardName))
        {
            return Resources.Load<Sprite>("Icons/coin");
        }
        else
        {
            return Resources.Load<Sprite>("PartsMasterImage/" + rewardName);
        }
    }

    private static bool IsCoin(string rewardName)
    {
        // Without a GameMaster instance, the check falls back to comparing the name with a fixed
        // key. Otherwise, item category 8 marks a coin.
        if (SingletonMonoBehaviour<GameMaster>.Instance)
        {
            return Utilities.Jallerio.Common.GetItemCategoryID(rewardName) == "8";
        }
        else
        {
            return rewardName == "42";
        }
    }

    private static MissionItemUI.Button ItemRewardStateToButton(ItemRewardState state)
    {
        switch (state)
        {
            case ItemRewardState.NotReceivable:  return MissionItemUI.Button.Try;
            case ItemRewardState.Receivable:     return MissionItemUI.Button.Receive;
            case ItemRewardState.AlreadyReceived:return MissionItemUI.Button.Received;
            // Unknown, or any unlisted state, throws instead of choosing a button.
            default: throw new InvalidOperationException();
        }
    }

    private void Start()
    {
        // The selected tab's button is disabled and the other enabled, so only the unselected tab
        // is clickable. Only the selected page is active.
        tabSelector = new BinaryObjectSelector<UIButton>((button, x) => ButtonUtils.SetButtonEnabled(button, !x), dailyMissionsTab, permanentMissionsTab);
        pageSelector = new BinaryObjectSelector<GameObject>((go, x) => go.SetActive(x), dailyMissionPage, permanentMissionPage);

        dailyMissionContainer = new PageItemContainer(this, dailyMissionPage);
        permanentMissionContainer = new PageItemContainer(this, permanentMissionPage);
    }

    public sealed class PageItemContainer : IDisposable
    {
        private readonly MissionUI ui;
        private readonly GameObject page;
        private readonly Subject<int> tryClick;
        private readonly Subject<int> receiveClick;

        /// <summary>
        /// Guards Dispose so that later calls return without touching the already disposed
        /// subjects.
        /// </summary>
        private bool disposed;


        public PageItemContainer(MissionUI ui, GameObject page)
        {
            this.ui = ui;
            this.page = page;
            this.tryClick = new Subject<int>();
            this.receiveClick = new Subject<int>();
        }

        public IObservable<int> TryClickAsObservable()
        {
            return tryClick;
        }

        public IObservable<int> ReceiveClickAsObservable()
        {
            return receiveClick;
        }

        public void SetItemCount(int count)
        {
            // The MissionUI object is passed as the host whose destruction ends every row's click
            // streams.
            MissionUI.SetItemCount(ui.gameObject, ui.itemPrefab, page, tryClick, receiveClick, count);
        }

        public void SetItem(Item item, int index)
        {
            MissionUI.SetItem(page, item, index);
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            disposed = true;

            tryClick.Dispose();
            receiveClick.Dispose();
        }
    }
}
