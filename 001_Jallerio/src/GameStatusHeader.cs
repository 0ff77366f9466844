/*
 * Drives the in-game status bar. Each frame it mirrors the coin total, ticks the play timer and
 * redraws it. The pause and shadow buttons forward to delegates that another component assigns.
 * The timer runs only in the Play state, and on boss stages only once no BossWarning object
 * remains. When less than sixty seconds are left, it switches once to a hurry-up look with faster
 * music.
 */
using UnityEngine;
using Utilities.Jallerio;

public class GameStatusHeader : MonoBehaviour
{
    /// <summary>
    /// Last coin value written to lblCoin, so the label is reformatted only on frames where
    /// displayCoin has changed.
    /// </summary>
    int							previousCoin = 0;
	public	UIButton			btnPause;
	public	UIButton			btnShadow;
	public	UILabel				lblCoin;
	public	UILabel				lblTime;
	public	UILabel				lblBronze;
	public	UILabel				lblSilver;
	public	UILabel				lblGold;
	public	UILabel				lblCoinsBox;
    public	VoidDelegate		gamePauseFunc;
    public	VoidDelegate		shadowSetFunc;
	public	UISprite[]			lifes;
	/// <summary>
	/// Set the first time the remaining time drops under 60, so the sprite swap, tempo change and
	/// jingle happen once per header instance.
	/// </summary>
	private	bool				isTimePush = false;

	// Use this for initialization
	void Start()
	{
		Reset();

		// 通常ゲームの場合はシャドウを有効化する。
		switch (GameMaster.GetGameMode())
		{
		case GameMode.PlayUser:
		case GameMode.PlayStory:
		case GameMode.PlayEvent:
			// Shadow is offered only in these three play modes, and never on a boss stage.
			btnShadow.gameObject.SetActive(!WorldManager.IsBossStage());
			break;
			
		default:
			btnShadow.gameObject.SetActive(false);
			break;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
        if(previousCoin != GameManager.Instance.displayCoin)
        {
            this.lblCoin.text = GameManager.Instance.displayCoin.ToString("#,0");
            this.previousCoin = GameManager.Instance.displayCoin;
        }

		if (GameManager.GetGamePlayState() == GamePlayState.Play)
		{
			if (WorldManager.IsBossStage())
			{
				// While a BossWarning object exists in the scene, the clock stays frozen.
				if (FindObjectOfType<BossWarning>() == null)
				{
					GameManager.CountDownTime();
				}
			}
			else
			{
				GameManager.CountDownTime();
			}
			
			if (!isTimePush && GameManager.GetNewTimeScoreValue() < 60f)
			{
				isTimePush = true;
				
				lblTime.parent.GetComponent<UISprite>().spriteName = "timerUpUp";
				SoundManager.Instance.ChangeTempo(1.5f);
				SoundManager.PlaySE("Jingle", 1f);
			}
			
			lblTime.text = GameManager.ExchangeTimeScore(GameManager.GetNewTimeScoreValue(), true);
		}
	}

    public void SetLife(int life)
    {
        foreach (UISprite sprite in lifes)
        {
            sprite.gameObject.SetActive(false);
        }
        // life must not exceed lifes.Length or the indexing fails. A value of zero or below leaves
        // every sprite hidden.
        for (int i = 0; i < life; i++)
        {
            lifes[i].gameObject.SetActive(true);
        }
    }
	
	public void Reset()
	{
        lblCoin.text = GameManager.Instance.displayCoin.ToString("D");
		switch (GameMaster.GetGameMode())
		{
		case GameMode.PlayTest:
		case GameMode.WorldTestPlay:
			// Test modes hide the medal targets by deactivating the parent object of each label.
			lblBronze.transform.parent.gameObject.SetActive(false);
			lblSilver.transform.parent.gameObject.SetActive(false);
			lblGold.transform.parent.gameObject.SetActive(false);
			break;
		}
	}
	
	public void OnPushedStopButton()
	{
		if (gamePauseFunc != null)
		{
			// Pause is forwarded only while a game is running, so presses outside play do nothing.
			if (GameManager.IsPlaying())
			{
				SoundManager.PlaySE("ButtonPositive", 1f);
				gamePauseFunc();
			}
		}
	}

    public void OnClickShadow()
    {
        if (shadowSetFunc != null)
        {
            if (GameManager.IsPlaying())
            {
                SoundManager.PlaySE("se_place");
                shadowSetFunc();
            }
        }
    }

	public void DisablePause()
	{
        // Only the UIButton components are disabled; both buttons stay visible.
        this.btnPause.enabled = false;
        this.btnShadow.enabled = false;
    }
}
