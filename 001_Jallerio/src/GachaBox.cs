/*
 * Picks the box animation by rarity: 1 is bronze, 2 is silver, and any other value is gold.
 * TweenFinish destroys the box.
 */
using UnityEngine;

public class GachaBox : MonoBehaviour {
	public SsSprite ssSprite;
	public SsAnimation bronzeBox;
	public SsAnimation silverBox;
	public SsAnimation goldBox;

	public void SetItemRare(int rare)
	{
		switch(rare)
		{
		case 1: ssSprite.Animation = bronzeBox; break;
		case 2: ssSprite.Animation = silverBox; break;
		default: ssSprite.Animation = goldBox; break;
		}
	}

	public void TweenFinish()
	{
		Destroy(this.gameObject);
	}
}
