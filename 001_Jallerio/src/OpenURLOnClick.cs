using UnityEngine;

using Utilities.Jallerio;

public class OpenURLOnClick : MonoBehaviour
{
	public StringDelegate SelectedURLDelegate;

	private void OnClick()
	{
		UILabel label = GetComponent<UILabel>();

		if (label != null) {
#if UNITY_5_6_OR_NEWER
			string urlAtPosition = label.GetUrlAtPosition (UICamera.lastHit.point);
#else
			string urlAtPosition = label.GetURLAtPosition(UICamera.lastHit.point);
#endif

			if (!string.IsNullOrEmpty(urlAtPosition) && SelectedURLDelegate != null) {
				SelectedURLDelegate (urlAtPosition);
			}
		}
	}
}
