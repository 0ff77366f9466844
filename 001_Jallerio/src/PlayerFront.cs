/*
 * Front wall sensor on the shared contact sensor: a wall counts while sensing is on and a solid
 * collider is touched, and sliding also needs horizontal input. StatusUpdate runs each frame to
 * drop stale contacts and store the input direction.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// 壁ジャンプの状態(Forced:壁から離れる操作不能時間、Activate:次の壁ジャンプ待ち)
    /// </summary>
    public enum WallJumpState
    {
        Nothing,
        Forced,
        Activate,
    }

    /// <summary>
    /// プレイヤーの正面の壁判定
    /// </summary>
    public class PlayerFront : PlayerContactSensor
    {
        HorizontalState direction = HorizontalState.Neutral;

        public bool IsFrontWall
        {
            get { return IsTouching; }
        }

        /// <summary>壁に向かって入力している間は壁を滑り落ちる</summary>
        public bool IsWallSliding
        {
            get { return IsFrontWall && direction != HorizontalState.Neutral; }
        }

        public bool CanWallJumping
        {
            get { return IsFrontWall; }
        }

        public void OnFrontWall(bool enable)
        {
            // Turning sensing off hides the wall without clearing contacts, so turning it back on
            // restores them.
            isSensing = enable;
        }

        public void StatusUpdate(HorizontalState state)
        {
            RefreshContacts();
            direction = state;
        }
    }
}
