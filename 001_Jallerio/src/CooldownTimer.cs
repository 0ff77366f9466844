/*
 * Subscribers get one notification per whole cooldown period elapsed since LastTime; the remainder
 * carries over to the next call.
 */
using System;
using UniRx;

/// <summary>
/// クールダウンタイマー。UpdateTime で渡した時刻が LastTime から cooldown を過ぎるたびに通知し、
/// LastTime を cooldown ずつ進める(長く止まっていた分は同じ呼び出しでまとめて通知される)
/// </summary>
public class CooldownTimer : IObservable<Unit>, IDisposable
{
	readonly TimeSpan cooldown;
	readonly Subject<Unit> elapsed = new Subject<Unit>();

	public CooldownTimer(TimeSpan cooldown, DateTimeOffset lastTime)
	{
		this.cooldown = cooldown;
		LastTime = lastTime;
	}

	public DateTimeOffset LastTime { get; private set; }

	public void UpdateTime(DateTimeOffset now)
	{
		// A zero or negative cooldown never fires, which avoids an endless loop; with cooldown
		// 10s, LastTime 0s and now 25s it fires twice and leaves LastTime at 20s.
		while (cooldown > TimeSpan.Zero && now - LastTime >= cooldown)
		{
			LastTime += cooldown;
			elapsed.OnNext(Unit.Default);
		}
	}

	public IDisposable Subscribe(IObserver<Unit> observer)
	{
		return elapsed.Subscribe(observer);
	}

	public void Dispose()
	{
		elapsed.OnCompleted();
	}
}
