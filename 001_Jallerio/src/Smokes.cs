/*
 * Starts or stops every ParticleSystem on this object and its children together, looking them up
 * again on each call.
 */
using UnityEngine;

/// <summary>
/// かまどの煙: 下にあるパーティクルをまとめて出したり止めたりする。
/// </summary>
public class Smokes : MonoBehaviour
{
	public void Play()
	{
		foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>()) particle.Play();
	}

	public void Stop()
	{
		foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>()) particle.Stop();
	}
}
