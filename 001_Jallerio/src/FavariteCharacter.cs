/*
 * Shows the favorite character's sprite and a speech box. The tap, stroke and NG handlers pick a
 * random localized line with a matching voice clip, then call OnClickCharacter. OnClickCharacter
 * flags a touch for one second and pushes true into textBoxShown, which fades the box in and
 * starts waitAlpha. waitAlpha waits one second and then while a voice plays, fades the box out and
 * pushes false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using Utilities.Jallerio;

public class FavariteCharacter : MonoBehaviour {

	public UI2DSprite character;
	public GameObject textBox;
	public UILocalize charaText;
	public bool isTouchCharacter = false;

	public List<GameObject> characterNGs = new List<GameObject>();
	int charaId = 0;

	Subject<bool> textBoxShown = new Subject<bool>();

	void Start(){
		charaId = GameMaster.CharacterId;
		character.sprite2D = GirlSprites.LoadSprite(charaId);

		// Only the object whose index equals the character id is active. An id outside the list
		// leaves every object inactive.
		for(int i=0; i<characterNGs.Count; i++)characterNGs[i].SetActive(i == charaId);

		// A tap while the box is open shows it again and restarts its wait.
		textBoxShown.Subscribe(show =>
		{
			if (show)
			{
				StopCoroutine("waitAlpha");
				TweenAlpha.Begin(textBox, 0.5f, 1f, 0f);
				StartCoroutine(waitAlpha(5.5f));
			}
		})
		.AddTo(this);
	}

	private	IEnumerator waitAlpha(float time)
    {
		yield return new WaitForSeconds(1.0f);
		while (SoundManager.IsPlayingVoice()) yield return 0;
		TweenAlpha.Begin(textBox, 0.5f, 0f, 0f).SetOnFinished(() =>
		{
			textBoxShown.OnNext(false);
		});
    }

	public void SetCharacter(){
		charaId = GameMaster.CharacterId;
		character.sprite2D = GirlSprites.LoadSprite(charaId);
	}

  public void SetText(string text) {
    charaText.key = text;
    // Broadcasting OnLocalize makes UILocalize reread the new key at once.
    charaText.BroadcastMessage("OnLocalize");
  }

  private void ChangeCharacterTextKey()
  {
    var random = Random.Range(0, 3);
    charaText.key = "TalkSpeech_" + Config.GetFavoriteCharaName() + "_" + string.Format("{0:D4}", random + 5);
    SoundManager.PlayVoice("VoiceKaijuTap_" + Config.GetFavoriteCharaName() + "_" + string.Format("{0:D4}", random + 1), 0);
    charaText.BroadcastMessage("OnLocalize");
  }

  public void OnClickKaiju() {
    var random = Random.Range(0, 3);
    // Random.Range with ints excludes the max, so random is 0 to 2. That gives text keys 0005 to
    // 0007 and voices 0001 to 0003. The same draw pairs each line with its voice, and D4 pads to
    // four digits.
    charaText.key = "TalkSpeech_" + Config.GetFavoriteCharaName() + "_" + string.Format("{0:D4}", random + 5);
    SoundManager.PlayVoice("VoiceKaijuTap_" + Config.GetFavoriteCharaName() + "_" + string.Format("{0:D4}", random + 1), 0);
    charaText.BroadcastMessage("OnLocalize");
  
    OnClickCharacter();
  }

  public void OnStrokeKaiju() {
    var random = Random.Range(0, 2);
    // Here random is 0 or 1, giving text 0008 or 0009 with voice 0001 or 0002.
    charaText.key = "TalkSpeech_" + Config.GetFavoriteCharaName() + "_" + string.Format("{0:D4}", random + 8);
    SoundManager.PlayVoice("VoiceKaijuStroke_" + Config.GetFavoriteCharaName() + "_" + string.Format("{0:D4}", random + 1), 0);
    charaText.BroadcastMessage("OnLocalize");
    OnClickCharacter();
  }

  public void OnNGTapKaiju() {
    var random = Random.Range(0, 1);
    // Range(0, 1) always returns 0, so this is always text 0010 with voice 0001.
    charaText.key = "TalkSpeech_" + Config.GetFavoriteCharaName() + "_" + string.Format("{0:D4}", random + 10);
    SoundManager.PlayVoice("VoiceKaijuNgTap_" + Config.GetFavoriteCharaName() + "_" + string.Format("{0:D4}", random + 1), 0);
    charaText.BroadcastMessage("OnLocalize");
    OnClickCharacter();
  }


  public void OnClickCharacter() {
    isTouchCharacter = true;
    CoroutineCommon.CallWaitForSeconds(1, () =>
    {
      isTouchCharacter = false;
    });
    // Stopping coroutines ends any pending waitAlpha, so an earlier fade-out cannot hide the box
    // just reopened.
    StopAllCoroutines();
    textBoxShown.OnNext(true);
  }
}
