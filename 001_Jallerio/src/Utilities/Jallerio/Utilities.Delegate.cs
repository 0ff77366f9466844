namespace Utilities.Jallerio {
	// 引数なしのコールバック
	public delegate void VoidDelegate();
}
