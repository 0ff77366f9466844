/*
 * Switches the screen between an official tab, filled from StageSearchApi.OfficialStages, and a
 * user tab, filled from search API results. Start wires the tabs, category buttons and dialog,
 * then after a short wait shows the last viewed content, or official content only under the
 * one-shot permission. Each show path stores the category, updates tabs and buttons, and gives the
 * scroll view formatted rows plus a callback that sets up each item. Selecting an item leads to
 * PlayWorld, which checks stamina, stores the world and opens the dialog that loads Level.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UniRx;

using UnityEngine;

namespace Jallerio.Remake.StageSelect
{
    public class SearchManagement : MonoBehaviour
    {
        public SearchScrollView scrollView;
        public SearchDialog searchDialog;

        public UIButton userTab,
            officialTab,
            searchButton,
            newButton,
            likeButton,
            recommendedButton,
            idSearchButton;

        public UILabel idsearchLabel;
        public UIButton backButton;        

        /// <summary>
        /// Limits what the next opening of the screen may show; OfficialContentOnly locks the user
        /// tab.
        /// </summary>
        public enum Permission
        {
            Full,
            OfficialContentOnly
        }

        /// <summary>
        /// This field is static, so a value set before the scene loads is read by Start and then
        /// reset to Full, which makes it apply to one opening only.
        /// </summary>
        private static Permission nextPermission = Permission.Full;
        public static void SetNextPermission(Permission permission)
        {
            nextPermission = permission;
        }

        private const string SPRITE_TAB_ACTIVE = "Edit_2_Btn_Stage_Word_on";
        private const string SPRITE_TAB_INACTIVE = "Edit_2_Btn_Stage_Word_off";

        /// <summary>
        /// One API instance serves every user and id search on this screen.
        /// </summary>
        private readonly StageSearchApi api = new StageSearchApi();

        /// <summary>
        /// When set, Start opens on official content with the offline logo shown and the user tab
        /// disabled.
        /// </summary>
        public static bool fromTitle = false;

        public GameObject offlineLogo = null;
        public GameObject cantGetCoinText = null;

        private static void LoadScene(string scene, float time = 0.3f, Utilities.Jallerio.VoidDelegate completion = null)
        {
            // The current scene's name is recorded before it is replaced.
            SingletonMonoBehaviour<GameMaster>.Instance.fromSceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

            //SEストップ
            SoundManager.StopLoopSE();

            // A time of zero or less loads at once; otherwise the fade manager loads over that
            // many seconds.
            if (time <= 0f)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            }
            else
            {
                FadeManager.LoadLevel(scene, time, completion);
            }
        }

        private static List<IDictionary> FormatApiResult(List<object> apiResult) 
        {
            List<IDictionary> result = new List<IDictionary>(apiResult.Count);
            // Each entry must be a Dictionary<string, object>, or the foreach cast throws. Any
            // value that is not a string, such as a number or null, becomes an empty string, so an
            // id of 5 turns into "".
            foreach (Dictionary<string, object> item in apiResult)
            {
                result.Add( item.ToDictionary(x => x.Key, x => (x.Value as string) ?? string.Empty) );
            }
            return result;
        }

        public void ShowTutorial()
        {
            // The tutorial prefab is loaded from Resources and instantiated without a parent.
            Object.Instantiate(Resources.Load<GameObject>("Sellaza/Tutorial/Tutorial_World"));
        }

        private static void RemoveStagesFromApiResult(List<object> apiResult, string userId) {
            // Drops entries posted by the current player, found by comparing user_id with the
            // player id as a string.
            apiResult.RemoveAll(x => MiniJsonUtils.GetString((Dictionary<string, object>)x, "user_id") == userId);
        }

        private IEnumerator Start()
        {
            this.cantGetCoinText.SetActive(false);

            // バックボタン押したときの処理
            this.backButton.onClick.AsObservable().Take(1).TakeUntilDestroy(this.gameObject)
                .SubscribeWithState(this, (_, self) => self.Close());

            // Everyplayで録画されないための処理
            if (Everyplay.IsRecording()) Everyplay.StopRecording();

            // ヘッダーの表示
            GameMaster.SetHeader(true);

            // Storing Official here makes the Full branch below read Official back from
            // LastSearchContent and open the official tab.
            if (fromTitle) {
                SearchManagementPrefs.UpdateSearchContent(StageSearchApi.SearchContentEnum.Official);
                offlineLogo.SetActive(true);
                this.cantGetCoinText.SetActive(true);// 2回取得不可の文章表示
                this.userTab.enabled = false;//自分のワールドタブを無効にする
                GameMaster.SetHeader(false);
            }
            else if (PlayerPrefs.GetInt("WorldTutorial", 0) != 1)
            {
                ShowTutorial();//見たことのないチュートリアルを表示
            }

            userTab.onClick.Add(new EventDelegate(() =>
            {
                var content = SearchManagementPrefs.LastUserSearchContent;
                // LastUserSearchContent never holds Official, so this tab always reopens a user
                // category, using New when Unknown is stored.
                if (content == StageSearchApi.SearchContentEnum.Unknown)
                {
                    content = StageSearchApi.SearchContentEnum.New;
                }
                this.cantGetCoinText.SetActive(false);
                this.ShowUserContent(content);
            }));
            officialTab.onClick.Add(new EventDelegate(() =>
            {
                //オフラインモードでは公式ワールドに切り替えない
                if (SingletonMonoBehaviour<GameMaster>.Instance.isOfflineMode)
                {
                    return;
                }
                this.cantGetCoinText.SetActive(true); // 2回取得不可の文章表示
                this.ShowOfficialContent();
            }));
            newButton.onClick.Add(new EventDelegate(() => this.ShowUserContent(StageSearchApi.SearchContentEnum.New)));
            likeButton.onClick.Add(new EventDelegate(() => this.ShowUserContent(StageSearchApi.SearchContentEnum.Like)));
            recommendedButton.onClick.Add(new EventDelegate(() => this.ShowUserContent(StageSearchApi.SearchContentEnum.Recommended)));

            idSearchButton.onClick.Add(new EventDelegate(() => this.ShowSearchContent(StageSearchApi.SearchContentEnum.IdSearch)));

            // A category picked in the dialog hides the dialog and loads that category as user
            // content.
            searchDialog.SearchButtonClick += (searchContent) =>
            {
                searchDialog.Hide();
                ShowUserContent(searchContent);
            };

            GameMaster.SetGameMode(GameMode.PlayUser);
            SoundManager.PlayBGM("Prepare", 0.9f);
            // Content is shown only after this 0.1 second wait.
            yield return new WaitForSeconds(0.1f);

            switch (nextPermission)
            {
                case Permission.Full:
                    // If nothing was ever stored, PlayerPrefs returns 0 and the cast turns it into
                    // whichever category has that value.
                    var content = SearchManagementPrefs.LastSearchContent;
                    if (content == StageSearchApi.SearchContentEnum.Official)
                    {
                        this.ShowOfficialContent();
                        this.cantGetCoinText.SetActive(true); // 2回取得不可の文章表示
                    }
                    else
                    {
                        this.cantGetCoinText.SetActive(false);
                        this.ShowUserContent(content);
                    }
                    break;
                case Permission.OfficialContentOnly:
                    this.ShowOfficialContent();
                    this.cantGetCoinText.SetActive(true); // 2回取得不可の文章表示
                    userTab.isEnabled = false;
                    break;
                default:
                    // Reachable only with a value outside the two Permission members.
                    throw new System.InvalidOperationException();
            }

            nextPermission = Permission.Full;
        }

        // 公式ワールドの表示
        private void ShowOfficialContent()
        {
            SearchManagementPrefs.UpdateSearchContent(StageSearchApi.SearchContentEnum.Official);

            this.ActivateOfficialTab();
            this.SetSearchButtonsVisible(false);


            // Official stages are read from StageSearchApi.OfficialStages() at once, with no
            // request to wait for, and are formatted the same way as API results.
            var officialWorldData = FormatApiResult(StageSearchApi.OfficialStages().Values.ToList());

            scrollView.ApplyOfficialContent(officialWorldData, (go, dictionary) =>
            {
                var item = go.GetComponent<Official.OfficialSelectItem>();

                item.SetWorldData(dictionary);
                item.SelectedDelegate = (_) =>
                {
                    // Selecting an official world turns on offline mode, so PlayWorld skips the
                    // stamina check for it.
                    SingletonMonoBehaviour<GameMaster>.Instance.isOfflineMode = true;
                    // The row is wrapped in a one-entry list because PlayWorld reads the world
                    // info from index 0.
                    this.PlayWorld(new List<object>() { dictionary });
                };
            });
        }

        private void ShowUserContent(StageSearchApi.SearchContentEnum searchContent)
        {
            // This also clears the offline flag that an earlier official selection may have set.
            SingletonMonoBehaviour<GameMaster>.Instance.isOfflineMode = false;

            SearchManagementPrefs.UpdateSearchContent(searchContent);

            this.ActivateUserTab();
            this.SetSearchButtonsVisible(true);
            this.RefreshSearchButtonsEnabled(searchContent);

            // Rows arrive asynchronously; the scroll view is filled only when the stream delivers
            // a result.
            var stream = this.api.StagesAsync(searchContent);
            stream.Subscribe(apiResult => {
                SoundManager.PlaySE("Sort");
                RemoveStagesFromApiResult(apiResult, SingletonMonoBehaviour<GameMaster>.Instance.id.ToString());
                scrollView.ApplyUserContent(FormatApiResult(apiResult), (go, dictionary) =>
                {
                    var item = go.GetComponent<WorldSelectItem>();

                    item.SetWorldData(dictionary, WorldSelectItem.TypeEnum.Search);
                    item.SelectedDelegate = (worldData) =>
                    {
                        // WorldID から新しく取得する
                        WorldDetailPanel.FetchGameDetailList(
                            worldData.id,
                            (IList list) => {
                               this.PlayWorld(list);
                           }
                        );
                    };
                });
            });
        }

        private void ShowSearchContent(StageSearchApi.SearchContentEnum searchContent)
        {
            if (idsearchLabel.text.Length < 1) { return; } //未入力ならButtonを反応させない

            //検索ボタンを非表示
            searchDialog.Hide();

            // A search by id lists user worlds, so it leaves offline mode as the user categories do.
            SingletonMonoBehaviour<GameMaster>.Instance.isOfflineMode = false;

            SearchManagementPrefs.UpdateSearchContent(searchContent);

            this.ActivateUserTab();
            this.SetSearchButtonsVisible(true);
            this.RefreshSearchButtonsEnabled(searchContent);

            // Searches by the text in the id label; unlike ShowUserContent, this plays no sort
            // sound on the result.
            var stream = this.api.SearchById(idsearchLabel.text);
            stream.Subscribe(apiResult => {
                RemoveStagesFromApiResult(apiResult, SingletonMonoBehaviour<GameMaster>.Instance.id.ToString());
                scrollView.ApplyUserContent(FormatApiResult(apiResult), (go, dictionary) =>
                {
                    var item = go.GetComponent<WorldSelectItem>();

                    item.SetWorldData(dictionary, WorldSelectItem.TypeEnum.Search);
                    item.SelectedDelegate = (worldData) =>
                    {
                        // WorldID から新しく取得する
                        WorldDetailPanel.FetchGameDetailList(
                            worldData.id,
                            (IList list) => {
                               this.PlayWorld(list);
                           }
                        );
                    };
                });
            });
        }

        /// <summary>
        /// 引数で受け取った WorldData をセットし、アニメーションを実行して WorldDetailPanel を表示する
        /// </summary>
        /// <param name="worldData"></param>
        private void PlayWorld(IList worldData)
        {
            // Zero stamina blocks only online play, so worlds started from the official tab, which
            // set the offline flag, still go through.
            if( SingletonMonoBehaviour<GameMaster>.Instance.Stamina <= 0 &&
               !SingletonMonoBehaviour<GameMaster>.Instance.isOfflineMode ) { 
                // スタミナがなければコインショップへ
                SoundManager.PlaySE("Error", 1f, 0, false);
                // Only the OK answer opens the stamina lineup of the shop; in either case the
                // world is not stored.
                DefaultDialog.ShowDialogAsync(Localization.Get("not_enought_stamina", true), string.Empty, DialogButtons.YesNo).OK()
                    .TakeUntilDestroy(this.gameObject)
                    .Subscribe(_ => {
                        // コインショップを開く
                        ShopLogic.DefaultShopLineupEnum = ShopLogic.ShopLineupEnum.Stamina;
                        SceneHelper.LoadScene("Shop");
                    });
                return;
            }

            // From here the list must have at least one entry, since its first element is read as
            // the world info.
            SingletonMonoBehaviour<GameMaster>.Instance.GameDetail = worldData;
            WorldDetailPanel.SetWorldInfomations((IDictionary)worldData[0]);

            WorldManager.SelectStageData(0);

            // The positive sound here is skipped when IsShowAtFailedWorld is set, while the
            // confirm button below always plays it.
            if (!GameMaster.IsShowAtFailedWorld)
            {
                SoundManager.PlaySE("ButtonPositive");
            }

            WorldDetailPanel.ShowGotoStageDialog(
                () =>
                {
                    SoundManager.PlaySE("ButtonPositive");
                    // Uses the local LoadScene, so the default 0.3 second fade applies and the
                    // current scene name is recorded.
                    LoadScene("Level");
                });
        }

        /// <summary>
        /// 自分のワールドが選択された時の挙動
        /// </summary>
        private void ActivateUserTab()
        {
            // normalSprite is set as well, because UIButton switches back to it when its state
            // changes; MakePixelPerfect resizes the widget to the new sprite.
            userTab.GetComponent<UISprite>().spriteName = SPRITE_TAB_ACTIVE;
            userTab.GetComponent<UISprite>().MakePixelPerfect();
            userTab.normalSprite = SPRITE_TAB_ACTIVE;
            ButtonUtils.SetLabelColor(userTab, true);

            officialTab.GetComponent<UISprite>().spriteName = SPRITE_TAB_INACTIVE;
            officialTab.GetComponent<UISprite>().MakePixelPerfect();
            officialTab.normalSprite = SPRITE_TAB_INACTIVE;
            ButtonUtils.SetLabelColor(officialTab, false);
        }

        /// <summary>
        /// 公式ワールドが選択された時の挙動
        /// </summary>
        private void ActivateOfficialTab()
        {
            userTab.GetComponent<UISprite>().spriteName = SPRITE_TAB_INACTIVE;
            userTab.GetComponent<UISprite>().MakePixelPerfect();
            userTab.normalSprite = SPRITE_TAB_INACTIVE;
            ButtonUtils.SetLabelColor(userTab, false);

            officialTab.GetComponent<UISprite>().spriteName = SPRITE_TAB_ACTIVE;
            officialTab.GetComponent<UISprite>().MakePixelPerfect();
            officialTab.normalSprite = SPRITE_TAB_ACTIVE;
            ButtonUtils.SetLabelColor(officialTab, true);
        }

        /// <summary>
        /// 検索ボタン周りの表示状態の変更
        /// </summary>
        private void SetSearchButtonsVisible(bool visible)
        {
            // Only these four are toggled; the id search button keeps its state.
            searchButton.gameObject.SetActive(visible);
            newButton.gameObject.SetActive(visible);
            likeButton.gameObject.SetActive(visible);
            recommendedButton.gameObject.SetActive(visible);
        }

        /// <summary>
        /// 検索ボタンのタップ出来る状態の変更
        /// new,like,recommendedボタンはスクロールビューを引くごとにタップ可能か変わるので
        /// 再度判定する必要がある
        /// </summary>
        private void RefreshSearchButtonsEnabled(StageSearchApi.SearchContentEnum searchContent)
        {
            // The three inline buttons are re-enabled, and the one matching the current category
            // is disabled; the dialog then does the same for its nine buttons.
            ButtonUtils.SetButtonEnabled(newButton, true);
            ButtonUtils.SetButtonEnabled(recommendedButton, true);
            ButtonUtils.SetButtonEnabled(likeButton, true);
            var button = GetSearchButton(searchContent);
            if (button != null)
            {
                ButtonUtils.SetButtonEnabled(button, false);
            }


            // Categories without an inline button, such as Favorite, are disabled only in the
            // dialog.
            searchDialog.RefreshSearchButtonsEnabled(searchContent);
        }

        /// <summary>
        /// Only the three inline categories map to a button; the rest give null.
        /// </summary>
        private UIButton GetSearchButton(StageSearchApi.SearchContentEnum searchContent) {
            switch(searchContent) {
                case StageSearchApi.SearchContentEnum.New:
                    return newButton;
                case StageSearchApi.SearchContentEnum.Like:
                    return likeButton;
                case StageSearchApi.SearchContentEnum.Recommended:
                    return recommendedButton;
                default:
                    return null;
            }
        }

        private void Close()
        {
            SoundManager.PlaySE("ButtonNegative");
            SceneHelper.LoadScene("MyPage", 0.3f);
        }

        public void OnClickReloadButton()
        {
            // The reload button always reloads the Like listing.
            ShowUserContent(StageSearchApi.SearchContentEnum.Like);
        }
    }

    /// <summary>
    /// Stores the last shown category in PlayerPrefs under two keys. The setters are private, so
    /// only UpdateSearchContent writes them.
    /// </summary>
    public static class SearchManagementPrefs
    {
        public static StageSearchApi.SearchContentEnum LastSearchContent
        {
            // A missing key reads as 0, cast to the enum.
            get { return (StageSearchApi.SearchContentEnum)PlayerPrefs.GetInt("last_search_content", 0); }
            private set { PlayerPrefs.SetInt("last_search_content", (int)value); }
        }

        public static StageSearchApi.SearchContentEnum LastUserSearchContent
        {
            get { return (StageSearchApi.SearchContentEnum)PlayerPrefs.GetInt("last_user_search_content", 0); }
            private set { PlayerPrefs.SetInt("last_user_search_content", (int)value); }
        }

        public static void UpdateSearchContent(StageSearchApi.SearchContentEnum searchContent)
        {
            LastSearchContent = searchContent;
            // Official updates only LastSearchContent, so LastUserSearchContent keeps the last
            // user category for the user tab to restore.
            if (searchContent != StageSearchApi.SearchContentEnum.Official)
            {
                LastUserSearchContent = searchContent;
            }
        }
    }
}
