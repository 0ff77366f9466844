/*
 * Owns the on-screen left, right, attack and jump buttons. Their UI events either set press flags
 * or call delegates supplied by the game. A coroutine polls the left and right flags every frame
 * and reports one HorizontalState. Start resizes and spreads the buttons once from two PlayerPrefs
 * settings. EnableButton shows or hides all four buttons and stops or restarts that coroutine.
 * Horizontal input is reported only after SetInputHorizontalDelegate receives a delegate.
 */
using UnityEngine;
using System.Collections;
using Utilities.Jallerio;

public partial class InputController : MonoBehaviour
{
    #region Input Constants
    
    public delegate void HorizontalInputDelegate(HorizontalState state);

    #endregion Input Constants

    #region Components

    // ゲーム操作用ボタン
	public bool				isPressLeft = false;
	/// <summary>
	/// isPressLeft and this flag are set and cleared by the button events and read each frame by
	/// the polling coroutine.
	/// </summary>
	public bool				isPressRight = false;
	/// <summary>
	/// Changes only while inputJumpButton is assigned, because both jump handlers do nothing
	/// without it.
	/// </summary>
	public bool				isPressJump = false;

    public GameObject       leftButton;
    public GameObject       rightButton;
    public GameObject       attackButton;
    public GameObject       jumpButton;

	public BoolDelegate		inputAttackButton;
	public BoolDelegate		inputJumpButton;
	public bool				canPress = true;
	public HorizontalInputDelegate inputHorizontalButton;
	/// <summary>
	/// Handle of the running polling coroutine. Each restart stops the previous one first, so two
	/// never run at once.
	/// </summary>
	private Coroutine horizontalPressing;

    #endregion Components

    #region public methods

    public void EnableButton(bool isEnable)
    {
        if (!isEnable)
        {
            // Disabling also clears both horizontal flags, so a button held during the switch is
            // not still pressed when input returns.
            if (horizontalPressing != null) StopCoroutine(horizontalPressing);
			
			isPressRight = false;
			isPressLeft = false;
        }
        else
        {
			// not activeでは起動してくれないので。
            if (horizontalPressing != null) StopCoroutine(horizontalPressing);
            horizontalPressing = StartCoroutine(HorizontalButtonPressing());
        }
		
        // Each button is switched in four ways: object active state, UIButton, UIEventTrigger and
        // BoxCollider. A disabled button therefore neither shows nor receives touches.
        leftButton.gameObject.SetActive(isEnable);
        leftButton.GetComponent<UIButton>().enabled = isEnable;
        leftButton.GetComponent<UIEventTrigger>().enabled = isEnable;
        leftButton.GetComponent<BoxCollider>().enabled = isEnable;

        rightButton.gameObject.SetActive(isEnable);
        rightButton.GetComponent<UIButton>().enabled = isEnable;
        rightButton.GetComponent<UIEventTrigger>().enabled = isEnable;
        rightButton.GetComponent<BoxCollider>().enabled = isEnable;

        attackButton.gameObject.SetActive(isEnable);
        attackButton.GetComponent<UIButton>().enabled = isEnable;
        attackButton.GetComponent<UIEventTrigger>().enabled = isEnable;
        attackButton.GetComponent<BoxCollider>().enabled = isEnable;

        jumpButton.gameObject.SetActive(isEnable);
        jumpButton.GetComponent<UIButton>().enabled = isEnable;
        jumpButton.GetComponent<UIEventTrigger>().enabled = isEnable;
        jumpButton.GetComponent<BoxCollider>().enabled = isEnable;
        
        canPress = isEnable;
    }

    #endregion public methods

    #region MonoBehaviour methods

    private void Start()
    {
        var rangeType = PlayerPrefs.GetInt("KeyControllerRange", 0);
        var sizeType = PlayerPrefs.GetInt("KeyControllerSize", (int)DataConst.KeyControllerSize.NORMAL);
        // Offsets are added to the anchors placed in the scene, so this layout must be applied
        // only once. A size value outside the three cases leaves the buttons as placed. Only a
        // range equal to LARGE widens the spacing.
        switch ((DataConst.KeyControllerSize)sizeType)
        {
            case DataConst.KeyControllerSize.SMALL:
                // lR ... 0, rR ... +20, aR ... -20, jR ... 0:
                var add = (rangeType == (int)DataConst.KeyControllerRange.LARGE) ? 20 : 0;
                this.rightButton.GetComponent<UISprite>().leftAnchor.absolute += add;
                this.rightButton.GetComponent<UISprite>().rightAnchor.absolute += add;
                this.attackButton.GetComponent<UISprite>().leftAnchor.absolute -= add;
                this.attackButton.GetComponent<UISprite>().rightAnchor.absolute -= add;
                break;
            case DataConst.KeyControllerSize.NORMAL:
                // lR ... +10, rR ... +60, aR ... -40, jR ... +10:
                var min = (rangeType == (int)DataConst.KeyControllerRange.LARGE) ? 60 : 40;
                this.leftButton.transform.localScale = Vector3.one * 1.2f;
                this.leftButton.GetComponent<UISprite>().topAnchor.absolute += 10;
                this.leftButton.GetComponent<UISprite>().bottomAnchor.absolute += 10;
                this.leftButton.GetComponent<UISprite>().leftAnchor.absolute += 10;
                this.leftButton.GetComponent<UISprite>().rightAnchor.absolute += 10;

                this.rightButton.transform.localScale = Vector3.one * 1.2f;
                this.rightButton.GetComponent<UISprite>().topAnchor.absolute += 10;
                this.rightButton.GetComponent<UISprite>().bottomAnchor.absolute += 10;
                this.rightButton.GetComponent<UISprite>().leftAnchor.absolute += 10 + min;
                this.rightButton.GetComponent<UISprite>().rightAnchor.absolute += 10 + min;

                this.attackButton.transform.localScale = Vector3.one * 1.2f;
                this.attackButton.GetComponent<UISprite>().topAnchor.absolute += 10;
                this.attackButton.GetComponent<UISprite>().bottomAnchor.absolute += 10;
                this.attackButton.GetComponent<UISprite>().leftAnchor.absolute -= min;
                this.attackButton.GetComponent<UISprite>().rightAnchor.absolute -= min;

                this.jumpButton.transform.localScale = Vector3.one * 1.2f;
                this.jumpButton.GetComponent<UISprite>().topAnchor.absolute += 10;
                this.jumpButton.GetComponent<UISprite>().bottomAnchor.absolute += 10;
                this.jumpButton.GetComponent<UISprite>().leftAnchor.absolute -= 10;
                this.jumpButton.GetComponent<UISprite>().rightAnchor.absolute -= 10;
                break;
            case DataConst.KeyControllerSize.LARGE:
                // lR ... +20, rR ... +80, aR ... -60, jR ... +20:
                var max = (rangeType == (int)DataConst.KeyControllerRange.LARGE) ? 80 : 60;
                this.leftButton.transform.localScale = Vector3.one * 1.4f;
                this.leftButton.GetComponent<UISprite>().topAnchor.absolute += 20;
                this.leftButton.GetComponent<UISprite>().bottomAnchor.absolute += 20;
                this.leftButton.GetComponent<UISprite>().leftAnchor.absolute += 20;
                this.leftButton.GetComponent<UISprite>().rightAnchor.absolute += 20;
                
                this.rightButton.transform.localScale = Vector3.one * 1.4f;
                this.rightButton.GetComponent<UISprite>().topAnchor.absolute += 20;
                this.rightButton.GetComponent<UISprite>().bottomAnchor.absolute += 20;
                this.rightButton.GetComponent<UISprite>().leftAnchor.absolute += 20 + max;
                this.rightButton.GetComponent<UISprite>().rightAnchor.absolute += 20 + max;

                this.attackButton.transform.localScale = Vector3.one * 1.4f;
                this.attackButton.GetComponent<UISprite>().topAnchor.absolute += 20;
                this.attackButton.GetComponent<UISprite>().bottomAnchor.absolute += 20;
                this.attackButton.GetComponent<UISprite>().leftAnchor.absolute -= max;
                this.attackButton.GetComponent<UISprite>().rightAnchor.absolute -= max;

                this.jumpButton.transform.localScale = Vector3.one * 1.4f;
                this.jumpButton.GetComponent<UISprite>().topAnchor.absolute += 20;
                this.jumpButton.GetComponent<UISprite>().bottomAnchor.absolute += 20;
                this.jumpButton.GetComponent<UISprite>().leftAnchor.absolute -= 20;
                this.jumpButton.GetComponent<UISprite>().rightAnchor.absolute -= 20;

                break;
        }
    }

	public void SetInputHorizontalDelegate(HorizontalInputDelegate d)
	{
		// Stored before the coroutine starts, because HorizontalButtonPressing checks the delegate
		// on entry and ends at once if it is null.
		inputHorizontalButton = d;
		
		if (d != null)
		{
			if (horizontalPressing != null) StopCoroutine(horizontalPressing);
			horizontalPressing = StartCoroutine(HorizontalButtonPressing());
		}
		else
		{
			if (horizontalPressing != null) StopCoroutine(horizontalPressing);
		}
	}

    public void OnLeftButtonPressed()
    {
        isPressLeft = true;
    }

    public void OnLeftButtonReleased()
    {
        isPressLeft = false;
    }

    public void OnRightButtonPressed()
    {
        isPressRight = true;
    }

    public void OnRightButtonReleased()
    {
        isPressRight = false;
    }

	// ボタン押しっぱなしの処理を行う
	private IEnumerator HorizontalButtonPressing()
	{
		// With no delegate at start, the coroutine finishes immediately and must be restarted
		// through SetInputHorizontalDelegate or EnableButton.
		if (inputHorizontalButton != null)
		{
			while (true)
            {
                var state = HorizontalState.Neutral;

                // Left takes priority: with both flags set the state is Left. With neither set it
                // is Neutral, which is also reported every frame.
                if (this.isPressLeft)
                {
                    state = HorizontalState.Left;
                }
                else if (this.isPressRight)
                {
                    state = HorizontalState.Right;
                }

				if (inputHorizontalButton != null)
				{
                    inputHorizontalButton(state);
				}
				// Yielding null resumes next frame, so the delegate runs once per frame while
				// polling is active.
				yield return null;
			}
		}
	}
    
    public void OnAttackButtonPressed()
    {
        if (inputAttackButton != null)
        {
            inputAttackButton(true);
        }
    }

    public void OnAttackButtonReleased()
    {
        if (inputAttackButton != null)
        {
            inputAttackButton(false);
        }
    }

    public bool attackButtonEnable
    {
        // Reads and toggles only the object's active state, unlike EnableButton, which also
        // switches the components.
        get { return attackButton.activeSelf; }
        set
        {
            attackButton.SetActive(value);
        }
    }

    public void OnJumpButtonPressed()
    {
        if (inputJumpButton != null)
        {
            inputJumpButton(true);
            isPressJump = true;
        }
    }

    public void OnJumpButtonReleased()
    {
        if (inputJumpButton != null)
        {
            inputJumpButton(false);
            isPressJump = false;
        }
    }
    
    #endregion MonoBehaviour methods
}
