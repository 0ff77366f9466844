/*
 * Scales the object up on screens narrower than 16:9. For example, 4:3 gives (16/9)/(4/3) ≈ 1.33.
 */
using UnityEngine;

public class GachaAnimationScaler : MonoBehaviour {

	void Start () {
	    float aspect = (float)Screen.width / (float)Screen.height;
	    if (aspect < 16f / 9f)
	    {
		    var scale = (16f / 9f) / aspect;
		    this.transform.localScale = new Vector3(scale, scale, 1f);
		}
	}
}
