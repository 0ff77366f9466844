/*
 * Panel for refilling stamina, either by watching a video ad or by paying the coin price from
 * RemoteConfig. Show fills the labels with the current stamina and the maximum. Update enables
 * both buttons only while stamina is below the maximum. The coin button is also disabled when the
 * player cannot afford the price. Each successful refill returns to _topPanel through _mainPanel.
 */
using System;
using UnityEngine;
using UniRx;
using UniRxExtensions;

namespace Jallerio.Remake.UI
{
    public class StaminaPanel : UiChanger
    {
        public UILabel _nowCountLabel;
        public UILabel _newCountLabel;
        public UILabel _description;

        public UIButton videoButton;
        public UIButton coinButton;

        public UIButton _cancelButton;
        public UiChangeManager _mainPanel;
        public UiChanger _topPanel;

        public override void Show(UnityEngine.Object obj = null)
        {
            base.Show(obj);
            _nowCountLabel.text = SingletonMonoBehaviour<GameMaster>.Instance.Stamina.ToString();
            _newCountLabel.text = Utilities.Jallerio.Config.MaxStamina.ToString();
        }

        void Start()
        {
            videoButton.GetComponentInChildren<UILabel>().text = Localization.Get("shop_stamina_panel_video_button");
            // The button label is formatted with the same price that is charged and checked in
            // Update.
            coinButton.GetComponentInChildren<UILabel>().text = Localization.Format("shop_stamina_panel_coin_button", RemoteConfig.StaminaPriceCoins());
            videoButton.onClick.Add(new EventDelegate(() =>
            {
                PlayVideo();
            }));
            // A coin tap opens a confirmation dialog, and only after OK() calls
            // RestoreStaminaAsync with the coin price.
            this.coinButton.onClick.AsObservable()
                .Select(_ => DefaultDialog.ShowDialogAsync(
                        Localization.Get("stamina_confirm"),
                        String.Empty,
                        DialogButtons.OK)
                        .OK()
                        .ContinueWith(result => SingletonMonoBehaviour<GameMaster>.Instance.RestoreStaminaAsync(RemoteConfig.StaminaPriceCoins())
                            .CatchIgnore((ApiErrorException e) => { })))
                    .SwitchFirst()
                    .OnErrorRetry((Exception e) => { })
                .TakeUntilDestroy(this.gameObject)
                .Subscribe(_ =>
                {
                    SoundManager.PlaySE("Purchase", 1, 0, false);
                    _mainPanel.ShowPanel(_topPanel);
                });
            this._cancelButton.onClick.AsObservable()
                .TakeUntilDestroy(this.gameObject)
                .Subscribe(_ => _mainPanel.ShowPanel(_topPanel));
        }

        /// <summary>
        /// When stamina is full, both buttons are disabled regardless of coins. Below the maximum,
        /// the video button is always enabled.
        /// </summary>
        void Update()
        {
            if(SingletonMonoBehaviour<GameMaster>.Instance.Stamina < Utilities.Jallerio.Config.MaxStamina)
            {
                ButtonUtils.SetButtonEnabled(this.videoButton, true);
                if(GameMaster.Coin >= RemoteConfig.StaminaPriceCoins())
                {
                    ButtonUtils.SetButtonEnabled(this.coinButton, true);
                }
                else
                {
                    ButtonUtils.SetButtonEnabled(this.coinButton, false);
                }
            }
            else
            {
                ButtonUtils.SetButtonEnabled(this.videoButton, false);
                ButtonUtils.SetButtonEnabled(this.coinButton, false);
            }
        }

        /// <summary>
        /// Only a non-null reward passes the Where filter, so a cancelled or failed video restores
        /// nothing and leaves the panel open. The restore call passes 0 as the price, unlike the
        /// coin path.
        /// </summary>
        void PlayVideo()
        {
            VideoAd.ShowAsync(VideoAdConfig.Ads.LoadStamina(), VideoAdConfirmation.OK())
                .SingleOrDefault()
                .Where(reward => reward != null)
                .ContinueWith(_ => SingletonMonoBehaviour<GameMaster>.Instance.RestoreStaminaAsync(0)
                    .CatchIgnore((ApiErrorException e) => { }))
                .TakeUntilDestroy(this.gameObject)
                .Subscribe(_ =>
                {
                    _mainPanel.ShowPanel(_topPanel);
                });
        }
    }
}
