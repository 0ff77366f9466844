namespace Utilities.Jallerio {
	// 引数なしのコールバック
	public delegate void VoidDelegate();
	public delegate void BoolDelegate(bool result);
	public delegate void StringDelegate(string text);
	// 通信の結果
	public delegate void ResponseDelegate(UnityEngine.WWW response);
	public delegate void IntegerDelegate(int value);
	public delegate void GameObjectDelegate(UnityEngine.GameObject target);
}
