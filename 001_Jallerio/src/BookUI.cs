/*
 * Holds the book screen's view: four tabs, four pages of thumbnail grids and two item panels, with
 * no game logic of its own. Start builds selectors that switch cameras, tab buttons and pages,
 * plus one PageItemContainer per page. Every public method except CloseClickAsObservable relies on
 * these, so Start must have run first. Each container owns a subject that funnels all cell clicks
 * on its page into one stream of cell indices for a presenter to subscribe to.
 */
using System;
using UniRx;
using UnityEngine;

public sealed class BookUI : MonoBehaviour
{
    public BookItemUI itemPrefab;
    public GameObject defaultCamera;
    public GameObject overlayCamera;
    public UIButton closeButton;
    public UIButton girlButton;
    public UIButton enemyButton;
    public UIButton gimmickButton;
    public UIButton decorationButton;
    public GameObject girlPage;
    public GameObject enemyPage;
    public GameObject gimmickPage;
    public GameObject decorationPage;
    public BookCommonItemPanel commonItemPanel;
    public BookGirlItemPanel girlItemPanel;

    [System.Serializable]
    public struct Item
    {
        public Sprite Thumbnail;
        public bool IsNew;
    }

    /// <summary>
    /// Wraps one page so callers can size and fill its grid and listen for which cell was clicked;
    /// one subject is shared by every cell built for that page.
    /// </summary>
    public sealed class PageItemContainer : System.IDisposable
    {
        private readonly BookUI ui;
        private readonly GameObject page;
        private readonly Subject<int> click;
        private bool disposed;

        public PageItemContainer(BookUI ui, GameObject page)
        {
            this.ui = ui;
            this.page = page;
            click = new Subject<int>();
        }

        public IObservable<int> ItemClickAsObservable()
        {
            return click;
        }

        public void SetItemCount(int count)
        {
            BookUI.SetItemCount(ui.gameObject, ui.itemPrefab, page, click, count);
        }

        public void SetItem(Item item, int index)
        {
            BookUI.SetItem(page, item, index);
        }

        /// <summary>
        /// The flag makes a second call return early, so the subject is disposed only once.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            click.Dispose();
        }
    }

    /// <summary>
    /// Tab and Page values double as selector indices, in the order the buttons and pages are
    /// passed in Start.
    /// </summary>
    public enum Tab
    {
        None = -1,
        Girls = 0,
        Enemies = 1,
        Gimmicks = 2,
        Decorations = 3
    }

    public enum Page
    {
        None = -1,
        Girls = 0,
        Enemies = 1,
        Gimmicks = 2,
        Decorations = 3
    }

    private BinaryObjectSelector<GameObject> rootSelector;
    private QuaternaryObjectSelector<UIButton> tabSelector;
    private QuaternaryObjectSelector<GameObject> pageSelector;
    private PageItemContainer girlContainer;
    private PageItemContainer enemyContainer;
    private PageItemContainer gimmickContainer;
    private PageItemContainer decorationContainer;

    public PageItemContainer GirlContainer { get { return girlContainer; } }
    public PageItemContainer EnemyContainer { get { return enemyContainer; } }
    public PageItemContainer GimmickContainer { get { return gimmickContainer; } }
    public PageItemContainer DecorationContainer { get { return decorationContainer; } }

    public IObservable<Unit> CloseClickAsObservable()
    {
        return closeButton.onClick.AsObservable();
    }

    public IObservable<Unit> TabClickAsObservable(Tab tab)
    {
        return tabSelector[(int)tab].onClick.AsObservable();
    }

    /// <summary>
    /// Following the constructor order, index 1 of rootSelector is overlayCamera and index 0 is
    /// defaultCamera, so showing a panel selects the overlay camera.
    /// </summary>
    public void SetCommonItemPanelVisible(bool visible)
    {
        if (visible)
        {
            rootSelector.Select(1);
            commonItemPanel.Show();
        }
        else
        {
            rootSelector.Select(0);
            commonItemPanel.Hide();
        }
    }

    public void SetGirlItemPanelVisible(bool visible)
    {
        if (visible)
        {
            rootSelector.Select(1);
            girlItemPanel.Show();
        }
        else
        {
            rootSelector.Select(0);
            girlItemPanel.Hide();
        }
    }

    public void SelectTab(Tab tab)
    {
        tabSelector.Select((int)tab);
    }

    public void SelectPage(Page page)
    {
        pageSelector.Select((int)page);
    }

    /// <summary>
    /// Grows or shrinks the page's grid to count cells through GridUtils; the factory it receives
    /// builds a cell whose clicks are mapped to the given index and multicast into the page
    /// subject.
    /// </summary>
    private static void SetItemCount(GameObject host, BookItemUI itemPrefab, GameObject page, Subject<int> click, int count)
    {
        UIGrid grid = page.GetComponentInChildren<UIGrid>();
        GridUtils.AddOrRemoveChildren(grid, count, index =>
        {
            BookItemUI cell = Instantiate(itemPrefab);
            // The subscription ends when the host is destroyed, and AddTo also disposes it with
            // the cell, so removed cells stop feeding the shared subject.
            cell.ClickAsObservable()
                .Select(_ => index)
                .TakeUntilDestroy(host)
                .Multicast(click)
                .Connect()
                .AddTo(cell.gameObject);
            return cell.gameObject;
        });
        // After the child count changes, the scroll view is reset and its position and scrollbars
        // are recomputed to fit the new content.
        UIScrollView scrollView = page.GetComponentInChildren<UIScrollView>();
        scrollView.ResetPosition();
        scrollView.UpdatePosition();
        scrollView.UpdateScrollbars();
    }

    private static void SetItem(GameObject page, Item item, int index)
    {
        // Expects SetItemCount to have created at least index + 1 cells; for index 3 the grid
        // needs four children, or GetChild fails.
        Transform grid = page.GetComponentInChildren<UIGrid>().transform;
        BookItemUI cell = grid.GetChild(index).GetComponent<BookItemUI>();
        cell.SetThumbnail(item.Thumbnail);
        cell.SetNewVisible(item.IsNew);
    }

    private void Start()
    {
        rootSelector = new BinaryObjectSelector<GameObject>((x, y) => x.SetActive(y), defaultCamera, overlayCamera);
        // The flag is inverted, so a tab button handed true is disabled and one handed false is
        // enabled.
        tabSelector = new QuaternaryObjectSelector<UIButton>((x, y) => ButtonUtils.SetButtonEnabled(x, !y), girlButton, enemyButton, gimmickButton, decorationButton);
        pageSelector = new QuaternaryObjectSelector<GameObject>((x, y) => x.SetActive(y), girlPage, enemyPage, gimmickPage, decorationPage);
        girlContainer = new PageItemContainer(this, girlPage);
        enemyContainer = new PageItemContainer(this, enemyPage);
        gimmickContainer = new PageItemContainer(this, gimmickPage);
        decorationContainer = new PageItemContainer(this, decorationPage);
    }
}
