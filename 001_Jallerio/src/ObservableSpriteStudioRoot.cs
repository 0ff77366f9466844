using System;
using UniRx;

/// <summary>
/// SpriteStudioのルートの再生をストリームにする
/// </summary>
public static class ObservableSpriteStudioRoot
{
    /// <summary>
    /// 名前のアニメーションが再生を始めるたびに流れる(ルートが破棄されたら完了)
    /// </summary>
    public static IObservable<Unit> ObserveStart(Script_SpriteStudio_Root root, string animationName)
    {
        return Observable.EveryUpdate()
            .Select(_ => root.StatusIsPlaying && root.NameAnimation == animationName)
            .DistinctUntilChanged()
            .Where(playing => playing)
            .AsUnitObservable()
            .TakeUntilDestroy(root);
    }
}
