/*
 * Polls the animation root every frame and emits each time the named animation goes from not
 * playing to playing.
 */
using System;
using UniRx;

/// <summary>
/// SpriteStudioのルートの再生をストリームにする
/// </summary>
public static class ObservableSpriteStudioRoot {
	/// <summary>
	/// その名前のアニメーションが再生を始めるたびに流れる(毎フレーム見る)
	/// </summary>
	public static IObservable<Unit> ObserveStart(Script_SpriteStudio_Root root, string animationName) {
		// The index is looked up once, when ObserveStart is called.
		int index = root.IndexGetAnimation(animationName);
		return Observable.EveryUpdate()
			.Select(_ => root.StatusIsPlaying && root.IndexAnimation == index)
			.DistinctUntilChanged()
			.Where(playing => playing)
			.AsUnitObservable();
	}
}
