using UnityEngine;

/// <summary>
/// マイページから開くワールド一覧パネル
/// </summary>
public class MyPageWorldListPanel : MonoBehaviour
{
	public void DissmissNotSound()
	{
		Destroy(this.gameObject);
	}
}
