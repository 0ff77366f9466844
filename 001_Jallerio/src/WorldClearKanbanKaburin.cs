/*
 * Offers a one-time rewarded-video coin bonus on the world-clear screen. On first subscription it
 * waits for button clicks; a click plays a sound, shows a video ad and, if a reward comes back,
 * adds extra free coins, then hides the button and shows a localized line. It then emits the
 * boosted total and completes.
 */
using System;
using UniRx;
using UnityEngine;
using UniRxExtensions;

public class WorldClearKanbanKaburin : MonoBehaviour
{
	public UIButton button;
	public UILabel text;
	/// <summary>
	/// Set on first subscription, so any later subscription completes at once without emitting.
	/// </summary>
	bool shown;
	
	public IObservable<int> ShowAsync(int resultCoins)
	{
		return Observable.Create<int>(delegate(IObserver<int> observer)
		{
			if (this.shown)
			{
				observer.OnCompleted();
				return Disposable.Empty;
			}
			this.shown = true;
			double coinRate = RemoteConfig.VideoWorldClearCoinRate();
			return this.button.onClick.AsObservable().Select(delegate(Unit _)
			{
				SoundManager.PlaySE("WorldClear009", 1f, 0f, false);
				IVideoAdConfirmation confirmation = VideoAdConfirmation.OK();
				return VideoAd.ShowAsync(VideoAdConfig.Ads.LoadWorldClear(), confirmation, false)
					.SingleOrDefault()
					.Where(reward => reward != null)
					.ContinueWith(__ =>
					{
						int extraCoins = (int)Math.Round(resultCoins * (coinRate - 1.0));
						return SingletonMonoBehaviour<GameMaster>.Instance.AddFreeCoinsAsync(extraCoins);
					})
					.Do(__ =>
					{
						this.button.enabled = false;
						this.button.gameObject.SetActive(false);
						this.text.text = Localization.Get("game_clear_result_advoice_" + (10 + WorldManager.clearCharacter).ToString("000"), true);
					});
			}).SwitchFirst().TakeUntilDestroy(this.gameObject).Subscribe(delegate(ObservableApis.AddCoinsResult _)
			{
				observer.OnNext((int)Math.Round(resultCoins * coinRate));
				observer.OnCompleted();
			}, delegate(Exception error)
			{
				// API errors end the sequence quietly; any other error is passed on.
				if (error is ApiErrorException)
				{
					observer.OnCompleted();
				}
				else
				{
					observer.OnError(error);
				}
			});
		});
	}
	
	/// <summary>
	/// With x running from -1 to 1, t=0 gives from, t=1 gives to, and t=0.5 gives the midpoint plus
	/// the full height.
	/// </summary>
	static Vector3 Parabola(float t, Vector3 from, Vector3 to, Vector3 height)
	{
		float x = t * 2f - 1f;
		return from + (to - from) * t + height * (1f - x * x);
	}
}
