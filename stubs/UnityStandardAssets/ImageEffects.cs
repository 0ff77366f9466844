// Stand-in for the Standard Assets image effect that twirls the camera's picture (Twirl, the drunk camera's
// effect): a component on the camera that is switched on and off; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Twirl : MonoBehaviour
	{
	}
}
