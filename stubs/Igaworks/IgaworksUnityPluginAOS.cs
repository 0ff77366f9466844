// Stand-in for the IGAWorks (Adbrix) Android plugin: there is no analytics service here; each call is
// logged.
using UnityEngine;

namespace IgaworksUnityAOS
{
	public static class IgaworksUnityPluginAOS
	{
		public static void InitPlugin() => Debug.Log("Igaworks.InitPlugin");

		public static class Common
		{
			public static void startSession() => Debug.Log("Igaworks.startSession");
			public static void endSession() => Debug.Log("Igaworks.endSession");
		}

		public static class Adbrix
		{
			public static void firstTimeExperience(string activityName) => Debug.Log("Igaworks.firstTimeExperience: " + activityName);
		}
	}
}
