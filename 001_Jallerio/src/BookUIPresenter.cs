/*
 * Runs the book screen. On Start it sorts the showable master items into girl, enemy, gimmick and
 * decoration lists, keeping only items that have parts data, and wires BookUI's tab, close and
 * cell click streams to handlers. A tab click selects its tab and page and fills that page's grid
 * the first time only. A cell click opens either the girl panel or the shared panel for the other
 * three categories and clears the new flag in the save data. Favoriting a girl writes
 * GameMaster.CharacterId and refreshes the cell and both girl panels, and Start ends by raising a
 * Girls tab click so that page shows first.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public sealed class BookUIPresenter : MonoBehaviour
{
    public static bool TransitioningFromOtherScene = false;

    public BookUI ui;
    public BookUIUnitTestPresenter unitTestPresenter;
    public static BookUIPresenter instance;

    private static bool UnitTest
    {
        get { return false; }
    }

    /// <summary>
    /// Pairs a master record with its parts data; every display value is computed on access from
    /// MyParts.partsKey, so changes to MyParts or GameMaster show up on the next read.
    /// </summary>
    public struct Item
    {
        public ItemMaster ItemMaster;
        public MyParts MyParts;
        public string Category;

        public Sprite Thumbnail
        {
            get
            {
                return PartsManager.FindPartsFromCache(this.MyParts.partsKey).sprite;
            }
        }
        public bool IsNew { get { return this.MyParts.isNew; } }
        public string Name
        {
            get { return Localization.Get(("Item_Name_" + MyParts.partsKey), true); }
        }
        public string Description
        {
            get { return Localization.Get("Item_Desc_" + MyParts.partsKey, true); }
        }

        public string DetailedDescription
        {
            get { return Localization.Get("Item_Detail_" + MyParts.partsKey, true); }
        }
        public string PartsKey { get { return MyParts.partsKey; } }
        public bool Favorited
        {
            // A girl counts as favorited when GameMaster.CharacterId equals her parts key minus
            // 1001; key "1003" matches CharacterId 2.
            get { return GameMaster.CharacterId == (int.Parse(MyParts.partsKey) - 1001); }
        }

        /// <summary>
        /// Category holds CategoryId as a string; values with no case in ToCategoryName give an
        /// empty name rather than null.
        /// </summary>
        public string CategoryName { get { return ToCategoryName(Category)??string.Empty; } }

        /// <summary>
        /// Only the thumbnail and new flag are copied, which is all a grid cell shows.
        /// </summary>
        public BookUI.Item ToUIItem()
        {
            BookUI.Item i;
            i.Thumbnail = Thumbnail;
            i.IsNew = IsNew;
            return i;
        }

        private static string ToCategoryName(string category)
        {
            switch (category)
            {
                case PartsCategory.Enemy:
                    return Localization.Get("book_category_enemy", true);
                case PartsCategory.Gimmick:
                    return Localization.Get("book_category_gimmick", true);
                case PartsCategory.BGSeal:
                    return Localization.Get("book_category_decoration", true);
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// The grid is sized first because SetItem addresses existing cells by index.
    /// </summary>
    private static void SetItems(BookUI.PageItemContainer container, List<BookUI.Item> items)
    {
        container.SetItemCount(items.Count);
        for (int i = 0; i < items.Count; i++)
        {
            container.SetItem(items[i], i);
        }
    }

    // コレクション
    private static void GetItemLists(
        out List<Item> girlList, out List<Item> enemyList, out List<Item> gimmickList, out List<Item> decorationList)
    {
        girlList = new List<Item>();
        enemyList = new List<Item>();
        gimmickList = new List<Item>();
        decorationList = new List<Item>();

        // ハードコード注意！（ガールズ：10，エネミー：2，鉱石：3，装飾品：4）
        var ShowableList = PartsManager.ShowableItems();
        // Each list's order becomes the cell order on its page, so a clicked cell index can be
        // looked up directly in the matching list.
        foreach (var ItemMasterData in ShowableList)
        {
            List<Item> targetList;

            switch (ItemMasterData.CategoryId)
            {
                case PartsCategory.GirlAsInt:
                    targetList = girlList;
                    break;
                case PartsCategory.EnemyAsInt:
                    targetList = enemyList;
                    break;
                case PartsCategory.GimmickAsInt:
                    targetList = gimmickList;
                    break;
                case PartsCategory.DecorationAsInt:
                    targetList = decorationList;
                    break;
                // Categories outside the four pages are dropped.
                default:
                    continue;
            }

            var MyPartsData = PartsManager.GetMyParts(ItemMasterData.PartsKey.ToString());
            // Items with no parts data are left out of the book.
            if (MyPartsData == null)
            {
                continue;
            }

            string category = ItemMasterData.CategoryId.ToString();
            Item item = new Item { ItemMaster = ItemMasterData, MyParts = MyPartsData, Category = category };
            targetList.Add(item);
        }
    }

    private static void OnGirlClick(GameObject host, BookUI ui, BookUI.PageItemContainer container, List<Item> itemList, int index)
    {
        // The index comes from the cell's click stream and equals the item's position in itemList,
        // since SetItems filled the cells in list order.
        Item item = itemList[index];
        BookGirlItemPanel itemPanel = ui.girlItemPanel;
        BookGirlItemDetailPanel detailPanel = itemPanel.detailPanel;

        // item panel
        itemPanel.SetNewVisible(item.IsNew);
        itemPanel.SetFavoriteVisible(item.Favorited);
        itemPanel.SetName(item.Name);
        // charaID uses the same key-minus-1001 rule as Favorited, so key "1001" gives 0 and voice
        // clips use the name at index 0 of Config.CharaName.
        itemPanel.charaID = int.Parse(item.PartsKey) - 1001;
        itemPanel.SetDescription(item.Description);
        // A favorited girl shows the Unfavorite button, and any other girl shows the Favorite one.
        itemPanel.SelectFavoriteButton(item.Favorited ? BookGirlItemPanel.FavoriteButton.Unfavorite : BookGirlItemPanel.FavoriteButton.Favorite);
        itemPanel.SetPreview(item.PartsKey);

        // These subscriptions last until the presenter's object is destroyed, not until the panel
        // closes.
        itemPanel.CloseClickAsObservable()
            .TakeUntilDestroy(host)
            .Subscribe(_ =>
            {
                ui.SetGirlItemPanelVisible(false);
            });

        // Only true values pass, so unfavorite clicks change nothing; a favorite click makes this
        // girl the favorited character.
        itemPanel.FavoriteClickAsObservable()
            .Where(x => x)
            .TakeUntilDestroy(host)
            .Subscribe(_ => SetGirlFavorited(container, itemPanel, detailPanel, item, index));

        itemPanel.DetailClickAsObservable()
            .TakeUntilDestroy(host)
            .Subscribe(_ =>
            {
                // Closing from the detail panel hides both the detail panel and the girl panel,
                // returning to the grid, while the close-detail button hides only the detail
                // panel.
                detailPanel.CloseClickAsObservable()
                    .TakeUntilDestroy(host)
                    .Subscribe(__ => {
                        detailPanel.Hide();
                        ui.SetGirlItemPanelVisible(false);
                    });
                detailPanel.FavoriteClickAsObservable()
                    .Where(x => x)
                    .TakeUntilDestroy(host)
                    .Subscribe(__ => SetGirlFavorited(container, itemPanel, detailPanel, item, index));
                detailPanel.CloseDetailClickAsObservable()
                    .TakeUntilDestroy(host)
                    .Subscribe(__ => detailPanel.Hide());

                // detail panel
                detailPanel.SetPortrait(GirlSprites.LoadSprite(GirlSprites.PartsKeyToCharacterId(item.PartsKey)));
                detailPanel.SetName(item.Name);
                detailPanel.SetDescription(item.DetailedDescription);
                detailPanel.SelectFavoriteButton(item.Favorited ? BookGirlItemDetailPanel.FavoriteButton.Unfavorite : BookGirlItemDetailPanel.FavoriteButton.Favorite);
                detailPanel.Show();
            });

        // The panel is shown only after every field and subscription is in place.
        ui.SetGirlItemPanelVisible(true);

        MarkItemAsRead(container, itemList, item, index);
    }

    private static void OnCommonItemClick(GameObject host, BookUI ui, BookUI.PageItemContainer container, List<Item> itemList, int index)
    {
        Item item = itemList[index];
        BookCommonItemPanel itemPanel = ui.commonItemPanel;

        itemPanel.SetNewVisible(item.IsNew);
        itemPanel.SetCategory(item.CategoryName);
        itemPanel.SetName(item.Name);
        itemPanel.SetDescription(item.Description);
        itemPanel.SetPreview(item.PartsKey);
        itemPanel.CloseClickAsObservable()
            .TakeUntilDestroy(host)
            .Subscribe(_ => ui.SetCommonItemPanelVisible(false));

        ui.SetCommonItemPanelVisible(true);

        MarkItemAsRead(container, itemList, item, index);
    }

    private static void MarkItemAsRead(BookUI.PageItemContainer container, List<Item> itemList, Item item, int index)
    {
        // MyParts is a reference held by the list entry, so clearing isNew here is seen by later
        // reads of that entry even though item itself is a copy; the save is written before the
        // cell is redrawn without its badge.
        item.MyParts.isNew = false;
        GameMaster.SetSaveData();
        container.SetItem(item.ToUIItem(), index);
    }

    private static void SetGirlFavorited(BookUI.PageItemContainer container, BookGirlItemPanel panel, BookGirlItemDetailPanel detail, Item item, int index)
    {
        // Setting CharacterId is all favoriting does; item.Favorited reads it, so every call below
        // already sees this girl as favorited and selects the Unfavorite buttons.
        GameMaster.CharacterId = int.Parse(item.PartsKey) - 1001;
        GameMaster.SetSaveData();
        container.SetItem(item.ToUIItem(), index);
        panel.SetFavoriteVisible(item.Favorited);
        panel.SelectFavoriteButton(item.Favorited ? BookGirlItemPanel.FavoriteButton.Unfavorite : BookGirlItemPanel.FavoriteButton.Favorite);
        detail.SelectFavoriteButton(item.Favorited ? BookGirlItemDetailPanel.FavoriteButton.Unfavorite : BookGirlItemDetailPanel.FavoriteButton.Favorite);
    }

    List<Item> girlList, enemyList, gimmickList, decorationList;
    /// <summary>
    /// Pages whose grid has already been filled; OnTabClick checks it so each page's cells are
    /// built only once per presenter.
    /// </summary>
    HashSet<BookUI.PageItemContainer> readyContainers = new HashSet<BookUI.PageItemContainer>();

    private void Start()
    {
        instance = this;
        if (UnitTest)
        {
        }

        // One connected subject per tab merges that tab's button clicks; keeping the subjects lets
        // Start raise a Girls click itself at the end.
        var tabs = new UniRxExtensions.SubjectEx<Unit, Unit>[4];
        for (int i = 0; i < tabs.Length; ++i)
        {
            var tab = (BookUI.Tab)i;
            var subject = UniRxExtensions.SubjectEx.Merge(ui.TabClickAsObservable(tab));
            tabs[i] = subject;
            subject.Connect();
        }

        // The lists are filled before the first tab click at the end of Start, which reads
        // girlList.
        GetItemLists(out girlList, out enemyList, out gimmickList, out decorationList);

        ui.CloseClickAsObservable()
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ => SceneHelper.LoadScene("MyPage", 0.3f, null, null));

        // girl
        tabs[(int)BookUI.Tab.Girls]
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ => OnTabClick(ui, ui.GirlContainer, girlList, BookUI.Tab.Girls, BookUI.Page.Girls));

        tabs[(int)BookUI.Tab.Enemies]
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ => OnTabClick(ui, ui.EnemyContainer, enemyList, BookUI.Tab.Enemies, BookUI.Page.Enemies));

        tabs[(int)BookUI.Tab.Gimmicks]
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ => OnTabClick(ui, ui.GimmickContainer, gimmickList, BookUI.Tab.Gimmicks, BookUI.Page.Gimmicks));

        tabs[(int)BookUI.Tab.Decorations]
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ => OnTabClick(ui, ui.DecorationContainer, decorationList, BookUI.Tab.Decorations, BookUI.Page.Decorations));

        ui.GirlContainer.ItemClickAsObservable()
            .TakeUntilDestroy(gameObject)
            .Subscribe(index => OnGirlClick(gameObject, ui, ui.GirlContainer, girlList, index));

        ui.EnemyContainer.ItemClickAsObservable()
            .TakeUntilDestroy(gameObject)
            .Subscribe(index => OnCommonItemClick(gameObject, ui, ui.EnemyContainer, enemyList, index));

        ui.GimmickContainer.ItemClickAsObservable()
            .TakeUntilDestroy(gameObject)
            .Subscribe(index => OnCommonItemClick(gameObject, ui, ui.GimmickContainer, gimmickList, index));

        ui.DecorationContainer.ItemClickAsObservable()
            .TakeUntilDestroy(gameObject)
            .Subscribe(index => OnCommonItemClick(gameObject, ui, ui.DecorationContainer, decorationList, index));

        // Runs after all subscriptions exist, so this raised click selects the Girls tab and fills
        // its page.
        tabs[(int)BookUI.Tab.Girls].OnNext(Unit.Default);
    }

    private void OnTabClick(BookUI ui, BookUI.PageItemContainer container, List<Item> itemList, BookUI.Tab tab, BookUI.Page page)
    {
        ui.SelectTab(tab);
        ui.SelectPage(page);
        // Later item changes reach their cells through SetItem, so a page is not rebuilt on each
        // tab switch.
        if (!readyContainers.Contains(container))
        {
            SetItems(container, itemList.ConvertAll(x => x.ToUIItem()));
            readyContainers.Add(container);
        }
    }
}
