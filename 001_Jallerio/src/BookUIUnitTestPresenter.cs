/*
 * Drives a BookUI from item arrays set in the inspector. It fills the four page containers,
 * switches tab and page on tab clicks, and opens the enemy or girl detail panel when an item is
 * clicked. Start first builds a connected click stream for each tab, so it can subscribe to them
 * and also push the first tab's click itself at the end to show the first page. Subscriptions made
 * in Start end when this GameObject is destroyed. Panel subscriptions made on each item click end
 * at the next item click in the same container.
 */
using System;
using UnityEngine;
using UniRx;

public sealed class BookUIUnitTestPresenter : MonoBehaviour
{
    [Serializable]
    public sealed class GirlItem
    {
        public BookUI.Item UIItem;
        public string Name;
        public string Description;
        public bool Favorited;
    }

    [Serializable]
    public sealed class CommonItem
    {
        public BookUI.Item UIItem;
        public string Name;
        public string Description;
    }

    public BookUI ui;
    public GirlItem[] girlItems;
    public CommonItem[] enemyItems;
    public CommonItem[] gimmickItems;
    public CommonItem[] decorationItems;

    void Start()
    {
        // タブをタップしたときのストリームを生成
        var tabClickStreams = new UniRxExtensions.SubjectEx<Unit, Unit>[4];
        for (int i = 0; i < tabClickStreams.Length; i++)
        {
            // Each entry is connected as soon as it is made, and is used twice: as a source for
            // the tab handlers below and as a sink that receives OnNext at the end of Start.
            var subject = UniRxExtensions.SubjectEx.Merge(ui.TabClickAsObservable((BookUI.Tab)i));
            tabClickStreams[i] = subject;
            subject.Connect();
        }
        // Only UIItem goes into a container, while Name, Description and Favorited stay in these
        // arrays. Slot i in a container matches element i of its array, so the index from
        // ItemClickAsObservable maps straight back into girlItems or enemyItems.
        SetItems(ui.GirlContainer, Array.ConvertAll(girlItems, x => x.UIItem));
        SetItems(ui.EnemyContainer, Array.ConvertAll(enemyItems, x => x.UIItem));
        SetItems(ui.GimmickContainer, Array.ConvertAll(gimmickItems, x => x.UIItem));
        SetItems(ui.DecorationContainer, Array.ConvertAll(decorationItems, x => x.UIItem));
        // ESC か 図鑑を閉じる ボタンをタップしたら図鑑を閉じる
        ui.CloseClickAsObservable()
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ => {
                ui.GetComponent<UIPanel>().enabled = false;
            });
        // 図鑑の特定タブをタップしたらそのタブを表示
        for (var i = 0; i < 4; i++)
        {
            // The tab, the stream and the page are copied into loop-local variables because the
            // lambda would otherwise capture the single shared i, which is 4 by the time a click
            // arrives. The same i is cast to both Tab and Page, so both enums must line up with
            // the stream indices 0 to 3.
            var tab = (BookUI.Tab)i;
            var clickStream = tabClickStreams[i];
            var page = (BookUI.Page)i;
            clickStream
                .TakeUntilDestroy(gameObject)
                .Subscribe(_ => {
                    ui.SelectTab(tab);
                    ui.SelectPage(page);
                });
        }

        ui.EnemyContainer.ItemClickAsObservable()
            .TakeUntilDestroy(gameObject)
            .Subscribe(index => {
                var item = enemyItems[index];
                ui.commonItemPanel.SetNewVisible(item.UIItem.IsNew);
                ui.commonItemPanel.SetCategory("エネミー");
                ui.commonItemPanel.SetName(item.Name);
                ui.commonItemPanel.SetDescription(item.Description);
                // The close handler lasts only until the next enemy item click. That click then
                // sets up a fresh handler, so repeated opens do not stack close handlers.
                ui.commonItemPanel.CloseClickAsObservable()
                    .TakeUntil(ui.EnemyContainer.ItemClickAsObservable())
                    .Subscribe(_ => ui.SetCommonItemPanelVisible(false));
                ui.SetCommonItemPanelVisible(true);
            });

        ui.GirlContainer.ItemClickAsObservable()
            .TakeUntilDestroy(gameObject)
            .Subscribe(index => {
                var item = girlItems[index];
                ui.girlItemPanel.SetNewVisible(item.UIItem.IsNew);
                ui.girlItemPanel.SetFavoriteVisible(item.Favorited);
                ui.girlItemPanel.SetName(item.Name);
                // Name must parse as an integer, and a non-numeric name throws FormatException.
                // For example, "1003" gives charaID 2, and the voice lookup below uses the same
                // index into CharaName.
                ui.girlItemPanel.charaID = int.Parse(item.Name) - 1001;
                ui.girlItemPanel.SetDescription(item.Description);
                ui.girlItemPanel.SelectFavoriteButton(item.Favorited ? BookGirlItemPanel.FavoriteButton.Unfavorite : BookGirlItemPanel.FavoriteButton.Favorite);
                ui.girlItemPanel.CloseClickAsObservable()
                    .TakeUntil(ui.GirlContainer.ItemClickAsObservable())
                    .Subscribe(_ => ui.SetGirlItemPanelVisible(false));
                ui.girlItemPanel.VoiceClickAsObservable()
                    .TakeUntil(ui.GirlContainer.ItemClickAsObservable())
                    .Subscribe(voiceIndex => SoundManager.PlayVoice("VoiceDictionary_" + Utilities.Jallerio.Config.CharaName[int.Parse(item.Name) - 1001] + "_" + string.Format("{0:D4}", voiceIndex + 1), 0.0f));
                ui.girlItemPanel.FavoriteClickAsObservable()
                    .TakeUntil(ui.GirlContainer.ItemClickAsObservable())
                    .Subscribe((bool favorited) => {
                        ui.girlItemPanel.SetFavoriteVisible(favorited);
                        ui.girlItemPanel.SelectFavoriteButton(favorited ? BookGirlItemPanel.FavoriteButton.Unfavorite : BookGirlItemPanel.FavoriteButton.Favorite);
                    });
                ui.SetGirlItemPanelVisible(true);
            });

        // This runs after the tab subscriptions above exist, so their handler receives it and tab
        // 0 with page 0 is shown on start.
        tabClickStreams[0].OnNext(Unit.Default);
    }

    /// <summary>
    /// The item count is set before any slot is filled, and an empty array sets the count to zero
    /// and fills nothing.
    /// </summary>
    static void SetItems(BookUI.PageItemContainer container, BookUI.Item[] items)
    {
        container.SetItemCount(items.Length);
        for (int i = 0; i < items.Length; i++)
            container.SetItem(items[i], i);
    }
}
