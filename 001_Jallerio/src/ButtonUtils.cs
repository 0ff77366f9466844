/// <summary>
/// Helpers for NGUI buttons: switching whether a button accepts presses, and tinting all of its
/// child labels white or gray.
/// </summary>
public static class ButtonUtils
{
    /// <summary>
    /// 押せる/押せないの切り替え
    /// </summary>
    public static void SetButtonEnabled(UIButton button, bool enabled)
    {
        button.isEnabled = enabled;
    }

    /// <summary>
    /// ボタンの文字色の切り替え(選ばれているタブは白、ほかは灰色)
    /// </summary>
    public static void SetLabelColor(UIButton button, bool active)
    {
        // Passing true includes inactive labels too.
        foreach (var label in button.GetComponentsInChildren<UILabel>(true))
        {
            label.color = active ? UnityEngine.Color.white : UnityEngine.Color.gray;
        }
    }
}
