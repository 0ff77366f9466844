using System.Collections.Generic;

/// <summary>
/// 左右入力(値は向きの符号、Input.GetAxisRawの値をそのままキャストする)
/// </summary>
public enum HorizontalState {
	Left = -1,
	Neutral = 0,
	Right = 1,
}

/// <summary>
/// ジャンプの種類
/// </summary>
public enum JumpPattern {
	Normal,
	Wall,
	Enemy,
	JumpBlock,
	JumpBlockX,
	JumpBlockXRight,
	JellyFoot,
	JellyHead,
	JellyHorizontal,
}

/// <summary>
/// リザルト画面のボタン
/// </summary>
public enum GRPBIndex {
	NextStage,
	RetryStage,
	GameEnd,
	GameCountinue,
	MovieShare,
	Share,
}

/// <summary>
/// リザルトパネルの表示スタイル
/// </summary>
public enum PanelStyle {
	StageClear,
}

/// <summary>
/// 失敗パネルのボタン構成。リトライかやめるかはOK/キャンセルと同じ構成
/// </summary>
public enum StageFailurePanelMode {
	DialogOkCancel,
	RetryOrCancel = DialogOkCancel,
	VideoRetryOrCancel,
	CancelOnly,
}

/// <summary>
/// プレイアイテム(手裏剣、変わり身、無敵など)
/// </summary>
[System.Serializable]
public class PlayItem {
	public enum State {
		Nothing,
		UnSet = Nothing,
		Stay,
		StageGet,
	}
}

/// <summary>
/// ステージ内のギミックの状態(パーツキーごと)。ワールド開始時に消す
/// </summary>
public class GimmickDetailManager : Dictionary<string, object> {
}
