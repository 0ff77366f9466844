/*
 * Scrolls this renderer's texture horizontally by the main camera's x travel since Awake times
 * speed, wrapped to 0–1; e.g. travel 150 at 0.01 gives 1.5, so the offset is 0.5.
 */
using UnityEngine;

public class ScrollBackground : MonoBehaviour {
	
	GameObject mainCamera;
	public float speed = 0.01f;
	
	//カメラの動き 
	Vector3 movePos = Vector3.zero;
	//初期化
	void Awake () {
		mainCamera = GameObject.FindWithTag ("MainCamera");
		movePos = mainCamera.transform.position;
		
	}
	//繰り返し
	void Update () {
		var moveX = 0.0f;

		if(movePos.x != mainCamera.transform.position.x){
			moveX = mainCamera.transform.position.x - movePos.x;
		}

		moveX = Mathf.Repeat (moveX * speed, 1);
		
		Vector2 offset = new Vector2 (moveX, 0);
		
		GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", offset);
		
	}
	
}
