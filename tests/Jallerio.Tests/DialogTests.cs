using System.Linq;
using Jallerio.Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Jallerio.Tests
{
	public class DialogTests : Game
	{
		static Transform DefaultUI => GameObject.Find("DefaultUI").transform;

		static GameObject Button(DefaultDialog dialog, string title)
			=> dialog.gridButtonsContainer.GetComponentsInChildren<DefaultDialogButton>().Single(b => b.lblButtonTitle.text == title).gameObject;

		[Fact]
		public void DefaultDialogShowsItsTextsAndRunsTheClickedButtonsCallback()
		{
			Program.Start();
			Engine.Frames(60);
			string clicked = null;
			var dialog = DefaultDialog.ShowDialog("Title", "Message", () => clicked = "ok", () => clicked = "cancel");
			Engine.Frames(10);
			Assert.Equal(DefaultUI, dialog.transform.parent);
			Assert.Equal("Title", dialog.subject.text);
			Assert.Equal("Message", dialog.body2.text);
			Assert.True(dialog.layout2.activeSelf);
			Assert.Equal(Vector3.one, dialog.dialogBody.transform.localScale);

			Button(dialog, "generic_button_1").SendMessage("OnClick");
			Assert.Equal("ok", clicked);
			Engine.Frames(10);
			Assert.True(dialog == null);
			Assert.Empty(DialogManager.Instance.dialogContainer);
		}
	}
}
