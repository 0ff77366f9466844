// Stand-in for iTween (ScaleTo only): the target's scale goes linearly to the arguments' x/y/z over "time"
// seconds of engine time, then "oncomplete" is sent to "oncompletetarget" (or the target).
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	Vector3 from, to;
	float time, elapsed;
	string oncomplete;
	GameObject oncompletetarget;

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		var tween = target.AddComponent<iTween>();
		var scale = target.transform.localScale;
		tween.from = scale;
		tween.to = new Vector3(Value(args, "x", scale.x), Value(args, "y", scale.y), Value(args, "z", scale.z));
		tween.time = Value(args, "time", 1f);
		tween.oncomplete = args["oncomplete"] as string;
		tween.oncompletetarget = args["oncompletetarget"] as GameObject ?? target;
	}

	static float Value(Hashtable args, string key, float otherwise) => args.ContainsKey(key) ? System.Convert.ToSingle(args[key]) : otherwise;

	void Update()
	{
		elapsed += Time.deltaTime;
		transform.localScale = Vector3.Lerp(from, to, time > 0f ? elapsed / time : 1f);
		if (elapsed < time) return;
		Destroy(this);
		if (oncomplete != null && oncompletetarget != null) oncompletetarget.SendMessage(oncomplete, SendMessageOptions.DontRequireReceiver);
	}
}
