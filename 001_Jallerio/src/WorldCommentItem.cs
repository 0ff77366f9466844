using System.Collections;
using UnityEngine;
using Utilities.Jallerio;

/// <summary>
/// One row in a level's comment list; its content comes entirely from the CommentData dictionary.
/// </summary>
public class WorldCommentItem : MonoBehaviour
{
	public UILabel lblUserName;

	public UILabel lblComment;

	public UIButton btnDelete;

	public UISprite imgIcon;

	public UITexture imgTex;

	public StringDelegate DeleteSelected;

	private IDictionary commentData;

	public IDictionary CommentData
	{
		get
		{
			return commentData;
		}
		set
		{
			commentData = value;
			if (commentData != null)
			{
				string text = commentData["body"] as string;
				string text2 = commentData["username"] as string;
				string text3 = commentData["user_id"] as string;
				// A superplayer_id of "0" means the default sprite icon; any other value loads a
				// downloaded icon texture by that id.
				string text4 = commentData["superplayer_id"] as string;
				((Component)imgIcon).gameObject.SetActive(text4 == "0");
				if (text4 != "0")
				{
					((Component)imgTex).gameObject.SetActive(true);
					imgTex.LoadingTexture("/superplayer_icon/" + text4 + ".png");
				}
				lblUserName.text = text2;
				lblComment.text = text;
				((Component)btnDelete).gameObject.SetActive(text3 == string.Empty + SingletonMonoBehaviour<GameMaster>.Instance.id);
			}
		}
	}

	public void OnClickDelete()
	{
		// Passes the comment id to the listener; nothing happens when no listener is set.
		string arg = commentData["id"] as string;
		if (DeleteSelected != null)
		{
			DeleteSelected(arg);
		}
	}
}
