/*
 * When a PlayerBody collider enters, destroys goalBar, reports the goal to GameManager and removes
 * goalBlock 1.2 seconds later.
 */
using UnityEngine;

public class Goal : MonoBehaviour {
	// Unityから突っ込むオブジェクト
	public GameObject goalBar;
	public GameObject goalBlock;

	void OnTriggerEnter2D(Collider2D collider){
		if (collider.CompareTag ("PlayerBody")) {
			Destroy (goalBar);
			// Invoke finds the method by name, so RemoveBlock must keep this exact name.
			Invoke ("RemoveBlock", 1.2f);
            GameManager.StageGoal();
        }

	}

	void RemoveBlock(){
		Destroy (goalBlock);
	}
}
