using System;

/// <summary>
/// 動画広告を見る前の確認(true で再生する)
/// </summary>
public interface IVideoAdConfirmation
{
	IObservable<bool> Show();
}
