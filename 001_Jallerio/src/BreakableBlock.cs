using UnityEngine;

/// <summary>
/// 壊れるブロック: 爆発に巻き込まれると開いて(壊れて)なくなる
/// </summary>
public class BreakableBlock : MonoBehaviour
{
	public void Open()
	{
		SoundManager.PlaySE("se_bakuhatsu");
		Destroy(gameObject);
	}
}
