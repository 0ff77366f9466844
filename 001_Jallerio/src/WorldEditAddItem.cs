/*
 * Forwards the add button's click to SelectAddDelegate, and does nothing when no delegate is
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities.Jallerio;

//-------------------------------------------------------------------------
// 追加ボタン
//-------------------------------------------------------------------------
public class WorldEditAddItem : MonoBehaviour
{
	//=============================================
	/// <summary>
	/// 追加ボタン押下処理
	/// </summary>
	//=============================================
	public void OnClickAdd()
	{
		if( SelectAddDelegate != null )
			SelectAddDelegate();
	}
	
	// 追加ボタンを押したとき
	public VoidDelegate SelectAddDelegate;
}
