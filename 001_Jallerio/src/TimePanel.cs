/*
 * Lets the player set a stage time on minute and second drums. Start splits logic.stageTime into
 * minutes and seconds, and OnClose writes back 60 × minutes + seconds, refusing a total of zero.
 */
using UnityEngine;

public class TimePanel : MonoBehaviour {
	public DrumUIItem minuts;
	public DrumUIItem seconds;
	public StageEditLogic logic;

	public bool isActive;

	void Start () {
		minuts.Create(logic.stageTime/60);
		seconds.Create(logic.stageTime%60);
	}

	public void Show() {
		isActive = true;
		logic.isTouchUIFrame = true;
		this.transform.position = Vector3.zero;
	}

	public void OnClose() {
		if (minuts._time==0 && seconds._time==0) return;
		logic.stageTime = 60*minuts._time+seconds._time;
		logic.stageTimeLabel.text = GameManager.ExchangeTimeScore(logic.stageTime, true, string.Empty, 500f);
		isActive = false;
		this.transform.position = new Vector3(0f,10000f,0f);
		logic.isTouchUIFrame = false;
	}

}
