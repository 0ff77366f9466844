/// <summary>
/// ダイアログのボタンの色
/// </summary>
public enum DDButtonColor
{
    White,
    Red,
    Blue,
    Green,
    DarkGray,
    SkyBlue,
}

/// <summary>
/// ShowDialogAsyncで出すボタン
/// </summary>
public enum DialogButtons
{
    OK,
    OKCancel,
    YesNo,
}

/// <summary>
/// 押されたボタン
/// </summary>
public enum DialogResult
{
    OK,
    Cancel,
}

/// <summary>
/// 年齢入力ダイアログの表示(課金確認/生年月日の入力/生年月日の確認)
/// </summary>
public enum DialogAgeStatus
{
    PaymentConfirm,
    AgeInput,
    AgeInputConfirm,
}
