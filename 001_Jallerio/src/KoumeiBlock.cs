/*
 * Question block that starts with its collider off and becomes solid when its linked trigger
 * fires. Start hands Appear to the trigger as its on-callback, and Appear plays a sound, shows
 * AppearObject and enables the collider.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]	//SpriteRendererが付いていないと警告が出る
public class KoumeiBlock : QuestionBlock
{
	public GameObject BreakableBlockChild;
	public GameObject BreakableBlockChildSmall;
	public SpriteRenderer AppearSprite;
	public Collider2D collider;
	public SpecialBlockTriger trigger;
	public GameObject AppearObject;
	public SpriteRenderer eeSprite;

	public int HP = 1;                      //体力
	public int FragmentNumbers = 2;         //カケラ生成個数
	private bool isOn = false;
	protected override void Start()
	{
		base.Start();
		// The editor marker is shown only in play-edit mode.
		editorSprite.SetActive(GameMaster.GetGameMode() == GameMode.PlayEdit);
		collider.enabled = false;
		if (trigger != null) {
			trigger.trigerOnDelegate = Appear;
		}
	}

	protected void Appear(){
		SoundManager.PlaySE("Gimmick037");
		AppearObject.SetActive(true);
		collider.enabled = true;
	}

	void resetOpened()
	{
		isOpened = false;
	}

	[HideInInspector]
	public void Open()
	{
		Opening();
	}
}
