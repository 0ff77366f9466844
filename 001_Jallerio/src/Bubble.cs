/*
 * Moves a released bubble at a fixed velocity only while the game is playing, and destroys it
 * after the given delay.
 */
using UnityEngine;

/// <summary>
/// あわがにの泡: ふくらみ終わると上に浮かんでいき、時間がたつと消える
/// </summary>
public class Bubble : MonoBehaviour
{
	private Vector3 floatVelocity;

	public void Float(Vector3 velocity, float destroyTime)
	{
		floatVelocity = velocity;
		Destroy(gameObject, destroyTime);
	}

	void Update()
	{
		if (GameManager.IsPlaying()) transform.position += floatVelocity * Time.deltaTime;
	}
}
