using UnityEngine;

/// <summary>
/// Simple singleton pattern that doesn't destroy the singleton while moving to another scene.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T> {

	/// <summary>
	/// singleton.
	/// </summary>
	protected static T instance;


	/// <summary>
	/// If instance is empty, send log.
	/// </summary>
	public static T Instance {
		get {
			// Looked up in the scene on first access. If no such component exists, a warning is
			// logged and null is returned.
			if (instance == null) {
				instance = (T)FindObjectOfType(typeof(T));
				if (instance == null) {
					Debug.LogWarning(typeof(T) + "is nothing");
				}
			}
			return instance;
		}
	}


	protected virtual void Awake () {
		// Awake メソッドを継承した場合, 親クラスで以下の関数を確認してください.
		CheckInstance();
	}

	/// <summary>
	/// The first component registered is kept. A later duplicate destroys itself (the component,
	/// not its GameObject) and returns false.
	/// </summary>
	protected bool CheckInstance() {
		if (instance == null) {
			instance = (T)this;
			return true;
		} else if ( Instance == this) {
			return true;
		}
			Destroy(this);
			return false;
	}
}
