namespace Utilities.Jallerio {
	// 引数なしのコールバック
	public delegate void VoidDelegate();
	// on/offのコールバック
	public delegate void BoolDelegate(bool isOn);
}
