using UnityEngine;
using System.Collections;
using Utilities;
using Utilities.Jallerio;

public class InputController : MonoBehaviour {

    private bool isInputHorizontal;
    public BoolDelegate inputAttackButton, inputJumpButton;
    public bool isPressJump = false;
    public InputController.HorizontalInputDelegate inputHorizontalButton;
    public GameObject attackButton;
    public bool attackButtonEnable = true;

    /// <summary>
    /// Turns on or off the colliders under each direct child, so buttons cannot be pressed during
    /// the character change.
    /// </summary>
    public void EnableButton(bool enabled)
    {
        foreach(Transform child in transform)
        {
            var cols = child.GetComponentsInChildren<Collider2D>();
            foreach (var col in cols) col.enabled = enabled;
        }

    }

    public void OnAttackButton(bool isPress)
    {
        if (attackButtonEnable)
        {
            if (inputAttackButton != null) inputAttackButton(isPress);
        }
    }

    public void OnJumpButton(bool isPress)
    {
        if (inputJumpButton != null) inputJumpButton(isPress);
    }

    public void SetInputHorizontalDelegate(InputController.HorizontalInputDelegate d)
    {
        inputHorizontalButton = d;
    }

    public void OnInputHorizontal(HorizontalState state)
    {
        if (inputHorizontalButton != null)
            this.inputHorizontalButton(state);
    }

    private void Awake()
    {
    }

    /// <summary>
    /// Waits one frame before each message, so other objects finish Awake and Start first. init
    /// runs before PlayerInit, and both go to this object's components.
    /// </summary>
    IEnumerator Start()
    {
        yield return 0;
        gameObject.SendMessage("init");
        yield return 0;
        gameObject.SendMessage("PlayerInit");
        yield break;
    }

    void Update()
    {
    }

    public InputController.AttackState attackState;

    public enum AttackState
    {
        Normal = 0,
        ButtonJump = 1,
        ButtonAttack = 2
    }

    public delegate void HorizontalInputDelegate(HorizontalState state);
}
