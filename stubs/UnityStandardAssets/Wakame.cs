// Stand-in for the camera image effect (Standard Assets' ImageEffects) that twirls the picture: there is no
// renderer here, so it is a plain component whose enabled state is what the code sets.
namespace UnityStandardAssets.ImageEffects
{
	public class Wakame : UnityEngine.MonoBehaviour
	{
	}
}
