public static class ButtonUtils
{
    /// <summary>
    /// 押せる/押せないの切り替え
    /// </summary>
    public static void SetButtonEnabled(UIButton button, bool enabled)
    {
        button.isEnabled = enabled;
    }
}
