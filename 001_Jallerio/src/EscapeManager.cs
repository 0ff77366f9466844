/*
 * Gives scoped subscriptions to the Escape key in which only the newest open session is told of a
 * press. Sessions are kept in start order. The first session starts a per-frame key check, and
 * ending the last one stops it.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// 戻るキー(AndroidのBack/Escape)のセッション。押されると通知され、Disposeで終わる
/// </summary>
public interface IEscapeSession : IObservable<Unit>, IDisposable
{
}

/// <summary>
/// 戻るキーの管理。最後に始まったセッションだけが押されたことを受け取る
/// </summary>
public sealed class EscapeManager
{
    public static EscapeManager Default { get; } = new EscapeManager();

    readonly List<Session> sessions = new List<Session>();
    IDisposable keyWatch;

    public IEscapeSession BeginSession()
    {
        var session = new Session(this);
        sessions.Add(session);
        if (keyWatch == null)
        {
            keyWatch = Observable.EveryUpdate()
                .Where(_ => Input.GetKeyDown(KeyCode.Escape) && sessions.Count > 0)
                .Subscribe(_ => sessions[sessions.Count - 1].subject.OnNext(Unit.Default));
        }
        return session;
    }

    void End(Session session)
    {
        // セッションがなくなったらキーを見るのをやめる
        if (sessions.Remove(session) && sessions.Count == 0)
        {
            keyWatch.Dispose();
            keyWatch = null;
        }
    }

    sealed class Session : IEscapeSession
    {
        readonly EscapeManager manager;
        internal readonly Subject<Unit> subject = new Subject<Unit>();

        public Session(EscapeManager manager)
        {
            this.manager = manager;
        }

        public IDisposable Subscribe(IObserver<Unit> observer)
        {
            return subject.Subscribe(observer);
        }

        public void Dispose()
        {
            manager.End(this);
            subject.OnCompleted();
        }
    }
}
