/*
 * Exercises the dialog layer: DefaultDialog layouts and button callbacks, the back key, the
 * loading overlay, the age dialogs and the FadeManager scene fade. Each test first starts the
 * program and runs 70 frames. It then inspects DialogManager's dialogContainer through Shown,
 * where the newest dialog is last. Click finds a dialog button by its title, a localization key
 * such as generic_button_1, and sends it OnClick. Escape presses the key and runs one frame so the
 * press is handled.
 */
using System.Collections.Generic;
using System.Linq;
using Jallerio.Host;
using UniRx;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Jallerio.Tests
{
	public class DialogTests : Game
	{
		public DialogTests()
		{
			Program.Start();
			Engine.Frames(70);
		}

		static List<GameObject> Shown => DialogManager.Instance.dialogContainer;

		/// <summary>
		/// Single throws if no button, or more than one, carries the title.
		/// </summary>
		static void Click(DefaultDialog dialog, string title)
			=> dialog.gridButtonsContainer.GetComponentsInChildren<DefaultDialogButton>().Single(b => b.lblButtonTitle.text == title).SendMessage("OnClick");

		static void Escape()
		{
			Input.Press(KeyCode.Escape);
			Engine.Frame();
		}

		[Fact]
		public void DefaultDialogShowsItsTextsAndRunsTheClickedButtonsCallback()
		{
			string clicked = null;
			var dialog = DefaultDialog.ShowDialog("Title", "Message", () => clicked = "ok", () => clicked = "cancel");
			// After 10 frames the opening has finished and the body scale is back to one.
			Engine.Frames(10);
			Assert.Equal(GameObject.Find("DefaultUI").transform, dialog.transform.parent);
			Assert.Equal(new[] { "Title", "Message" }, new[] { dialog.subject.text, dialog.body2.text });
			// A title with a message uses layout2, which shows subject and body2.
			Assert.True(dialog.layout2.activeSelf && !dialog.layout1.activeSelf);
			Assert.Equal(Vector3.one, dialog.dialogBody.transform.localScale);

			Click(dialog, "generic_button_1");
			Assert.Equal("ok", clicked);
			// The dialog removes itself over the following frames, so the check for a destroyed
			// object with == null and the empty container come after the wait.
			Engine.Frames(10);
			Assert.True(dialog == null);
			Assert.Empty(Shown);
		}

		[Fact]
		public void FixedStyleDialogShowsItsTextAsTheMessage()
		{
			bool yes = false;
			// CoinNotEnoughConfirmation shows its fixed message key in layout1's body1.
			DefaultDialog.ShowFixedStyleDialog(DefaultDialog.DialogFixedStyle.CoinNotEnoughConfirmation, 0, () => yes = true);
			var dialog = Shown.Single().GetComponent<DefaultDialog>();
			Assert.True(dialog.layout1.activeSelf);
			Assert.Equal("gacha_purchase_screen_4", dialog.body1.text);
			Click(dialog, "generic_button_1");
			Assert.True(yes);

			// AddItemBoxConfirmation uses the title and message layout instead.
			DefaultDialog.ShowFixedStyleDialog(DefaultDialog.DialogFixedStyle.AddItemBoxConfirmation, 3);
			dialog = Shown.Last().GetComponent<DefaultDialog>();
			Assert.Equal(new[] { "Message_ItemBoxOver_Title", "Message_ItemBoxOver_Message" }, new[] { dialog.subject.text, dialog.body2.text });
		}

		[Fact]
		public void AnsweringNoToAYesNoDialogCompletesOKWithoutAValue()
		{
			bool ok = false, completed = false;
			// OK() passes on only an OK answer, so answering No with generic_button_6 completes
			// the stream without a value.
			DefaultDialog.ShowDialogAsync("Buy?", "", DialogButtons.YesNo).OK().Subscribe(_ => ok = true, () => completed = true);
			Click(Shown.Single().GetComponent<DefaultDialog>(), "generic_button_6");
			Assert.True(completed);
			Assert.False(ok);
		}

		[Fact]
		public void TheBackKeyClosesTheNewestDialogOnly()
		{
			var calls = new List<string>();
			var first = DefaultDialog.ShowDialog("First", "", () => calls.Add("first ok"), () => calls.Add("first cancel"));
			// The fixed-style dialog is the newer of the two, so the first escape runs only its no
			// callback.
			DefaultDialog.ShowFixedStyleDialog(DefaultDialog.DialogFixedStyle.StaminaRecoveryConfirmation, 0, () => calls.Add("second yes"), () => calls.Add("second no"));
			Engine.Frames(10);

			Escape();
			Engine.Frames(10);
			Assert.Equal(new[] { "second no" }, calls);
			// The first dialog stays open and is the only one left in the container.
			Assert.Equal(new[] { first.gameObject }, Shown);

			Escape();
			Engine.Frames(10);
			Assert.Equal(new[] { "second no", "first cancel" }, calls);
			Assert.Empty(Shown);
		}

		[Fact]
		public void AButtonNoLongerClickedOnEscapeLeavesTheBackKeyAlone()
		{
			bool cancelled = false;
			var dialog = DefaultDialog.ShowDialog("Title", "", () => { }, () => cancelled = true);
			// With click-on-escape turned off on generic_button_2, escape clicks nothing and the
			// cancel callback never runs.
			dialog.gridButtonsContainer.GetComponentsInChildren<DefaultDialogButton>().Single(b => b.lblButtonTitle.text == "generic_button_2").SetClickOnEscape(false);
			Escape();
			Assert.False(cancelled);
		}

		[Fact]
		public void NowLoadingDialogHoldsTheBackKeyAndTheLoadingAnimeUntilDismissed()
		{
			bool cancelled = false;
			DefaultDialog.ShowDialog("Below", "", null, () => cancelled = true);
			// While the loading dialog is up, the loading flag is set and escape does not reach
			// the dialog below.
			var loading = NowLoadingDialog.Create();
			Assert.True(DialogManager.isShowLoadingAnime);
			Escape();
			Assert.False(cancelled);

			// Dismiss followed by one frame removes the loading dialog, clears the flag and gives
			// the back key back to the dialog below.
			loading.Dismiss();
			Engine.Frame();
			Assert.True(loading == null);
			Assert.False(DialogManager.isShowLoadingAnime);
			Escape();
			Assert.True(cancelled);
		}

		[Fact]
		public void AgeConfirmDialogTellsTheBandOfTheClickedButton()
		{
			var dialog = AgeConfirmDialog.Create();
			var bands = new List<string>();
			dialog.ObserveUnder16ButtonClick().Subscribe(_ => bands.Add("under 16"));
			dialog.ObserveUnder20ButtonClick().Subscribe(_ => bands.Add("under 20"));
			dialog.ObserveOver20ButtonClick().Subscribe(_ => bands.Add("20 and over"));
			// Clicking in a different order from the subscriptions shows that each observable
			// fires only for its own button.
			dialog.under20Button.SendMessage("OnClick");
			dialog.over20Button.SendMessage("OnClick");
			dialog.under16Button.SendMessage("OnClick");
			Assert.Equal(new[] { "under 20", "20 and over", "under 16" }, bands);
		}

		[Fact]
		public void DialogAgeInputRefusesAnEmptyOrImpossibleBirthDateAndAcceptsAValidOne()
		{
			// Loaded from Resources and instantiated directly, then set to the age input step
			// before Show.
			var dialog = Object.Instantiate(Resources.Load<DialogAgeInput>("Dialogs/DialogAgeInput"));
			dialog.mDialogAgeStatus = DialogAgeStatus.AgeInput;
			dialog.Show();
			Assert.True(dialog.objAgeInput.activeSelf && !dialog.objPaymentConfirm.activeSelf);
			Assert.False(dialog.CheckAge());

			UIInput year = dialog.lblYear.GetComponent<UIInput>(), month = dialog.lblMonth.GetComponent<UIInput>(), day = dialog.lblDay.GetComponent<UIInput>();
			// Out-of-range values come back clamped, 1800 as 1900 and 13 as 12, and the empty day
			// leaves only the trailing slash.
			year.value = "1800";
			month.value = "13";
			Assert.Equal("1900/12/", dialog.getDate());
			year.value = "2001";
			month.value = "2";
			// February 29, 2001 does not exist, so the check fails; 2000 is a leap year, so the
			// same day passes.
			day.value = "29";
			Assert.False(dialog.CheckAge());
			year.value = "2000";
			Assert.True(dialog.CheckAge());
			Assert.Equal(new[] { 2000, 2, 29 }, new[] { dialog.GetYear(), dialog.GetMonth(), dialog.GetDay() });
		}

		[Fact]
		public void FadeManagerFadesOutLoadsTheSceneFadesInAndThenCompletes()
		{
			bool completed = false;
			// With a 0.5 second fade, after 8 frames alpha is near half and the old scene is still
			// loaded. After 18 frames the new scene is in but the callback has not run. After 34
			// frames it has run and alpha is 0.
			FadeManager.LoadLevel("Splash", 0.5f, () => completed = true);
			Engine.Frames(8);
			Assert.True(FadeManager.IsFading && FadeManager.Alpha > 0.4f && FadeManager.Alpha < 0.6f);
			Assert.Equal("MyPage", Application.loadedLevelName);

			Engine.Frames(10);
			Assert.Equal("Splash", Application.loadedLevelName);
			Assert.False(completed);

			Engine.Frames(16);
			Assert.True(completed);
			Assert.False(FadeManager.IsFading);
			Assert.Equal(0f, FadeManager.Alpha);
		}
	}
}
