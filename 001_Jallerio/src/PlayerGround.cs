/*
 * Contact sensors for the player's trigger colliders: the abstract base records solid colliders
 * entering its trigger and forgets them on exit, and the ground sensor turns that into a grounded
 * flag once per StatusUpdate. Switching sensing off reports no contact while keeping the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Common
{
    public enum GroundState
    {
        Ground,
        Slope,
    }

    public enum SlopeState
    {
        Unslope,
        UpGentleSlope,
        UpSteepSlope,
        DownGentleSlope,
        DownSteepSlope,
    }

    /// <summary>
    /// プレイヤーの判定用トリガー(足元、正面)が触れている、すり抜けないコライダー
    /// </summary>
    public abstract class PlayerContactSensor : MonoBehaviour
    {
        /// <summary>
        /// Each collider is held once; trigger colliders are never added.
        /// </summary>
        protected readonly List<Collider2D> contacts = new List<Collider2D>();
        protected bool isSensing = true;

        /// <summary>消えた、無効になったコライダーを外す</summary>
        protected void RefreshContacts()
        {
            // Removes colliders destroyed, disabled or deactivated since they entered, whether or
            // not an exit event arrived for them.
            contacts.RemoveAll(c => c == null || !c.enabled || !c.gameObject.activeInHierarchy);
        }

        protected bool IsTouching
        {
            get { return isSensing && contacts.Count > 0; }
        }

        void OnTriggerEnter2D(Collider2D col)
        {
            // The Contains check keeps a collider from being counted twice.
            if (!col.isTrigger && !contacts.Contains(col)) contacts.Add(col);
        }

        void OnTriggerExit2D(Collider2D col)
        {
            contacts.Remove(col);
        }
    }

    /// <summary>
    /// プレイヤーの足元判定
    /// </summary>
    public class PlayerGround : PlayerContactSensor
    {
        public GroundState frontState = GroundState.Ground;
        public GroundState rearState = GroundState.Ground;
        public SlopeState slopeState = SlopeState.Unslope;
        bool isGround;
        bool isDashing;

        public bool IsGround
        {
            get { return isGround; }
        }

        /// <summary>フレームごとの更新(接地状態を確定する)</summary>
        public void StatusUpdate()
        {
            RefreshContacts();
            // isGround changes only here, so between updates it keeps the last value.
            isGround = IsTouching;
        }

        /// <summary>空中で壁に張り付いている間は接地判定を止める</summary>
        public void OnGrounder(bool enable)
        {
            isSensing = enable;
        }

        public void OnDashing(bool dashing)
        {
            isDashing = dashing;
        }
    }
}
