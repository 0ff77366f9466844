/// <summary>
/// 着せ替えアイテム(取るとstateのキャラクターに交代する)
/// </summary>
public class ChangeItem : ItemBase {
	public PlayerControl.PlayerState state;
}
