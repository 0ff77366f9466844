/*
 * Shows one world's details before play: the fastest time and user, plus either a first-clear
 * reward figure or a cleared label. FetchGameDetailList requests "/games/detail", caches the
 * result in GameMaster.GameDetail and hands it on, and Start fills the panel from that cache. The
 * static helpers copy fetched world fields into WorldManager and run the start flow, which asks
 * for confirmation only in the "Main" scene.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utilities.Jallerio;

public class WorldDetailPanel : MonoBehaviour
{
	[SerializeField]
	private UILabel _fastestRewardLabel;

	[SerializeField]
	private UILabel _fastestTimeLabel;

	[SerializeField]
	private UILabel _fastestUserLabel;

	[SerializeField]
	private UILabel _firstClearLabel;

	[SerializeField]
	private UILabel _firstClearUserLabel;

	[SerializeField]
	private Jallerio.Remake.PlayPreTop.PlayPreTopItem _playPreTopItem;

	[SerializeField]
	private WorldSelectItem _selectItem;

	private IDictionary detailData;

	[Header("デバッグ")]
	public GameObject debugButton;

	public VoidDelegate PlayDelegate;

	public UIButton recButton;

	public void SetNewWorldDetail(IList gameDetailList)
	{
		GetComponent<Jallerio.Remake.UI.UiChanger>().Show();
		string userName = string.Empty;
		string bestTime = string.Empty;
		string bestTimeUserId = string.Empty;
		string bestTimeUserName = string.Empty;
		string userBestTime = string.Empty;
		int likeCount = 0;
		int badCount = 0;
		gameObject.SetActive(true);
		gameObject.GetComponent<UIPanel>().enabled = true;
		// The panel is already shown when a null list returns here, so its labels keep their
		// previous text.
		if (gameDetailList == null)
		{
			return;
		}
		detailData = null;
		// Only the last dictionary is kept; FetchGameDetailList builds a one-element list, so that
		// is the whole response.
		foreach (IDictionary gameDetail in gameDetailList)
		{
			detailData = gameDetail;
		}
		userName = (string)detailData["username"];
		bestTime = (string)detailData["besttime"];
		bestTimeUserId = (string)detailData["besttime_user_id"];
		bestTimeUserName = (string)detailData["besttime_username"];
		userBestTime = (string)detailData["user_besttime"];
		likeCount = int.Parse((string)detailData["like_count"]);
		badCount = int.Parse((string)detailData["bad_count"]);
		if (!string.IsNullOrEmpty(bestTime))
		{
			_fastestUserLabel.text = bestTimeUserName;
			// Drops the first three characters, so a value like "00:12:34.56" shows as "12:34.56",
			// the same shape as the placeholder below.
			_fastestTimeLabel.text = bestTime.Remove(0, 3);
		}
		else
		{
			_fastestTimeLabel.text = "--:--.--";
			_fastestUserLabel.text = string.Empty;
		}
		int clearCount = int.Parse((string)detailData["clear_count"]);
		if (clearCount == 0)
		{
			int playCount = int.Parse((string)detailData["play_count"]);
			// Before anyone clears the world, the label shows (play_count + 1) × 100 with digit
			// grouping: a play_count of 24 shows "2,500".
			_firstClearLabel.text = ((playCount + 1) * 100).ToString("#,0");
			_firstClearUserLabel.text = string.Empty;
		}
		else
		{
			_firstClearLabel.text = Localization.Get("world_search_screen_user_world_tab_play_preparation_screen_9");
			_firstClearUserLabel.text = string.Empty;
		}
		_selectItem.SetWorldData(SingletonMonoBehaviour<GameMaster>.Instance.GameDetailData, WorldSelectItem.TypeEnum.Search);
	}

	private void Start()
	{
		SetNewWorldDetail(SingletonMonoBehaviour<GameMaster>.Instance.GameDetail);
		SetWorldItem();
	}

	public void SetWorldItem()
	{
		// While Everyplay is recording, the record button gets the gray sprite.
		if (Everyplay.IsRecording())
		{
			recButton.normalSprite = "Btn_Mini_Gray";
		}
		_selectItem.SetWorldData(SingletonMonoBehaviour<GameMaster>.Instance.GameDetailData, WorldSelectItem.TypeEnum.Search);
	}

	public static void FetchGameDetailList(string worldId, Action<IList> finished)
	{
		Dictionary<string, string> argument = new Dictionary<string, string>
		{
			{
				"access_token",
				string.Empty + SingletonMonoBehaviour<GameMaster>.Instance.access_token
			},
			{
				"game_id",
				string.Empty + worldId
			}
		};
		ApiManager.Request(SingletonMonoBehaviour<GameMaster>.Instance, "/games/detail", argument, delegate(WWW response)
		{
			IDictionary dictionary = (IDictionary)Json.Deserialize(response.text);
			SingletonMonoBehaviour<GameMaster>.Instance.access_token = (string)dictionary["access_token"];
			// Wraps the response object in brackets to parse it as a one-element list, the shape
			// SetNewWorldDetail reads.
			IList list = (IList)Json.Deserialize("[" + response.text + "]");
			SingletonMonoBehaviour<GameMaster>.Instance.GameDetail = list;
			finished(list);
		});
	}

	public static void SetWorldInfomations(IDictionary dictionary)
	{
		// The "games" field holds world data as a JSON string decoded with LitJson; it must be
		// stored first, because the lines below write ids and flags onto the stored object.
		WorldManager.SetWorldData(JsonMapper.ToObject<WorldData>((string)dictionary["games"]));
		Debug.Log("stageCount = " + WorldManager.GetWorldData().StageDatas.Count);
		WorldManager.GetWorldData().id = (string)dictionary["game_id"];
		WorldManager.GetWorldData().user_id = (string)dictionary["user_id"];
		WorldManager.GetWorldData().favorite = (string)dictionary["favorite"];
		WorldManager.GetWorldData().bad = (string)dictionary["bad"];
		WorldManager.GetWorldData().follow = (string)dictionary["follow"];
	}

	public static void ShowGotoStageDialog(Action okAction)
	{
		// A null action becomes a no-op, so both the dialog button and the direct call can invoke
		// it without a check.
		if (okAction == null)
		{
			okAction = delegate
			{
			};
		}
		if (FadeManager.IsFading)
		{
			return;
		}
		SoundManager.PlaySE("ButtonPositive");
		// WorldStart runs and Retry is cleared before any confirmation; a fade in progress stops
		// the whole flow above.
		GameManager.WorldStart();
		SingletonMonoBehaviour<GameManager>.Instance.Retry = false;
		if (Application.loadedLevelName == "Main")
		{
			DefaultDialog defaultDialog = DefaultDialog.Instantiate(DialogStyle.Buttons, Localization.Get("WorldTest_Play_Title"), Localization.Get("WorldTest_Play_Message"));
			defaultDialog.AddButton(DDButtonColor.White, Localization.Get("LevelStart"), delegate
			{
				okAction();
			});
			defaultDialog.Show();
		}
		else
		{
			okAction();
		}
	}

	public void OnClickDetailClose()
	{
		SoundManager.PlaySE("CloseWindow");
		GetComponent<Jallerio.Remake.UI.UiChanger>().Hide();
	}

	public void OnClickShare()
	{
		SoundManager.PlaySE("ButtonPositive");
		Common.ShareGame("1");
	}

	public void SetDepth(int depth)
	{
		gameObject.GetComponent<UIPanel>().depth = depth;
	}

	public void OnClickWorldPlay()
	{
		if (FadeManager.IsFading)
		{
			return;
		}
		SoundManager.PlaySE("ButtonPositive");
		GameManager.WorldStart();
		SingletonMonoBehaviour<GameManager>.Instance.Retry = false;
		// Same flow as ShowGotoStageDialog, with PlayDelegate as the action, skipped when null.
		if (Application.loadedLevelName == "Main")
		{
			DefaultDialog defaultDialog = DefaultDialog.Instantiate(DialogStyle.Buttons, Localization.Get("WorldTest_Play_Title"), Localization.Get("WorldTest_Play_Message"));
			defaultDialog.AddButton(DDButtonColor.White, Localization.Get("LevelStart"), delegate
			{
				if (PlayDelegate != null)
				{
					PlayDelegate();
				}
			});
			defaultDialog.Show();
		}
		else if (PlayDelegate != null)
		{
			PlayDelegate();
		}
	}

	public void DebugStageDownload()
	{
		DefaultDialog defaultDialog = DefaultDialog.Instantiate(DialogStyle.Buttons, "ステージをダウンロードします。", "※デバッグ用の機能です。");
		defaultDialog.AddCancelButton();
		// Confirming copies every stage of the world data WorldManager currently holds, then shows
		// a notification.
		defaultDialog.AddOKButton(delegate
		{
			foreach (StageData stageData in WorldManager.GetWorldData().StageDatas)
			{
				WorldManager.CopyStage(stageData);
			}
			DefaultDialog.ShowNotification("ステージをダウンロードしました。");
		});
		defaultDialog.Show();
	}
}
