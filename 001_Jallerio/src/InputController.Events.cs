/*
 * Forwards attack, jump and horizontal presses to delegates assigned from outside, skipping any
 * delegate that is unset; attack presses go through only while attackButtonEnable is true.
 */
using UnityEngine;
using System.Collections;
using Utilities;
using Utilities.Jallerio;

public partial class InputController : MonoBehaviour {

    private bool isInputHorizontal;

    public void OnAttackButton(bool isPress)
    {
        // PlayerControl turns this gate on in AttackItemGet and off in AttackItemLost, so attack
        // presses are dropped while no weapon is held.
        if (attackButtonEnable)
        {
            if (inputAttackButton != null) inputAttackButton(isPress);
        }
    }

    public void OnJumpButton(bool isPress)
    {
        if (inputJumpButton != null) inputJumpButton(isPress);
    }

    public void OnInputHorizontal(HorizontalState state)
    {
        if (inputHorizontalButton != null)
            this.inputHorizontalButton(state);
    }

    private void Awake()
    {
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
}
