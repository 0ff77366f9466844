/*
 * Asks the server for service and update status, then shows the matching dialog and reports
 * through boolDelegate whether startup may go on. CheckVersion subscribes to Status, which
 * forwards to ObservableApis.Status with the GameMaster singleton as the token container. The
 * subscriber switches first on service status and then on update status. The optional-update
 * dialog is gated by a PlayerPrefs entry, so it appears once per platform and version. Errors,
 * service end and forced updates end in dialogs whose buttons quit the application.
 */
using System;
using UnityEngine;
using UniRx;
using Utilities.Jallerio;

/// <summary>
/// アップデートのチェック処理を記述する
/// </summary>
public class CheckUpdateVersion
{
	/// <summary>
	/// サーバーアクセス
	/// </summary>
	public static void CheckVersion (string platform, float version, BoolDelegate boolDelegate)
	{
		Status (SingletonMonoBehaviour<GameMaster>.Instance, platform, version, SingletonMonoBehaviour<GameMaster>.Instance.device_id)
			.Subscribe ((result) => { 
				switch ((ServiceStatus)result.ServiceStatus) {
				case ServiceStatus.ServiceEnable:
					switch ((UpdateStatus)result.UpdateStatus) {
					case UpdateStatus.Latest:
						Debug.Log ("Latest version.");
						boolDelegate (true);
						//OK　処理続ける
						break;
					case UpdateStatus.Any:
						Debug.Log ("Any version.");
						// The flow goes on with true in either case; the dialog is only skipped
						// when this platform and version pair was already announced.
						if (CanAnyVersionShowUpdateDialog (platform, result.Version)) {
							AnyUpdateConfDialog ();
						}
						boolDelegate (true);
						//ダイアログ表示し続ける
						break;
					case UpdateStatus.ForceUpdate:
						ForceUpdateConfDialog ();   
						boolDelegate (false);
						//メインメニューで止まる
						break;
					}
					break;
				case ServiceStatus.ServiceMaintenance:
					var maintenanceDialog = DefaultDialog.ShowMaintenanceDialog ();
					// Maintenance does not call boolDelegate. Pressing OK runs the whole check
					// again with the same arguments, and TakeUntilDestroy drops the subscription
					// once the dialog object is destroyed.
					maintenanceDialog.GetComponent<MaintenanceDialog> ().OKClickAsObservable ().TakeUntilDestroy(maintenanceDialog).Subscribe(_ => {
						CheckVersion (platform, version, boolDelegate);
					});
					break;
				case ServiceStatus.SerViceEnd:
					NetWorkErrorDialogAndQuit (Localization.Get ("Information"), result.Message);
					boolDelegate (false);
					break;
				}

			}, (e) => {
				Debug.LogError ("CheckUpdateVersionError: " + e);
				NetWorkErrorDialogAndQuit (Localization.Get ("DefaultErrorTitle"), Localization.Get ("Network_Connection_Error"));
				boolDelegate (false);

			});
	
	}

	static IObservable<ObservableApis.StatusResult> Status (IAccessTokenContainer accessTokenContainer, string platform, float version, string deviceId)
	{
		return ObservableApis.Status (accessTokenContainer, platform, version, deviceId);
	}

	static bool CanAnyVersionShowUpdateDialog (string platform, string latestVersion)
	{
		// The saved value is platform + ":" + version. For example, if the stored value is for
		// version 1.2 and the server reports 1.3, the value is overwritten and true is returned; a
		// later call with 1.3 then gets false.
		if (!PlayerPrefs.HasKey ("AnyVersionUpdateDialog")) {
			PlayerPrefs.SetString ("AnyVersionUpdateDialog", platform + ":" + latestVersion);
			return true;
		} else {
			if (PlayerPrefs.GetString ("AnyVersionUpdateDialog") == (platform + ":" + latestVersion)) {
				return false;
			}
			PlayerPrefs.SetString ("AnyVersionUpdateDialog", platform + ":" + latestVersion);
			return true;
		}
	}

	#region DialogManager

	public enum ServiceStatus
	{
		ServiceEnable = 100,
		ServiceMaintenance = 101,
		SerViceEnd = 102,
	}


	public enum UpdateStatus
	{
		Latest = 1,
		Any = 2,
		ForceUpdate = 3,
	}


	static void NetWorkErrorDialogAndQuit (string title, string text)
	{
		var _dialog = DefaultDialog.Instantiate (DialogStyle.Buttons, title, text);
		_dialog.AddButton (DDButtonColor.White, "OK", ApplicationQuit);
		_dialog.Show ();
	}

	//アップデートを促すダイアログ

	static void AnyUpdateConfDialog ()
	{
		DialogManager.DestroyDialogAnime ();
		var _dialog = DefaultDialog.Instantiate (DialogStyle.Buttons, Localization.Get ("force_update_1"), Localization.Get ("force_update_2"));
		_dialog.AddCancelButton (null);
		_dialog.AddOKButton (() => {
			ShowVersionUpdatePage ();
		});
		_dialog.Show ();
	}

	//ゲームが続けられないレベルの更新

	static void ForceUpdateConfDialog ()
	{
		DialogManager.DestroyDialogAnime ();
		var _dialog = DefaultDialog.Instantiate (DialogStyle.Buttons, Localization.Get ("force_update_1"), Localization.Get ("force_update_2"));
		// Every button on this dialog ends the app: Quit does so directly, and OK does so after
		// opening the store page.
		_dialog.AddButton (DDButtonColor.White, Localization.Get ("Quit"), ApplicationQuit);
		_dialog.AddOKButton (() => {
			ShowVersionUpdatePage ();
			ApplicationQuit ();
		});
		_dialog.Show ();
	}
	//ストア表示
	static void ShowVersionUpdatePage ()
	{
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.miveno.kaijumusume");
	}
	//ゲーム終了

	static void ApplicationQuit ()
	{
		Application.Quit ();
	}
	#endregion
}
