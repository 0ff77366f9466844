/*
 * Debug-panel entries served through one shared instance: properties read and write currency,
 * edit-drag tuning and player movement defaults, and parameterless methods switch player state,
 * grant every part or delete the save after confirmation. Scene objects are looked up on each
 * access, StageEditLogic by type and PlayerControl through the GameObject named "Player", so
 * values only apply while those objects exist. Most setters and commands wrap their work in
 * try/catch so a missing object is logged or ignored instead of breaking the panel. The nested
 * attributes carry display metadata such as labels, ranges, step and sort order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

public class SROptions
{
    /// <summary>
    /// Created once when the type loads and handed out by Current, so every caller shares one
    /// options object.
    /// </summary>
    private static readonly SROptions _current = new SROptions();

    public static SROptions Current
    {
        get { return _current; }
    }

    /// <summary>
    /// The getter shows GameMaster.Gem, while setting a value grants that amount through GetDia.
    /// </summary>
    [SROptions.DisplayName("コイン")]
    [Category("資産")]
    public int Gem
    {
        get { return GameMaster.Gem; }
        set {
            // The try covers only the synchronous part of GetDia; the response callback runs
            // later, outside it.
            try {
                GetDia (value);
            } catch (Exception e) {
                Debug.Log (e);
            }
        }
    }

    public void GetDia (int value)
    {
        // The request carries the current access token, zero for dia_count and the entered value
        // as free_dia_count.
        var parameters = new Dictionary<string, string> ()
        {
            { "access_token", SingletonMonoBehaviour<GameMaster>.Instance.access_token },
            { "dia_count", 0.ToString() },
            { "free_dia_count", value.ToString() }
        };
        ApiManager.Request (SingletonMonoBehaviour<GameManager>.Instance, "/items/dia", parameters, (response) =>
         {
             // The response JSON supplies a new access token, which replaces the stored one before
             // any later request; the entered value is then added to GameMaster.Coin, saved and
             // shown in the header.
             var result = (IDictionary)Json.Deserialize (response.text);
             SingletonMonoBehaviour<GameMaster>.Instance.access_token = (string)result ["access_token"];
             GameMaster.Coin += value;
             GameMaster.SetSaveData ();
             GameMaster.Header.ResetStatus ();
         }, null);
    }

    [SROptions.DisplayName("ドラッグ時のスケール")]
    [Category("エディット")]
    public float DragScale
    {
        get {

            // Looked up on every read, so the panel shows 0 when no StageEditLogic is in the
            // scene.
            var stageEditLogic = UnityEngine.Object.FindObjectOfType<StageEditLogic> ();
            if (stageEditLogic != null)
            {
                return stageEditLogic.DraggingScale;
            } else {
                return 0f;
            }
        }
        set {
            try {
                // With no StageEditLogic the assignment throws a NullReferenceException, which is
                // caught and logged.
                var stageEditLogic = UnityEngine.Object.FindObjectOfType<StageEditLogic> ();
                stageEditLogic.DraggingScale = value;

            } catch (Exception e) {
                Debug.Log (e);
            }
        }
    }

    [SROptions.DisplayName("ドラッグ感度")]
    [Category("エディット")]
    public float DragSensitive
    {
        get {
            // SENSITIVE and CHARGETIME are static on EditItem, so a change applies to every
            // EditItem at once.
            return EditItem.SENSITIVE;
        }
        set {
            try {
                EditItem.SENSITIVE = value;
            } catch (Exception e) {
                Debug.Log (e);
            }
        }
    }

    [SROptions.DisplayName("ドラッグ開始時間")]
    [Category("エディット")]
    public float DragCharge
    {
        get {
            return EditItem.CHARGETIME;
        }
        set {
            try {
                EditItem.CHARGETIME = value;
            } catch (Exception e) {
                Debug.Log (e);
            }
        }
    }

    [SROptions.DisplayName("ジャンプ力")]
    [Category("Paramater")]
    public float JumpPower
    {
        get {

            // Reads 0 and ignores writes while no player is found; each access repeats the name
            // lookup, as in the other movement properties.
            var pc = GetPlayerControll ();
            if (pc != null)
            {
                return pc.DefaultJumpForce;
            } else {
                return 0f;
            }
        }
        set {
            var pc = GetPlayerControll ();
            if (pc != null)
            {
                pc.DefaultJumpForce = value;
            }
        }
    }

    [SROptions.DisplayName("最大速度")]
    [Category("Paramater")]
    public float MaxSpeed
    {
        get {
            var pc = GetPlayerControll ();
            if (pc != null)
            {
                return pc.DefaultMaxSpeed;
            } else {
                return 0f;
            }
        }
        set {
            var pc = GetPlayerControll ();
            if (pc != null)
            {
                pc.DefaultMaxSpeed = value;
            }
        }
    }

    [SROptions.DisplayName("最大移動速度")]
    [Category("Paramater")]
    public float MaxMoveSpeed
    {
        get {
            var pc = GetPlayerControll ();
            if (pc != null)
            {
                return pc.DefaultMaxMoveSpeed;
            } else {
                return 0f;
            }
        }
        set {
            var pc = GetPlayerControll ();
            if (pc != null)
            {
                pc.DefaultMaxMoveSpeed = value;
            }
        }
    }

    [SROptions.DisplayName("ダッシュインターバル")]
    [Category("Paramater")]
    public float DefaultTopSpeedInterval
    {
        get {
            var pc = GetPlayerControll ();
            if (pc != null)
            {
                return pc.DefaultTopSpeedInterval;
            } else {
                return 0f;
            }
        }
        set {
            var pc = GetPlayerControll ();
            if (pc != null)
            {
                pc.DefaultTopSpeedInterval = value;
            }
        }
    }

    [SROptions.DisplayName("アギラ")]
    [Category("State")]
    public void ChangeNormal ()
    {
        // With no player, GetPlayerControll returns null and the resulting exception is swallowed
        // without a log; each state command passes false as the second ChangeState argument.
        try {
            GetPlayerControll ().ChangeState (PlayerControl.PlayerState.AGIRA, false);
        } catch (Exception e) {
        }
    }

    [SROptions.DisplayName("ピグモン")]
    [Category("State")]
    public void ChangeAgira ()
    {
        try {
            GetPlayerControll ().ChangeState (PlayerControl.PlayerState.PIGUMON, false);
        } catch (Exception e) {
        }
    }

    [SROptions.DisplayName("ミクラス")]
    [Category("State")]
    public void ChangeDash ()
    {
        try {
            GetPlayerControll ().ChangeState (PlayerControl.PlayerState.MIKULAS, false);
        } catch (Exception e) {
        }
    }

    [SROptions.DisplayName("レッドキング")]
    [Category("State")]
    public void ChangeRedking ()
    {
        try {
            GetPlayerControll ().ChangeState (PlayerControl.PlayerState.REDKING, false);
        } catch (Exception e) {
        }
    }

    [SROptions.DisplayName("ザンドリアス")]
    [Category("State")]
    public void ChangeJump ()
    {
        try {
            GetPlayerControll ().ChangeState (PlayerControl.PlayerState.ZANDORIUS, false);
        } catch (Exception e) {
        }
    }

    [SROptions.DisplayName("ゴモラ")]
    [Category("State")]
    public void ChangeGomora ()
    {
        try {
            GetPlayerControll ().ChangeState (PlayerControl.PlayerState.GOMORA, false);
        } catch (Exception e) {
        }
    }

    [SROptions.DisplayName("エレキング")]
    [Category("State")]
    public void ChangeEleking ()
    {
        try {
            GetPlayerControll ().ChangeState (PlayerControl.PlayerState.ELEKING, false);
        } catch (Exception e) {
        }
    }

    [SROptions.DisplayName("ウィンダム")]
    [Category("State")]
    public void ChangeWindum ()
    {
        try {
            GetPlayerControll ().ChangeState (PlayerControl.PlayerState.WINDUM, false);
        } catch (Exception e) {
        }
    }

    [SROptions.DisplayName("ゼットン")]
    [Category("State")]
    public void ChangeZetton ()
    {
        try {
            GetPlayerControll ().ChangeState (PlayerControl.PlayerState.ZETTON, false);
        } catch (Exception e) {
        }
    }

    private PlayerControl GetPlayerControll ()
    {
        // Find needs the exact name; a found object without a PlayerControl also yields null,
        // since GetComponent returns null.
        var player = GameObject.Find ("Player");
        if (player != null)
        {
            return player.GetComponent<PlayerControl> ();
        } else {
            return null;
        }
    }

    [SROptions.DisplayName("パーツ全解放")]
    [Category("Command")]
    public void ReleaseAllParts ()
    {
        try {
            // Leaves everything unchanged when there is no manager instance.
            if (!PartsManager.Instance) {
                return;
            }

            // Grants 100 of every master item, keyed by its PartsKey text, and saves once after
            // the loop instead of per item.
            foreach (var item in PartsManager.Instance.AllItemMasters()) {
                PartsManager.AddMyParts (item.PartsKey.ToString (), 100);
            }
            GameMaster.SetSaveData ();
            Debug.Log ("Add all items");
        } catch (Exception e) {
            Debug.LogError (e);
        }
    }

    [SROptions.DisplayName("セーブデータ削除")]
    [Category("Command")]
    public void DeleteSavedata ()
    {
        try {
            // Nothing is deleted until the first button is pressed, which deletes the save and
            // loads scene 0, the first scene in the build list; the second button's callback is
            // empty.
            var dialog = DefaultDialog.Instantiate (DialogStyle.Buttons, "セーブデータ削除", "本当に削除しますか？");
            dialog.AddButton(DDButtonColor.White, "はい", () =>
                {
                    GameMaster.DeleteSaveData ();
                    UnityEngine.SceneManagement.SceneManager.LoadScene (0);
                }
            , true);
            dialog.AddButton(DDButtonColor.White, "いいえ", () =>
                {
                      
                }
            , true);
            dialog.Show();
        } catch (Exception e) {
            Debug.LogError (e);
        }
    }

    #region OnPropertyChanged

    /// <summary>
    /// The setters in this class do not call OnPropertyChanged, so listeners only hear of changes a
    /// caller reports with this instance and the property name.
    /// </summary>
    public event SROptionsPropertyChanged PropertyChanged;

    public void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, propertyName);
        }
    }

    #endregion
    #region Attribute classes

    /// <summary>
    /// The attribute classes only keep their constructor values in readonly fields and change
    /// nothing by themselves.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        public readonly double Max;
        public readonly double Min;

        /// <summary>
        /// Arguments come min first, then max.
        /// </summary>
        public NumberRangeAttribute(double min, double max)
        {
            this.Min = min;
            this.Max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        public readonly double Increment;

        public IncrementAttribute(double increment)
        {
            this.Increment = increment;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : Attribute
    {
        public readonly int SortPriority;

        public SortAttribute(int priority)
        {
            this.SortPriority = priority;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : Attribute
    {
        /// <summary>
        /// Holds the label shown for a member; the panel entries above are labelled with it.
        /// </summary>
        public readonly string Name;

        public DisplayNameAttribute(string name)
        {
            this.Name = name;
        }
    }

    #endregion
}
