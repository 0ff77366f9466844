/*
 * Shows one agreement entry: setting AgreementData puts its "title" in the label, and a click
 * passes its "url" to the AgreementSelected callback, if one is set.
 */
using UnityEngine;
using System.Collections.Generic;
using Utilities.Jallerio;

public class AgreementItem : MonoBehaviour
{
	public UILabel lblValue;

	private StringDelegate agreementSelected;
	private Dictionary<string, string> agreementData;

	public StringDelegate AgreementSelected {set {agreementSelected = value;}}

	public Dictionary<string, string> AgreementData {
		get {return agreementData;}

		set {
			agreementData = value;
			// The dictionary indexer throws KeyNotFoundException when "title" is absent.
			lblValue.text = agreementData ["title"];		
		}
	}

	public void OnClickAgreement ()
	{
		if (agreementSelected != null) {
			agreementSelected (agreementData ["url"]);
		}
	}
}
