/*
 * Shared callback delegate types, such as the parameterless VoidDelegate used by block triggers
 * and follow requests.
 */
namespace Utilities.Jallerio {
	// 引数なしのコールバック
	public delegate void VoidDelegate();
	public delegate void BoolDelegate(bool result);
	public delegate void StringDelegate(string text);
	public delegate void IntegerDelegate(int value);
	public delegate void GameObjectDelegate(UnityEngine.GameObject obj);
	// 通信の結果
	public delegate void ResponseDelegate(UnityEngine.WWW response);
}
