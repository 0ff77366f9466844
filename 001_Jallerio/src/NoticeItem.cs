/*
 * Displays one notice row from a string dictionary. When the row is clicked it raises
 * NoticeSelected with that same dictionary, so the listing panel can open the detail view for it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// お知らせ項目
/// </summary>
public delegate void NoticeDataDelegate (Dictionary<string,string> noticeData);

public class NoticeItem : MonoBehaviour
{
	public event NoticeDataDelegate NoticeSelected;

	public UILabel lblDate;
	public UILabel lblTitle;

	private Dictionary<string,string> noticeData;

    [SerializeField]
    private UILabel _descriptionLabel;

    public Dictionary<string,string> NoticeData {
		get {
			return noticeData;
		}
		set {
			noticeData = value;
			// The setter needs the "date" and "title" keys and reads them by indexer. "message" is
			// optional; without it the description label keeps its previous text.
			lblDate.text = noticeData ["date"];
            lblTitle.text = noticeData ["title"];
			if (noticeData.ContainsKey("message")) {
				_descriptionLabel.text = noticeData["message"];
			}
		}
	}

	public void OnClickNotice ()
	{
		SoundManager.PlaySE ("ButtonPositive");
		if (NoticeSelected != null)
			NoticeSelected (noticeData);
	}

	public void OnClose ()
	{

	}
}
