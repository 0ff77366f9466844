/*
 * Runs the menu-screen header: coin and stamina display, a once-per-second stamina recovery clock,
 * buttons that open panels or a shop tab, and the present badge. Stamina and its last recovery
 * time live on the GameMaster singleton. RecoveryTimeCountDown both reads and advances them,
 * calling ResetStatus whenever a point is regained.
 */
using JetBrains.Annotations;
using Jallerio.Scripts.UI.Panel;
using Jallerio.Remake.UI.Header;
using Utilities.Jallerio;
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using System;

public class Header : BaseLogic
{
	public UILabel				lblCoin;
	public GameObject			NextRecoverGameObject;
	public UILabel				lblTime;
	public HeaderStaminaUI      staminaUI;
	
	// メニュー関係
	public GameObject			menuPanelPrefab;
	private GameObject			menuPanel;
    public NewMyPagePanel NewMyPagePanelRef;
    public GameObject NewMyPageFrame;
    public GameObject presentFrame;
    public PresentPanel presentPanel;
    public UILabel lblPresentCount;

	public Notice Notice;

    public bool IsEscapeMyPageShow;

	#region Init

	// Use this for initialization
	void Start()
	{
        InvokeRepeating("RecoveryTimeCountDown", 1f, 1f);
        ResetStatus();
	}

    #endregion

    void RecoveryTimeCountDown()
    {
        // スタミナが最大数未満の時はスタミナの回復時間を作成する
        if (SingletonMonoBehaviour<GameMaster>.Instance.Stamina < Config.MaxStamina)
    	{
            var currentTime = System.DateTime.Now;
            var timeSpan = currentTime - SingletonMonoBehaviour<GameMaster>.Instance.StaminaLastRecover;

            // One point recovers every 1800 seconds. With 1750 seconds since the last recovery
            // this gives 50 left; with 1810 it gives -10, which triggers a recovery.
            SingletonMonoBehaviour<GameMaster>.Instance.RecoverTime = (int)(1800 - timeSpan.TotalSeconds);

            if (SingletonMonoBehaviour<GameMaster>.Instance.RecoverTime <= 0)
            {
                ++SingletonMonoBehaviour<GameMaster>.Instance.Stamina;
                // Advancing by one interval instead of resetting to now keeps leftover seconds. If
                // several intervals have passed, one point is added per tick until the clock
                // catches up.
                SingletonMonoBehaviour<GameMaster>.Instance.StaminaLastRecover += new System.TimeSpan(0, 0, 0, 1800);
                ResetStatus();
            }

            lblTime.text = GameManager.ExchangeTimeScore(SingletonMonoBehaviour<GameMaster>.Instance.RecoverTime, false);
            
			if (!NextRecoverGameObject.activeSelf)
			{
				NextRecoverGameObject.SetActive(true);
			}
        }
    	else
        {
			if (NextRecoverGameObject.activeSelf)
			{
				NextRecoverGameObject.SetActive(false);
			}
			
			// The comparison avoids reassigning the label every second once stamina is full.
			if (lblTime.text != string.Empty)
			{
				lblTime.text = string.Empty;
			}
        }
    }

    #region Handlers

    public void OnClickMenu()
    {
        // A second click does nothing while the panel exists. After the panel is destroyed,
        // Unity's null comparison lets a new one be created.
        if (menuPanel == null)
        {
            menuPanel = Instantiate(menuPanelPrefab);
            menuPanel.SetParent(gameObject);
            menuPanel.ResetScale();
			SoundManager.PlaySE("ButtonPositive", 1f);
            menuPanel.SetActive(true);
        }
    }

    public void DissmissNewMyPageNotSound()
    {
        NewMyPageFrame.SetActive(false);
    }

    public void DissmissNewMyPage()
    {
        SoundManager.PlaySE("CloseWindow", 1f);
        // The close sound plays on every call, but the frame is hidden only while
        // IsEscapeMyPageShow is set. The flag is then cleared.
        if (IsEscapeMyPageShow)
        {
            NewMyPageFrame.SetActive(false);
            IsEscapeMyPageShow = false;
        }
    }

    public void OnClickNewMyPage()
    {
        NewMyPageFrame.SetActive(true);
        NewMyPagePanelRef.Show();
    }
    
    public void OnClickPresent()
    {
        SoundManager.PlaySE("ButtonPositive", 1f);
        this.presentFrame.SetActive(true);
        this.presentPanel.Show();
    }
    
    #endregion Handlers

    #region public methods

    public void ResetStatus()
    {
        // メニュー用にコインを再表示させる
		this.lblCoin.text = GameMaster.Coin.ToString("#,0");

        staminaUI.SetStamina(SingletonMonoBehaviour<GameMaster>.Instance.Stamina);
    }
	
	public void OnClickAddGem()
	{
		SoundManager.PlaySE("ButtonPositive", 1f);
		ShopLogic.DefaultShopLineupEnum = ShopLogic.ShopLineupEnum.Money;
		// The shop reads the static DefaultShopLineupEnum to pick its tab, so the field is set
		// before the scene loads.
		myLoadLevel("Shop", 0.3f);
	}

	public void OnClickAddCoin()
	{
		SoundManager.PlaySE("ButtonPositive", 1f);
		ShopLogic.DefaultShopLineupEnum = ShopLogic.ShopLineupEnum.GameCurrency;
		myLoadLevel("Shop", 0.3f);
    }

    public void OnClickStaminaRecovery()
    {
        SoundManager.PlaySE("ButtonPositive", 1f);
        ShopLogic.DefaultShopLineupEnum = ShopLogic.ShopLineupEnum.Stamina;
        myLoadLevel("Shop", 0.3f);
    }

	// プレゼント数字の更新
	public void SetPresentCount(int count)
	{
		currentPresentCount = count;
		
		// A zero or negative count hides the badge's parent object instead of showing 0.
		if (count > 0)
		{
			lblPresentCount.text = count.ToString("D");
			lblPresentCount.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			lblPresentCount.transform.parent.gameObject.SetActive(false);
		}
	}
	
	public void AddPresentCount(int count)
	{
		// Adds to the stored count, so a negative argument lowers the badge, and reaching zero or
		// less hides it.
		currentPresentCount += count;
		
		if (currentPresentCount > 0)
		{
			lblPresentCount.text = currentPresentCount.ToString("D");
			lblPresentCount.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			lblPresentCount.transform.parent.gameObject.SetActive(false);
		}
	}
	
	#endregion public methods
	
	public void EnableButtons(bool isEnable)
	{
		// Without includeInactive, colliders on inactive objects are skipped and keep their
		// previous state.
		foreach (var boxCollider in transform.GetComponentsInChildren<BoxCollider>())
		{
			boxCollider.enabled = isEnable;
		}
	}

	public int currentPresentCount = 0;
	
	/// <summary>
	/// Nothing is requested until the observable is subscribed. An ApiErrorException is swallowed
	/// and the stream ends without a value, leaving the badge as it was. On success, the badge
	/// shows the number of entries in the presents list.
	/// </summary>
	public IObservable<Dictionary<string, object>> FetchAllGiftsAsync()
	{
		return ObservableApis.FetchAllGifts(SingletonMonoBehaviour<GameMaster>.Instance)
			.CatchIgnore((ApiErrorException e) => { })
			.Do(root => {
				var presents = MiniJsonUtils.GetList(root, "presents");
				SetPresentCount(presents.Count);
			});
	}
}
