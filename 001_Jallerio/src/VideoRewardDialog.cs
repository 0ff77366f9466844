/*
 * Builds a video-reward confirmation dialog and reports the player's choice as an observable.
 * Create instantiates the prefab under the first UI root on layer 18, adds the chosen character
 * playing its "Wait" animation, and plays that character's voice. Subscribing to ShowAsync shows
 * the dialog and scales it in. It then waits for OK, Cancel or an escape signal, scales out, logs
 * the matching event name if one is set, dismisses the dialog, and emits one result.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UniRxExtensions;
using Utilities.Jallerio;

using ObservableEx = UniRxExtensions.ObservableEx;
using NguiTweenExtensions = global::NguiTweenExtensions;
using NguiEventExtensions = global::NguiEventExtensions;

public sealed class VideoRewardDialog : MonoBehaviour, IVideoAdConfirmation
{
	public UIButton okButton;
	public UIButton cancelButton;
	public UILabel body;
	public TweenScale scaleTween;
	public GameObject characterContainer;
	public GameObject[] charas;

	string okEventName;
	string cancelEventName;

	public void SetBody(string body) { this.body.text = body; }
	public void SetEventNames(string okEventName, string cancelEventName) { this.okEventName = okEventName; this.cancelEventName = cancelEventName; }

	public static VideoRewardDialog Create(int characterId, string body, string okEventName = null, string cancelEventName = null)
	{
		var parent = UIRoot.list.FirstOrDefault(x => x.gameObject.layer == 18);

		var prefab = Resources.Load<VideoRewardDialog>("Dialogs/VideoRewardDialog");
		var instance = UnityEngine.Object.Instantiate(prefab);
		instance.body.text = body;
		instance.okEventName = okEventName;
		instance.cancelEventName = cancelEventName;
		instance.transform.SetParent(parent.transform, false);

		// キャラクター
		{
			// characterId indexes both charas and Config.CharaName, so it must be a valid index
			// into both arrays.
			var chara = UnityEngine.Object.Instantiate(instance.charas[characterId], instance.characterContainer.transform);
			var script = chara.GetComponent<Script_SpriteStudio_Root>();
			script.AnimationPlay(script.IndexGetAnimation("Wait"), -1, -1, 0.0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
		}

		// キャラクターボイス
		SoundManager.PlayVoice("VoiceAdDialog_" + Config.CharaName[characterId], 0.0f);

		return instance;
	}

	class ShowObservable : IObservable<DialogResult>
	{
		readonly VideoRewardDialog parent;

		public ShowObservable(VideoRewardDialog parent)
		{
			this.parent = parent;
		}

		public IDisposable Subscribe(IObserver<DialogResult> observer)
		{
			// Nothing is shown until someone subscribes, and each new subscription shows the
			// dialog again.
			DialogManager.Show(parent.gameObject);
			return parent.scaleTween.PlayForwardAsync().ContinueWith(_ => {
					// The escape session exists only while a choice is awaited; Using disposes it
					// once Take(1) completes, before the closing tween starts.
					return ObservableEx.Using<DialogResult, IEscapeSession>(
						() => EscapeManager.Default.BeginSession(),
						(IEscapeSession session) => {
							var okAsObservable = parent.okButton.onClick.AsObservable().Select(__ => DialogResult.OK);
							var cancelAsObservable = parent.cancelButton.onClick.AsObservable().Select(__ => DialogResult.Cancel);
							var escapeAsObservable = ((IObservable<Unit>)session).Select(__ => DialogResult.Cancel);
							// Take(1) lets only the first source to fire count, so an OK click
							// followed by an escape press still yields just OK.
							return Observable.Merge(okAsObservable, cancelAsObservable, escapeAsObservable).Take(1);
						});
				}).ContinueWith(result => {
					// Carries the choice through the reverse tween, so the result is reported only
					// after the dialog has finished scaling out.
					return parent.scaleTween.PlayReverseAsync().Select(_ => result);
				}).Subscribe(result => {
					if (result == DialogResult.OK)
					{
						if (!string.IsNullOrEmpty(parent.okEventName)) SendFirebaseEvent(parent.okEventName);
					}
					else
					{
						if (!string.IsNullOrEmpty(parent.cancelEventName)) SendFirebaseEvent(parent.cancelEventName);
					}
					// Dismissing before OnNext means observers receive the result after the dialog
					// has already been removed.
					DialogManager.Dismiss(parent.gameObject);
					observer.OnNext(result);
					observer.OnCompleted();
				});
		}

		static void SendFirebaseEvent(string eventName)
		{
			FirebaseUtils.LogEvent(eventName);
		}
	}

	public IObservable<DialogResult> ShowAsync()
	{
		return new ShowObservable(this);
	}

	/// <summary>
	/// Maps OK to true and Cancel to false; any other result throws.
	/// </summary>
	IObservable<bool> IVideoAdConfirmation.Show()
	{
		return ShowAsync().Select(result => {
			switch (result)
			{
			case DialogResult.OK: return true;
			case DialogResult.Cancel: return false;
			default: throw new InvalidOperationException();
			}
		});
	}
}
