/*
 * Turns NGUI presses on the stage collider into edit actions through StageEditLogic. Press records
 * a point. Any drag pans the camera or moves a lifted part, and holding still for CHARGETIME lifts
 * the part at that point. On release a lifted part is erased or moved; if nothing moved, the
 * selected tool is applied at the press point.
 */
using UnityEngine;

/// <summary>
/// ステージ編集のタッチ(ステージを覆うコライダーにアタッチ)
/// タップしたマスに選んだパーツ(editPartsKey)を置く。消しゴム("0")なら消し、プレイヤー位置の編集中ならスタート位置にする
/// 置いたパーツを長押し(CHARGETIME秒)すると持ち上がり、ゴミ箱の上で離すと消え、空いたマスの上で離すとそこへ動く。それ以外のドラッグはカメラを動かす
/// </summary>
public class EditItem : MonoBehaviour
{
    /// <summary>
    /// ドラッグ感度(画面の1ピクセルで動く距離)
    /// </summary>
    public static float SENSITIVE = 0.02f;

    /// <summary>
    /// 置いたパーツを持ち上げるまでの長押しの秒数
    /// </summary>
    public static float CHARGETIME = 0.5f;

    /// <summary>
    /// 置くパーツのキー("0"は消しゴム、"-1"はなし)
    /// </summary>
    public string editPartsKey = "-1";

    public StageEditLogic logic;
    public StageEditCamera editCamera;
    public Trash trash;

    private bool isPressing;
    private float pressTime;
    private Vector3 pressPosition;
    private GameObject holding;
    private Vector3 holdingFrom;

    // NGUIのタッチ(押した位置はUICamera.lastHit)
    void OnPress(bool isPress)
    {
        // lastHit is the raycast hit of this press, so x and y are world coordinates on the
        // collider.
        if (isPress) Press(UICamera.lastHit.point.x, UICamera.lastHit.point.y);
        else Release();
    }

    void OnDrag(Vector2 delta)
    {
        if (!isPressing) return;
        logic.isTouchMove = true;
        // Screen delta is multiplied by SENSITIVE, so 50 pixels moves 1 unit.
        if (holding != null) holding.transform.position += (Vector3)(delta * SENSITIVE);
        else editCamera.AddCameraPosition(-delta.x * SENSITIVE, -delta.y * SENSITIVE);
    }

    void Update()
    {
        // Once any drag happens the lift timer stops, so a drag never turns into a lift.
        if (!isPressing || holding != null || logic.isTouchMove) return;
        pressTime += Time.deltaTime;
        if (pressTime >= CHARGETIME)
        {
            holding = logic.PartsAt(pressPosition);
            // An empty cell keeps the timer past its limit, so this lookup repeats every frame
            // until release.
            if (holding == null) return;
            holdingFrom = holding.transform.position;
            holding.transform.localScale = Vector3.one * logic.DraggingScale;
        }
    }

    /// <summary>
    /// ステージの一点(ワールド座標)を押す。パレットなどUIを触っている間は受け付けない
    /// </summary>
    public void Press(float x, float y)
    {
        if (logic.isTouchUIFrame || logic.isClickingEraser) return;
        isPressing = true;
        pressTime = 0f;
        pressPosition = new Vector3(x, y, 0f);
        logic.isTouchMove = false;
    }

    /// <summary>
    /// 離す。持ち上げたパーツはゴミ箱の上なら消し、空いたマスの上ならそこへ動かし、そうでなければ元のマスに戻す。動かさずに離せばタップ
    /// </summary>
    public void Release()
    {
        if (!isPressing) return;
        isPressing = false;
        if (holding != null)
        {
            holding.transform.localScale = Vector3.one;
            var dropPosition = holding.transform.position;
            // The part is put back first; the logic then erases or moves it using the original
            // press cell.
            holding.transform.position = holdingFrom;
            if (trash.IsHover) logic.EraseParts(pressPosition);
            else logic.MoveParts(pressPosition, dropPosition);
            holding = null;
        }
        else if (!logic.isTouchMove)
        {
            // Setting the start position takes priority over the selected part or the eraser.
            if (logic.SelectedStateEditPlayerPos == SelectState.Selected) logic.SetStartPosition(pressPosition);
            else if (editPartsKey == DefaultPartsKey.Eraser) logic.EraseParts(pressPosition);
            else if (editPartsKey != "-1") logic.PutParts(editPartsKey, pressPosition);
        }
        trash.IsHover = false;
    }
}
