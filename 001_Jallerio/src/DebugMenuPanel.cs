/*
 * On start, requests the host's /webview/show.json. Both buttons are revealed, and the grid is
 * repositioned, only when the reply is a JSON object whose "show" is the string "1". Failures are
 * only logged, and exceptions thrown while building or sending the request are swallowed, leaving
 * the buttons as set in the editor.
 */
using UnityEngine;
using System.Collections.Generic;
using WWWKit;
using Utilities.Jallerio;

public class DebugMenuPanel : MonoBehaviour {

	#region EditerField
	[SerializeField]
	private UIGrid uiGridRef;

	[SerializeField]
	private GameObject button1;

	[SerializeField]
	private GameObject button2;
	#endregion

	#region Properties
	public UIGrid UIGridRef
	{
		get{ return uiGridRef; }
		private set{
			uiGridRef = value;
		}
	}

	public GameObject Button1
	{
		get{ return button1; }
		private set{
			button1 = value;
		}
	}

	public GameObject Button2
	{
		get{ return button2; }
		private set{
			button2 = value;
		}
	}
	#endregion




	void Start ()
	{
		try
		{
			WWWClient client = new WWWClient(this, "http://" + Common.GetHostaddress() + "/webview/show.json");
			client.Timeout = 15;

			client.OnDone = (WWW www) =>
			{
				Debug.Log(www.text);

				Dictionary<string, object> dict = Json.Deserialize(www.text) as Dictionary<string, object>;
				// A body that is not a JSON object makes dict null, and the buttons stay hidden.
				if(dict != null && dict.ContainsKey("show"))
				{
					string show = dict["show"] as string;
					if(show == "1")
					{
						if(Button1 != null && Button2 != null)
						{
							Button1.gameObject.SetActive(true);
							Button2.gameObject.SetActive(true);
							if(UIGridRef != null)
							{
								// Repositioning lays the newly active buttons out within the grid.
								UIGridRef.Reposition();
							}
						}
					}
				}
			};

			client.OnFail = (WWW www) =>
			{
				Debug.Log(www.error);
			};

			client.OnDisposed = delegate(){};

			client.Request();
		}
		catch(System.Exception)
		{
		}
	}
}
