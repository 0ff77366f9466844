/*
 * One row of a world comment list. Assigning CommentData fills the name and comment labels, picks
 * an icon, and shows the delete button only when user_id equals the current player's id.
 * OnClickDelete then passes the comment's id to DeleteSelected.
 */
using System.Collections;
using UnityEngine;
using Utilities.Jallerio;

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
				string body = commentData["body"] as string;
				string userName = commentData["username"] as string;
				string userId = commentData["user_id"] as string;
				string superplayerId = commentData["superplayer_id"] as string;
				// A superplayer_id of "0" shows the sprite icon; any other value also shows the
				// texture loaded from that id's png path.
				imgIcon.gameObject.SetActive(superplayerId == "0");
				if (superplayerId != "0")
				{
					imgTex.gameObject.SetActive(true);
					imgTex.LoadingTexture("/superplayer_icon/" + superplayerId + ".png");
				}
				lblUserName.text = userName;
				lblComment.text = body;
				btnDelete.gameObject.SetActive(userId == string.Empty + SingletonMonoBehaviour<GameMaster>.Instance.id);
			}
		}
	}

	public void OnClickDelete()
	{
		string commentId = commentData["id"] as string;
		if (DeleteSelected != null)
		{
			DeleteSelected(commentId);
		}
	}
}
