namespace Jallerio.Scripts.UI.Panel
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;
    using UnityEngine;

    /// <summary>
    /// Panel for my page
    /// </summary>
    public class NewMyPagePanel : MonoBehaviour
    {

        /// <summary>
        /// Sprite for tha portrait
        /// </summary>
        public UI2DSprite portraitSprite;
        
        /// <summary>
        /// Label for the player name
        /// </summary>
        public UILabel _playerName;

        /// <summary>
        /// The follow number
        /// </summary>
        public UILabel _followNumber;

        /// <summary>
        /// The follower number
        /// </summary>
        public UILabel _followerNumber;

        /// <summary>
        /// Object for change user name
        /// </summary>
        public GameObject _userNameEditorChanger;

        /// <summary>
        /// Prefab for like ranking panel
        /// </summary>
        public GameObject _likeRankingPanelPrefab;
        
        /// <summary>
        /// Prefab for the favorite follow and follower popup
        /// </summary>
        public FollowFollowerPopUp followFollowerPopupPrefab;
        
        /// <summary>
        /// Label for rank date
        /// </summary>
        public UILabel rankDate;
        
        /// <summary>
        /// Label for weekly like
        /// </summary>
        public UILabel weeklyLike;
        
        /// <summary>
        /// Label for the rank
        /// </summary>
        public UILabel rankLabel;
        
        /// <summary>
        /// Label for Player coin
        /// </summary>
        public UILabel coinLabel;

        /// <summary>
        /// This is button for close
        /// </summary>
        public UIButton closeButton;

        /// <summary>
        /// This is button for changing user name
        /// </summary>
        public UIButton playerEditButton;

        /// <summary>
        /// This is button for like ranking detail
        /// </summary>
        public UIButton likeRankingDetailButton;

        /// <summary>
        /// This is button for favoite follow and follower
        /// </summary>
        public UIButton friendDetailButton;

        /// <summary>
        /// Character skin changing button
        /// </summary>
        public UIButton changeButton;
        
        /// <summary>
        /// Coin adding button
        /// </summary>
        public UIButton coinAddButton;
        
        /// <summary>
        /// Favorite cat display script reference
        /// </summary>
        public FavariteCharacter chara;
        
        /// <summary>
        /// This is the response from the server for rank
        /// </summary>
        [HideInInspector]
        public string rankingResponse;

        /// <summary>
        /// This is the ranking current date
        /// </summary>
        [HideInInspector]
        public string rankingDate;
        
        /// <summary>
        /// The name of the user
        /// </summary>
        private string userName;

        /// <summary>
        /// "Show" this instance.
        /// </summary>
        public void Show ()
        {
            // Requests the nickname first; the follow, follower and ranking requests only start
            // once that reply arrives.
            SetValues();
            chara.SetCharacter ();
        }

        /// <summary>
        /// Sets the search value for the player name
        /// </summary>
        public void SetValues ()
        {
            var param = new Dictionary <string, string> ();
            // The token is rotated on every reply, so each request must read the current value
            // from GameMaster rather than a cached copy.
            param.Add ("access_token", "" + GameMaster.Instance.access_token);
            param.Add ("user_id", "" + GameMaster.Instance.id);
            ApiManager.Request (this, "/users/search", param, delegate (WWW www) {
                var	dict   = Json.Deserialize (www.text) as IDictionary;
                // Store the refreshed token before any later request is built, or the next call
                // sends a stale one.
                GameMaster.Instance.access_token = (string)dict ["access_token"];
                var userData = dict ["user_data"] as Dictionary<string , object>;
                userName = (string)userData["nickname"];
                // The counters are fetched only after the nickname reply, so a failed search
                // leaves every label unchanged.
                StartCoroutine(WaitFetch());
            }, null);
        }
        
        #region Unity lifecycle
        
            void Start ()
            {
                // TakeUntilDestroy ends each subscription with this object, so reopening the panel
                // never stacks duplicate handlers.
                closeButton.onClick.AsObservable().TakeUntilDestroy(this.gameObject).Subscribe (_ => {
                    this.gameObject.SetActive (false);
                });
    
                playerEditButton.onClick.AsObservable().TakeUntilDestroy(this.gameObject).Subscribe (_ => {
                    _userNameEditorChanger.gameObject.SetActive (true);
                });
    
                likeRankingDetailButton.onClick.AsObservable().TakeUntilDestroy(this.gameObject).Subscribe (_ => {
                    // A new ranking panel is created on every click; none is reused or destroyed
                    // here.
                    var likeRankingPanel  = Instantiate (_likeRankingPanelPrefab, this.gameObject.transform.position, Quaternion.identity);
                    likeRankingPanel.SetParent (this.gameObject);
                    likeRankingPanel.ResetScale ();
                    likeRankingPanel.ResetLocalPosition ();
                });
    
                friendDetailButton.onClick.AsObservable().TakeUntilDestroy(this.gameObject).Subscribe (_ => {
                // The popup lives under this panel and is destroyed on its own close, not merely
                // hidden.
                var popup = Instantiate (followFollowerPopupPrefab);
                popup.transform.SetParent (transform, false);
                popup.SetFollowingData (GameMaster.Instance.id.ToString ());
                popup.SetParentPanel (gameObject);
                popup.CloseClickAsObservable ().TakeUntilDestroy(this.gameObject).Subscribe (__ => {
                    Destroy (popup.gameObject);
                });
                });
    
                changeButton.onClick.AsObservable().TakeUntilDestroy(this.gameObject).Subscribe (_ => {
                SceneHelper.LoadScene ("Book", 0.3f, null);
                this.gameObject.SetActive (false);
                });
    
                coinAddButton.onClick.AsObservable().TakeUntilDestroy(this.gameObject).Subscribe (_ => {
                 this.gameObject.SetActive(false);
                 
                 // Must be set before loading the shop so it opens on the game currency lineup.
                 ShopLogic.DefaultShopLineupEnum = ShopLogic.ShopLineupEnum.GameCurrency;
                 SceneHelper.LoadScene("Shop", 0.3f, null);
                });
    
                // Set only once in Start, so a coin change made while the panel stays alive is not
                // shown until it is rebuilt.
                coinLabel.text = "" + GameMaster.Coin.ToString ("N0");
            }
        
        #endregion
        
        /// <summary>
        /// Wait for fetch everything from server
        /// </summary>
        /// <returns>The fetch.</returns>
        IEnumerator WaitFetch ()
        {
            // One count per request below; each callback decrements it and the loop waits until
            // all three have answered.
            int doCount = 3;

            // Defaults shown when a list is missing or the player has no ranking entry.
            string followCount = "0";
            string followerCount = "0";
            string like = "-";
            string rank = "-";

            var param = new Dictionary <string, string> ();
            param.Add ("access_token", "" + GameMaster.Instance.access_token);
            param.Add ("user_id", "" + GameMaster.Instance.id);
            ApiManager.Request (this, "/users/follow_list", param, delegate (WWW follow_response) {
                var	follow_dict   = Json.Deserialize (follow_response.text) as IDictionary;
                GameMaster.Instance.access_token = (string)follow_dict ["access_token"];
                var follow_list = follow_dict ["follows"] as IList;
                // Decremented before the null check so a missing list still releases the wait
                // loop.
                doCount--;
                if (follow_list != null) {
                    followCount = follow_list.Count.ToString ();
                }
            }, null);
            
            // All three requests are sent at once, so they carry the token as it stood before any
            // of their replies arrive.
            param = new Dictionary <string, string> ();
            param.Add ("access_token", "" + GameMaster.Instance.access_token);
            param.Add ("user_id", "" + GameMaster.Instance.id);
            ApiManager.Request (this, "/users/follower_list", param, delegate (WWW follower_response) {
                var	follower_dict = Json.Deserialize (follower_response.text) as IDictionary;
                GameMaster.Instance.access_token = (string)follower_dict ["access_token"];
                var follower_list = follower_dict ["followers"] as IList;
                if (follower_list != null) {
                    followerCount = follower_list.Count.ToString ();
                }
                doCount--;
            }, null);

            var rankParam = new Dictionary <string, string> ();
            rankParam.Add ("access_token", "" + GameMaster.Instance.access_token);
            ApiManager.Request (this, "/users/weekly_likes_ranking", rankParam, delegate (WWW rankResponse) {
                rankingResponse = rankResponse.text;
                var	dict = Json.Deserialize (rankResponse.text) as IDictionary;
                GameMaster.Instance.access_token = (string)dict ["access_token"];
                // my_ranking may be absent or not a list when the player is unranked; the dashes
                // then remain.
                if (dict ["my_ranking"] is IList) {
                    var myLikeRanking = ((IList)dict ["my_ranking"]).Cast<IDictionary>();
                    var myRanking = myLikeRanking.FirstOrDefault();
                    if (myRanking != null) {
                        like = myRanking["weekly_likes"].ToString();
                        rank = myRanking["rank"].ToString();
                    }
                }
                // The range is begin plus seven days, e.g. begin 2020-01-06 shows
                // "2020-01-06~2020-01-13".
                if ((string)dict ["begin"] != string.Empty) {
                    var begin = (string)dict ["begin"];
                    var beginDate = System.Convert.ToDateTime(begin);
                    rankingDate = begin + "~" + beginDate.AddDays (7).ToString ("yyyy-MM-dd");
                } else {
                    rankingDate = "---";
                }
                rankDate.text = rankingDate;
                doCount--;
            }, null);

            // If any request never calls back, this loop never ends and the labels stay unset.
            while (doCount > 0) {
                yield return null;
            }

            _playerName.text = userName;

            weeklyLike.text = like;
            rankLabel.text = rank;
            
            _followNumber.text = "" + followCount;
            _followerNumber.text = "" + followerCount;

        }
    }
}
