/*
 * Wraps Everyplay screen recording and sharing behind flags kept in PlayerPrefs. StartRecording
 * checks RecOn and IsRecOn, stores share metadata for the current game mode, then records only if
 * that mode's own flag allows it. IsRecording, StopRecording and ShareMovie check RecOn first. The
 * saved MetaLabel and MetaName are what ShareMovie sends when RecOn is false.
 */
using UnityEngine;

/// <summary>
/// 録画を行うクラス
/// </summary>

namespace Utilities.Jallerio {
	public static class Movie
	{
		// EveryPlayデリゲートメソッド
		static Everyplay.FaceCamRecordingPermissionDelegate _callback;

		// シェア時のファイル名用に値を退避しておく
		static string MetaLabel = string.Empty;
		static string MetaName = string.Empty;

		static string KeyMicUsing = "KeyMicUsing";
		static string KeyRecUsing = "KeyRecUsing";

		/// <summary>
		/// サポート状況フラグを取得する
		/// </summary>
		public static bool IsSupported ()
		{
			return true;
		}

		/// <summary>
		/// ビデオ録画状態を判定する。
		/// </summary>
		public static bool RecOn ()
		{
			// True when the stored "KeyMovieRecoding" value is 0, which is also the default when
			// nothing was saved. Any other stored value turns recording support off.
			return PlayerPrefs.GetInt ("KeyMovieRecoding", 0) == 0 && IsSupported ();
		}

		/// <summary>
		/// 録画を開始する
		/// </summary>
		static void _StartRecording ()
		{
			Everyplay.StartRecording ();
		}


		/// <summary>
		/// 録画許可用コールバックメソッド
		/// </summary>
		static void CheckForRecordingPermission (bool granted)
		{
			if (granted)
				Debug.Log ("Microphone access was granted");
			else
				Debug.Log ("Microphone access was DENIED");
		}

		/// <summary>
		///ビデオの記録を開始
		///　- コールバックCheckForRecordingPermission()が実行される
		/// </summary>
		public static void StartRecording ()
		{
			// IsRecOn defaults to false, so nothing happens here until SetRecOn(true) has been
			// saved. The stage and edit flags default to true.
			if (RecOn () && IsRecOn ()) {
				//EveryPlayへデリゲートメソッドを登録
				Everyplay.FaceCamRecordingPermission += CheckForRecordingPermission;

				Everyplay.FaceCamRequestRecordingPermission ();

				// Metadata is stored before the mode flag is checked, so it is set even when
				// recording stays off.
				if (GameMaster.GetGameMode () == GameMode.PlayEdit) {
					//シェアメタデータを「編集・・・」にセットする
					MetaLabel = "edit_name";
					MetaName = WorldManager.GetStageName ();
					if (IsEditRecOn ()) {
						_StartRecording ();
					}
				} else {
					//シェアメタデータを「ワールド名：エリア名」にセットする
					MetaLabel = "level_name";
					// The share name joins the world and stage names with a colon: world "W" and
					// stage "S" give "W:S".
					MetaName = WorldManager.GetWorldName () + ":" + WorldManager.GetStageName ();
					if (IsStageRecOn ()) {
						_StartRecording ();
					}
				}
			}
		}

		/// <summary>
		/// recording is doing
		/// </summary>
		public static bool IsRecording ()
		{
			// Returns false without asking Everyplay when RecOn is false.
			if (RecOn ()) {
				return Everyplay.IsRecording ();
			}
			return false;
		}

		/// <summary>
		/// 録画を一時停止する
		/// </summary>
		public static void PauseRecording (bool isPause = true)
		{
			// The IsPaused checks keep a pause or resume call from being sent twice. With isPause
			// false, only a paused recording is resumed.
			if (IsRecording ()) {
				if (isPause) {
					//isPauseがtrueなら、録画を一時停止する
					if (!Everyplay.IsPaused ()) {
						Everyplay.PauseRecording ();
					}
				} else {
					//isPauseがfalseなら、録画を再開する。
					if (Everyplay.IsPaused ()) {
						Everyplay.ResumeRecording ();
					}
				}
			}
		}

		/// <summary>
		/// record stop
		/// </summary>
		public static void StopRecording ()
		{
			if (RecOn ()) {
				//録画を終了する
				Everyplay.StopRecording ();
			}
		}

		/// <summary>
		/// Movieを共有する
		/// </summary>
		public static void ShareMovie (string label = "", string name = "")
		{
			// With RecOn true, the caller's label and name are sent, which are empty strings by
			// default. Otherwise the values saved by the last StartRecording are used.
			if (RecOn ()) {
				//録画する設定
				Everyplay.SetMetadata (label, name);
				//シェアモーダルを表示する
				Everyplay.ShowSharingModal ();
			} else {
				///録画しない設定
				//録画設定前のステージ名のデータを格納する
				Everyplay.SetMetadata (MetaLabel, MetaName);
				//シェアモーダルを表示する
				Everyplay.ShowSharingModal ();
			}
		}

		/// <summary>
		/// 録画もフォンOFFダイアログを表示する
		/// </summary>
		public static void ShowSettingsOffDialog ()
		{
			// The dialog shows one white OK button.
			var dialog = DefaultDialog.Instantiate (DialogStyle.Buttons,
				Localization.Get ("Movie_SettingsOFF_Title", true),
				Localization.Get ("Movie_SettingsOFF_Message", true)
			);
			dialog.AddButton (DDButtonColor.White, "OK", null, true);
			dialog.Show ();
		}

		#region Public Method(ムービーオンオフ取得メソッド)
		/// <summary>
		/// ビデオ録画使用フラグを取得する。
		/// true：UseRec機能を使用する
		/// false：UseRec機能を使用しない
		/// </summary>
		public static bool IsRecOn ()
		{
			return PlayerPrefs.GetInt (KeyRecUsing, 0) == 1;
		}

		/// <summary>
		/// ビデオ録画使用フラグを設定する
		/// true：UseRec機能を使用する
		/// false：UseRec機能を使用しない
		/// </summary>
		public static void SetRecOn (bool isOn)
		{
			PlayerPrefs.SetInt (KeyRecUsing, isOn ? 1 : 0);
		}

		/// <summary>
		/// マイク使用フラグを取得する。
		/// true：マイクを使用する
		/// false：マイクを使用しない
		/// </summary>
		public static bool IsMicOn ()
		{
			return PlayerPrefs.GetInt (KeyMicUsing, 0) == 1;
		}

		/// <summary>
		/// マイク使用フラグを設定する
		/// true：マイクを使用する
		/// false：マイクを使用しない
		/// </summary>
		public static void SetMicOn (bool isOn)
		{
			PlayerPrefs.SetInt (KeyMicUsing, isOn ? 1 : 0);
		}

		/// <summary>
		/// ステージ設定画面用記録設定ス
		/// </summary>
		public static bool IsStageRecOn ()
		{
			// The stage and edit flags default to 1 (on) when unset, unlike KeyRecUsing and
			// KeyMicUsing, which default to 0.
			return PlayerPrefs.GetInt ("KeyMovieRecodingStage", 1) == 1;
		}

		public static void SetStageRecOn (bool isOn)
		{
			PlayerPrefs.SetInt ("KeyMovieRecodingStage", isOn ? 1 : 0);
		}

		/// <summary>
		/// 編集モードでの記録設定判定
		/// </summary>
		public static bool IsEditRecOn ()
		{
			return PlayerPrefs.GetInt ("KeyMovieRecodingEdit", 1) == 1;
		}

		public static void SetEditRecOn (bool isOn)
		{
			PlayerPrefs.SetInt ("KeyMovieRecodingEdit", isOn ? 1 : 0);
		}

		#endregion

		public static void PresentLobiPlay ()
		{
		}
	}
}
