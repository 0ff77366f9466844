/*
 * A log row whose LogData setter fills the date and title labels; the dictionary needs both keys
 * or the setter throws.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ログ項目(いつ、何があったか)
/// </summary>
public class LogItem : MonoBehaviour
{
	public UILabel lblDate;
	public UILabel lblTitle;

	private Dictionary<string,string> logData;

	public Dictionary<string,string> LogData {
		get {
			return logData;
		}
		set {
			logData = value;
			lblDate.text = logData ["date"];
			lblTitle.text = logData ["title"];
		}
	}
}
