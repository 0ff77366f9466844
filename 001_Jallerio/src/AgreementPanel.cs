/*
 * Rebuilds a scrolling list of agreement items each time Show is called, one item per dictionary.
 * A tapped item's URL passes through ShowAgreement, which plays a button sound and then forwards
 * it to the AgreementSelected callback.
 */
using UnityEngine;
using System.Collections.Generic;
using Utilities.Jallerio;

public class AgreementPanel : MonoBehaviour
{
	public AgreementItem agreementPref;
	public UIGrid gridContents;
	public UIScrollView scrollView;

	private StringDelegate agreementSelected;

	public StringDelegate AgreementSelected {set {agreementSelected = value;}}

	private void ShowAgreement (string url)
	{
		SoundManager.PlaySE ("ButtonPositive");
		if (agreementSelected != null) {
			agreementSelected (url);
		}
	}

	public void Show (List<Dictionary<string, string>> listData)
	{
		gameObject.SetActive (true);

		/*
		 * 子要素 削除
		 */
		foreach (Transform tf in gridContents.GetChildList()) {
			// Unity's Destroy takes effect at frame end, so the new items are added while the old
			// ones are still children, and repositionNow is set again after adding.
			Destroy (tf.gameObject);
		}
		gridContents.repositionNow = true;

		/*
		 *リスト作り
		 */
		foreach (Dictionary<string, string> dic in listData) {
			AgreementItem aItem = Instantiate (agreementPref) as AgreementItem;
			aItem.AgreementData = dic;
			aItem.AgreementSelected = ShowAgreement;
			aItem.transform.parent = gridContents.gameObject.transform;
			aItem.gameObject.ResetScale ();
			aItem.gameObject.ResetLocalPosition ();
		}

		gridContents.repositionNow = true;
		scrollView.ResetPosition ();
	}

	public void OnClickClose ()
	{
		SoundManager.PlaySE ("CloseWindow");
		gameObject.SetActive (false);
	
	}
}
