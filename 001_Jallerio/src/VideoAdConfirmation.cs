/*
 * Supplies a confirmation that approves at once, so the video shows without asking the player.
 */
using System;
using UniRx;

public static class VideoAdConfirmation
{
	public static IVideoAdConfirmation OK()
	{
		return OKConfirmation.Default;
	}

	class OKConfirmation : IVideoAdConfirmation
	{
		public OKConfirmation()
		{
		}

		public IObservable<bool> Show()
		{
			return Observable.Return(true);
		}

		public static OKConfirmation Default = new OKConfirmation();
	}
}
