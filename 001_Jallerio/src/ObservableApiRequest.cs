/*
 * Turns a callback request into an observable: each subscription sends a new request; success
 * emits the response and completes, and failure errors with the path and error.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// 購読するとApiManager.Requestで送り、応答のWWWを一つ流して完了する(失敗はApiErrorException)
/// </summary>
public class ObservableApiRequest : IObservable<WWW>
{
	readonly string path;
	readonly Dictionary<string, string> param;

	public ObservableApiRequest(string path, Dictionary<string, string> param)
	{
		this.path = path;
		this.param = param;
	}

	public IDisposable Subscribe(IObserver<WWW> observer)
	{
		ApiManager.Request(SingletonMonoBehaviour<GameMaster>.Instance, path, param, (www) => {
			observer.OnNext(www);
			observer.OnCompleted();
		}, (error) => observer.OnError(new ApiErrorException(path, error)));
		// Disposing does not cancel a request already sent.
		return Disposable.Empty;
	}
}
