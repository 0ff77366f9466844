/*
 * Shows the sprite at index number from images on this object's SpriteRenderer.
 */
using UnityEngine;

/// <summary>
/// 数値フォントの一文字(EditNumberFontが並べる)。数字の絵を切り替える
/// </summary>
public class EditNumber : MonoBehaviour {
	public void SetNumber(Sprite[] images, int number) {
		GetComponent<SpriteRenderer>().sprite = images[number];
	}
}
