using UnityEngine;

/// <summary>
/// エディター表示の処理
/// </summary>
public class ShowEditorSprite : MonoBehaviour {

	/// <summary>
	/// エディタ
	/// </summary>
	public GameObject editor;

	/// <summary>
	/// 開始時の処理
	/// </summary>
	void Start () {
		// The editor object is kept only in the StageEdit scene and destroyed in every other
		// scene.
		if (Application.loadedLevelName == "StageEdit") {
			editor.gameObject.SetActive (true);
		} else {
			Destroy (editor);
		}
	}
	
	void Update () {
	
	}
}
