/*
 * Lists games as WorldSelectItem rows. Show(user_id) clears the grid and fetches that user's games
 * from /games/search. Show(list, title) clears the grid and adds the given list after 0.1 s.
 * SetGameListItem builds one row per entry and wires selection to SelectedWorld. SelectedWorld
 * stores the world, fetches its details, and on confirmation raises OnStartGame and loads the
 * Level scene.
 */
using UnityEngine;
using System.Collections;
using WWWKit;
using Utilities.Jallerio;
using System.Collections.Generic;

public class FollowerWorldListPanel : MonoBehaviour {
	#region EditorField
	public UIGrid gridContents;

	public GameObject worldSelectItemPref;
	#endregion

	#region Properties
	public VoidDelegate OnDissmiss;
	public VoidDelegate OnStartGame;
	#endregion

	#region Show, Dissmiss
	public void Show(string user_id)
	{
		this.gameObject.SetActive(true);

		//Destroy old list
		foreach(Transform tf in gridContents.GetChildList())
		{
			Destroy(tf.gameObject);
		}
		gridContents.repositionNow = true;
		GetGames(user_id);
	}

	public void Show(IList list, string title = "")
	{
		this.gameObject.SetActive(true);
		//Destroy old list
		foreach(Transform tf in gridContents.GetChildList())
		{
			Destroy(tf.gameObject);
		}
		gridContents.repositionNow = true;
		// Destroy takes effect at the end of the frame, so waiting keeps the old rows from still
		// being children when the new ones are laid out.
		StartCoroutine(SetGameDelay(list, title));
	}

	IEnumerator SetGameDelay(IList list, string title = "")
	{
		yield return new WaitForSeconds(0.1f);
		SetGameListItem(list, title);
	}

	public void GetGames(string user_id)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>
		{
			{ "access_token", ""+GameMaster.Instance.access_token },
			{ "user_id", "" + user_id},
		};

		ApiManager.Request(this, "/games/search", parameters, (WWW response)=> 
		{
			IDictionary resDict = (IDictionary)Json.Deserialize(response.text);
			// Each response must carry a fresh access_token, which replaces the stored one.
			GameMaster.Instance.access_token = (string)resDict["access_token"];
			// Wrapping the body in brackets yields a one-element list holding the same object, so
			// the loop below takes that object's "games".
			IList resList = (IList)Json.Deserialize("["+response.text+"]");
			IList historyList = null;

			foreach(IDictionary responseDict in resList)
			{
				historyList = (IList)responseDict["games"];
			}

			SetGameListItem(historyList);
		});
	}
	#endregion

	#region Events
	public void Dissmiss()
	{
		SoundManager.PlaySE("CloseWindow");
		Destroy(this.gameObject);
		// Destroy is deferred, so the callback still runs on this live object.
		if(OnDissmiss!=null)OnDissmiss();
	}

	public void DissmissNotSound()
	{
		Destroy(this.gameObject);
		if(OnDissmiss!=null)OnDissmiss();
	}
	#endregion

	public void SetGameListItem(IList listData, string title = "")
	{
		if(listData != null)
		{
			// A non-empty title needs an active object named lbl_pickup_title, because
			// GameObject.Find skips inactive objects.
			if(title.Length > 0) 
			{
				var go = GameObject.Find("lbl_pickup_title");
				go.GetComponent<UILabel>().text = title;
			}
			foreach(IDictionary world in listData)
			{
				GameObject go = Instantiate(worldSelectItemPref) as GameObject;
				WorldSelectItem worldItem = go.GetComponent<WorldSelectItem>();
				worldItem.SetWorldData(world, WorldSelectItem.TypeEnum.Search);
				worldItem.SelectedDelegate = new WorldSelectItem.SelectedDelegateEvent(SelectedWorld);
				if(go != null)
				{
					go.SetParent(gridContents.gameObject);
					go.ResetScale();
					go.ResetLocalPosition();
					// Drag-scrolling is enabled only when there are more than four rows.
					worldItem.GetComponent<UIDragScrollView>().enabled = listData.Count > 4;
				}
			}
			gridContents.Reposition();
			gridContents.repositionNow = true;
			// The scroll view must sit on the grid's parent.
			gridContents.transform.parent.GetComponent<UIScrollView>().ResetPosition();
		}
	}

	void SelectedWorld(WorldData data)
	{
		WorldManager.SetWorldData(data);
		WorldManager.SelectStageData(0);

		WorldDetailPanel.FetchGameDetailList(data.id, (IList list) => 
		{
			// Only the first element of the detail list supplies the world information.
			WorldDetailPanel.SetWorldInfomations((IDictionary)list[0]);
			GameMaster.SetGameMode(GameMode.PlayUser);
			WorldDetailPanel.ShowGotoStageDialog(() =>
			{
				GameMaster.Instance.GameDetail = list;

				if(OnStartGame!=null)OnStartGame();
				SceneHelper.LoadScene("Level");
			});
		});
	}
}
