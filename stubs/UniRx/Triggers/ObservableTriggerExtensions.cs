// Stand-in for UniRx.Triggers: Update and OnDisable as observables (a trigger component on the object),
// OnDestroy from the engine's destroy of the object.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
	public static class ObservableTriggerExtensions
	{
		/// <summary>
		/// Adds no component here; UniRx adds a destroy trigger component to the object.
		/// </summary>
		public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject)
		{
			if (gameObject == null) return Observable.Return(Unit.Default);
			return Observable.Create<Unit>(observer =>
			{
				Action raise = () => { observer.OnNext(Unit.Default); observer.OnCompleted(); };
				gameObject.Destroyed += raise;
				return Disposable.Create(() => gameObject.Destroyed -= raise);
			});
		}

		public static IObservable<Unit> UpdateAsObservable(this GameObject gameObject) => Trigger<ObservableUpdateTrigger>(gameObject);
		public static IObservable<Unit> OnDisableAsObservable(this GameObject gameObject) => Trigger<ObservableDisableTrigger>(gameObject);

		static IObservable<Unit> Trigger<T>(GameObject gameObject) where T : ObservableTriggerBase
		{
			if (gameObject == null) return Observable.Empty<Unit>();
			var trigger = gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
			return Observable.TakeUntilDestroy(trigger.Subject, gameObject);
		}
	}

	public abstract class ObservableTriggerBase : MonoBehaviour
	{
		internal readonly Subject<Unit> Subject = new Subject<Unit>();
	}

	public sealed class ObservableUpdateTrigger : ObservableTriggerBase
	{
		void Update() => Subject.OnNext(Unit.Default);
	}

	public sealed class ObservableDisableTrigger : ObservableTriggerBase
	{
		void OnDisable() => Subject.OnNext(Unit.Default);
	}
}
