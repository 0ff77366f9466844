/*
 * A dialog of nine search category buttons that passes on a click, as the matching search content,
 * through the SearchButtonClick event. The owner calls RefreshSearchButtonsEnabled so that the
 * button of the category in use is disabled. While the dialog is enabled, an escape session hides
 * it on escape.
 */
using Jallerio.Remake.UI;

using System;

using UniRx;

using UnityEngine;

namespace Jallerio.Remake.StageSelect
{
    public class SearchDialog : MonoBehaviour
    {
        public UiChanger uiChanger;

        public UIButton newButton, 
            likeButton, 
            recommendedButton, 
            randomButton, 
            creatorButton,
            favoriteButton,
            historyButton,
            followButton,
            followerButton;

        /// <summary>
        /// Raised with the category of the clicked button; the dialog itself fetches nothing.
        /// </summary>
        public event Action<StageSearchApi.SearchContentEnum> SearchButtonClick;

        // EscapeManager 用セッション管理
        private IEscapeSession escapeSession;

        public void Hide()
        {
            uiChanger.Hide();
        }

        /// <summary>
        /// Every button is enabled first, then only the one for the current content is disabled.
        /// Content with no button here, such as Official, leaves all nine enabled.
        /// </summary>
        public void RefreshSearchButtonsEnabled(StageSearchApi.SearchContentEnum searchContent)
        {
            ButtonUtils.SetButtonEnabled(newButton, true);
            ButtonUtils.SetButtonEnabled(likeButton, true);
            ButtonUtils.SetButtonEnabled(recommendedButton, true);
            ButtonUtils.SetButtonEnabled(randomButton, true);
            ButtonUtils.SetButtonEnabled(creatorButton, true);
            ButtonUtils.SetButtonEnabled(favoriteButton, true);
            ButtonUtils.SetButtonEnabled(historyButton, true);
            ButtonUtils.SetButtonEnabled(followButton, true);
            ButtonUtils.SetButtonEnabled(followerButton, true);
            var button = GetSearchButton(searchContent);
            if (button != null) {
                ButtonUtils.SetButtonEnabled(button, false);
            }
        }

        /// <summary>
        /// A new session starts each time the component is enabled and is ended by the next
        /// OnDisable.
        /// </summary>
        private void OnEnable()
        {
            // 開かれたときに EscapeManager のセッションを開始する (Android で Back を押したときに hide するように)
            this.escapeSession = EscapeManager.Default.BeginSession();

            // The dialog is passed as state, so the callback uses self rather than capturing this.
            this.escapeSession.SubscribeWithState(this, (Unit _, SearchDialog self) => {
                self.Hide();
            });
        }

        private void OnDisable()
        {
            // This relies on OnEnable having run first; the field is cleared so an ended session
            // is not kept.
            this.escapeSession.Dispose();
            this.escapeSession = null;
        }

        private void Start()
        {
            // Listeners are added in Start, which Unity runs once per component, so enabling the
            // dialog again adds no duplicates.
            newButton.onClick.Add(new EventDelegate(() => this.OnSearchButtonClick(StageSearchApi.SearchContentEnum.New)));
            likeButton.onClick.Add(new EventDelegate(() => this.OnSearchButtonClick(StageSearchApi.SearchContentEnum.Like)));
            recommendedButton.onClick.Add(new EventDelegate(() => this.OnSearchButtonClick(StageSearchApi.SearchContentEnum.Recommended)));
            randomButton.onClick.Add(new EventDelegate(() => this.OnSearchButtonClick(StageSearchApi.SearchContentEnum.Random)));
            creatorButton.onClick.Add(new EventDelegate(() => this.OnSearchButtonClick(StageSearchApi.SearchContentEnum.Creator)));
            favoriteButton.onClick.Add(new EventDelegate(() => this.OnSearchButtonClick(StageSearchApi.SearchContentEnum.Favorite)));
            historyButton.onClick.Add(new EventDelegate(() => this.OnSearchButtonClick(StageSearchApi.SearchContentEnum.ChallengeHistory)));
            followButton.onClick.Add(new EventDelegate(() => this.OnSearchButtonClick(StageSearchApi.SearchContentEnum.Follow)));
            followerButton.onClick.Add(new EventDelegate(() => this.OnSearchButtonClick(StageSearchApi.SearchContentEnum.Follower)));
        }

        private void OnSearchButtonClick(StageSearchApi.SearchContentEnum searchContent)
        {
            // With no subscriber the click does nothing; SearchManagement subscribes in its Start.
            if (this.SearchButtonClick != null) 
            {
                this.SearchButtonClick(searchContent);
            }
        }

        /// <summary>
        /// Maps each of the nine categories to its button; any other value gives null.
        /// </summary>
        private UIButton GetSearchButton(StageSearchApi.SearchContentEnum searchContent) {
            switch(searchContent) {
                case StageSearchApi.SearchContentEnum.New:
                    return newButton;
                case StageSearchApi.SearchContentEnum.Like:
                    return likeButton;
                case StageSearchApi.SearchContentEnum.Recommended:
                    return recommendedButton;
                case StageSearchApi.SearchContentEnum.Random:
                    return randomButton;
                case StageSearchApi.SearchContentEnum.Creator:
                    return creatorButton;
                case StageSearchApi.SearchContentEnum.Favorite:
                    return favoriteButton;
                case StageSearchApi.SearchContentEnum.ChallengeHistory:
                    return historyButton;
                case StageSearchApi.SearchContentEnum.Follow:
                    return followButton;
                case StageSearchApi.SearchContentEnum.Follower:
                    return followerButton;
                default:
                    return null;
            }
        }
    }
}
