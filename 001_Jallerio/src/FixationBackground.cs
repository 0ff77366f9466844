/*
 * Builds one child quad per configured background layer at start and, every frame, shifts the
 * texture of each layer with a nonzero scroll speed by the main camera's horizontal travel since
 * start. Start clones the container prefab and places the clone at the layer offset from this
 * object. It gives the clone an unlit transparent shader and the layer texture, then stores its
 * renderer in the layer entry so Update can reach it.
 */
using UnityEngine;
using System;

public class FixationBackground : MonoBehaviour {

	public GameObject container;
	public SBGMaterial[] scrollBGLayers;

	//全体にスクロールがあるか
	public bool isHorizontalScroll;
	public bool isVerticalScroll;

	GameObject mainCamera;
	Vector3 cameraMovePos;

	void Start(){
		mainCamera = GameObject.FindWithTag ("MainCamera");
		cameraMovePos = mainCamera.transform.position;

		int bgCount = 0;
		foreach (SBGMaterial material in scrollBGLayers) {
			GameObject _clone = (GameObject)Instantiate (container);
			_clone.transform.parent = gameObject.transform;

			Vector3 p = Vector3.zero;
			p.x = material.offset.x+gameObject.transform.position.x;
			p.y = material.offset.y+gameObject.transform.position.y;
			//前後の位置調整
			p.z = bgCount+gameObject.transform.position.z;
			_clone.transform.position = p;
			//表示設定
			var renderer = _clone.GetComponent<Renderer>();
			renderer.material.shader = Shader.Find("Unlit/Transparent");
			renderer.material.mainTexture = material.textuer;
			material.SetRenderer(renderer);
			bgCount-=1;
		}

	}

	void Update () {
		float cameraPosX = 0;



		if(cameraMovePos.x != mainCamera.transform.position.x){
			cameraPosX = mainCamera.transform.position.x - cameraMovePos.x;
		}

		foreach (SBGMaterial material in scrollBGLayers) {
			if (material.scrollSpeed != 0) {

				// Travel times speed times 0.1, wrapped into 0 to 1; e.g. camera travel 25 at
				// speed 0.8 gives 2.0, which wraps to 0. The y offset is fixed at -0.005.
				var moveX = Mathf.Repeat (cameraPosX * material.scrollSpeed * 0.1f, 1);

				Vector2 offset = new Vector2 (moveX, -0.005f);
				material.GetRenderer().sharedMaterial.SetTextureOffset("_MainTex", offset);
			}
		}
	}
}

[System.Serializable]
public class SBGMaterial {
	public Texture2D textuer;
	public float scrollSpeed;
	public Vector2 offset;
	Renderer renderer;
	
	public void SetRenderer(Renderer r){
		renderer = r;
	}

	public Renderer GetRenderer(){
		return renderer;
	}
}
