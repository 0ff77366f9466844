/*
 * Moves a player's existing game data onto this device from an entered code and password.
 * OnClickDone checks both fields and enforces a lockout after three recorded failures, then posts
 * the code, password and device identifiers to "/users/change". On a response it stores the new
 * access token and device id, sets the game up again and logs in; a migrate flag set before login
 * makes the login callback restore the item box and then hide the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Utilities.Jallerio;

public class TakeoverPanel : BaseLogic
{
	public Jallerio.Remake.DataMoving.CautionDialog dialogDataTakeoverPref;

	public UIInput inputCode;

	public UIInput inputPassword;

	public UILabel lblErrorMessage;

	public UIButton btnDone;

	/// <summary>
	/// The whole string must be 8 to 12 ASCII letters or digits: "abc12345" passes, while
	/// "abc-1234" or any 13-character value fails.
	/// </summary>
	public static bool IsPasswordRegexOk(string text)
	{
		return Regex.IsMatch(text, "^([a-zA-Z0-9]{8,12})$");
	}

	public void ShowPanel()
	{
		gameObject.SetActive(true);
	}

	public void OnClickDismiss()
	{
		SoundManager.PlaySE("CloseWindow");
		gameObject.SetActive(false);
	}

	public void ChangeCode()
	{
	}

	public void OnClickDone()
	{
		if (!IsPasswordRegexOk(inputPassword.value) || !IsPasswordRegexOk(inputCode.value))
		{
			string message = Localization.Get("data_transfar_13");
			string title = Localization.Get("data_transfar_12");
			DefaultDialog defaultDialog = DefaultDialog.Instantiate(DialogStyle.Buttons, title, message);
			defaultDialog.AddButton(DDButtonColor.White, "OK", delegate
			{
			});
			defaultDialog.Show();
			return;
		}
		// With three or more recorded failures and a stored unlock time already past, the count is
		// reset to 0 and saved, so the check below lets the player try again.
		int inputTimes = PlayerPrefs.GetInt(Config.TakeoverCodeInputTimes, 0);
		if (inputTimes >= 3)
		{
			string nextDateTime = PlayerPrefs.GetString(Config.TakeoverCodeInputNextDateTime);
			if (nextDateTime.Length > 0 && DateTime.Parse(nextDateTime) < DateTime.Now)
			{
				inputTimes = 0;
				PlayerPrefs.SetInt(Config.TakeoverCodeInputTimes, inputTimes);
			}
		}
		if (inputTimes >= 3)
		{
			lblErrorMessage.text = Localization.Get("Menu_DataTakeoverError_Failure");
			string nextDateTime = PlayerPrefs.GetString(Config.TakeoverCodeInputNextDateTime);
			string message = Localization.Get("Menu_DataTakeover_Failure3Time").Replace("%%DATETIME%%", "[FFFF00]" + nextDateTime + "[-]");
			string title = Localization.Get("Menu_DataTakeover_Error");
			DefaultDialog defaultDialog = DefaultDialog.Instantiate(DialogStyle.Buttons, title, message);
			defaultDialog.AddButton(DDButtonColor.White, "OK", delegate
			{
				gameObject.SetActive(false);
			});
			defaultDialog.Show();
		}
		else
		{
			SoundManager.PlaySE("ButtonPositive");
			lblErrorMessage.text = string.Empty;
			// Empty identifiers get fresh GUIDs before the request, so secret_key is not sent
			// blank.
			if (SingletonMonoBehaviour<GameMaster>.Instance.secret_key.Length == 0)
			{
				SingletonMonoBehaviour<GameMaster>.Instance.secret_key = Guid.NewGuid().ToString();
			}
			if (SingletonMonoBehaviour<GameMaster>.Instance.udid.Length == 0)
			{
				SingletonMonoBehaviour<GameMaster>.Instance.udid = Guid.NewGuid().ToString();
			}
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("secret_key", string.Empty + SingletonMonoBehaviour<GameMaster>.Instance.secret_key);
			dictionary.Add("passcode", inputCode.value);
			dictionary.Add("password", inputPassword.value);
			dictionary.Add("device_id", string.Empty + SingletonMonoBehaviour<GameMaster>.Instance.device_id);
			ApiManager.Request(this, "/users/change", dictionary, delegate(WWW response)
			{
				IDictionary result = (IDictionary)Json.Deserialize(response.text);
				SingletonMonoBehaviour<GameMaster>.Instance.access_token = (string)result["access_token"];
				// The same response text is wrapped in brackets to parse it as a one-element list,
				// so the loop sets device_id from that object's old_device_id.
				IList list = (IList)Json.Deserialize("[" + response.text + "]");
				foreach (IDictionary item in list)
				{
					SingletonMonoBehaviour<GameMaster>.Instance.device_id = (string)item["old_device_id"];
				}
				GameMaster.IsProvisional = false;
				GameMaster.GameSetUp();
				// Migrate is set to 1 before Login and cleared inside the callback before
				// restoring, so the restore runs once per takeover.
				Common.SetMigrate(1);
				GameMaster.Login(this, delegate
				{
					if (Common.GetMigrate() == 1)
					{
						Common.SetMigrate(0);
						RestoreItemBox(delegate
						{
							gameObject.SetActive(false);
						});
					}
				});
			});
		}
	}
}
