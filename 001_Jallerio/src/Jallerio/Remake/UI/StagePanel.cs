/*
 * Panel for buying the next stage level with coins. Show fills the labels with the level-up cost
 * and with the world and stage slot limits for the current and next level. Update enables OK only
 * while the coins cover the cost. Buy either sends the player to the coin shop panel or calls
 * BuyStageSlotAsync. After a successful purchase it shows a confirmation dialog and then shows
 * this panel again through _mainPanel. That second Show recomputes every label from the new
 * StageLevel. Cancel returns to _topPanel.
 */
using System;
using UnityEngine;
using UniRx;
using Jallerio.Remake;
using Utilities.Jallerio;
using Jallerio.Remake.UI;

namespace Jallerio.Remake.UI
{
    public class StagePanel : UiChanger
    {
        [SerializeField]
        UiChangeManager _mainPanel;

        [SerializeField]
        UiChanger _topPanel;

        [SerializeField]
        UILabel _description;

        [SerializeField]
        UILabel _currentWorldSlot;

        [SerializeField]
        UILabel _newWorldSlot;

        [SerializeField]
        UILabel _currentStageSlot;

        [SerializeField]
        UILabel _newStageSlot;

        [SerializeField]
        UiChangeManager _changeManager;

        [SerializeField]
        UiChanger _moneyChanger;

        [SerializeField]
        UILabel _priceLabel;

        [SerializeField]
        UIButton _okButton;

        [SerializeField]
        UIButton _cancelButton;

        public override void Show(UnityEngine.Object obj = null)
        {
            base.Show(obj);

            // The localized text holds a literal "{0}", which is replaced with the cost for the
            // current level.
            _description.text = Localization.Get("edit_border_extended_screen_2").Replace("{0}", StageLevelUtils.LevelUpCost(GameMaster.StageLevel).ToString());

            // Each slot pair shows the limit at the current level next to the limit after one more
            // level-up.
            var current = GameMaster.StageLevel;
            var next = current + 1;

            _currentWorldSlot.text = StageLevelUtils.WorldSlotLimit(current).ToString();
            _newWorldSlot.text = StageLevelUtils.WorldSlotLimit(next).ToString();
            _currentStageSlot.text = StageLevelUtils.StageSlotLimit(current).ToString();
            _newStageSlot.text = StageLevelUtils.StageSlotLimit(next).ToString();

            _priceLabel.text = StageLevelUtils.LevelUpCost(GameMaster.StageLevel).ToString();
        }

        void Start()
        {
            _okButton.onClick.Add(new EventDelegate(() => {
                Buy();
            }));

            _cancelButton.onClick.Add(new EventDelegate(() => {
                _mainPanel.ShowPanel(_topPanel);
            }));
        }

        void Update()
        {
            // Runs every frame, so the OK button follows coin changes made anywhere else.
            if(GameMaster.Coin >= StageLevelUtils.LevelUpCost(GameMaster.StageLevel))
            {
                ButtonUtils.SetButtonEnabled(_okButton, true);
            }
            else
            {
                ButtonUtils.SetButtonEnabled(_okButton, false);
            }
        }

        void Buy()
        {
            // The coin check is repeated here because Buy can run even when the button state from
            // Update is a frame behind.
            if(GameMaster.Coin < StageLevelUtils.LevelUpCost(GameMaster.StageLevel))
            {
                // On confirmation, this panel is hidden and the coin shop panel is shown through
                // _changeManager.
                DefaultDialog.ShowFixedStyleDialog(DefaultDialog.DialogFixedStyle.CoinNotEnoughConfirmation, 0, () => {
                    Hide();
                    _changeManager.ShowPanel(_moneyChanger);
                }, null);
                return;
            }

            Debug.Log(string.Format("Gem:{0},Frame:{1}", GameMaster.Gem, GameMaster.StageLevel));

            // If the panel is destroyed before the purchase and dialog finish, TakeUntilDestroy
            // ends the chain and no panel is switched.
            SingletonMonoBehaviour<GameMaster>.Instance.BuyStageSlotAsync()
                .ContinueWith(_ => DefaultDialog.ShowDialogAsync(Localization.Get("add_stage_num"), string.Empty, DialogButtons.OK))
                .TakeUntilDestroy(gameObject)
                .Subscribe(_ => {
                    _mainPanel.ShowPanel(this);
                    Debug.Log(string.Format("bought. Gem:{0},Frame:{1}", GameMaster.Gem, GameMaster.StageLevel));
                });
        }
    }
}
