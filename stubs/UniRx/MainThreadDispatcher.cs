// Stand-in for UniRx.MainThreadDispatcher: a kept object on which UniRx runs its coroutines.
using System.Collections;
using UnityEngine;

namespace UniRx
{
	public sealed class MainThreadDispatcher : MonoBehaviour
	{
		static MainThreadDispatcher instance;

		static MainThreadDispatcher Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new GameObject("MainThreadDispatcher").AddComponent<MainThreadDispatcher>();
					DontDestroyOnLoad(instance.gameObject);
				}
				return instance;
			}
		}

		public static new Coroutine StartCoroutine(IEnumerator routine) => ((MonoBehaviour)Instance).StartCoroutine(routine);
	}
}
