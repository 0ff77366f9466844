// Stand-in for the Everyplay SDK (gameplay recording and sharing): there is no recorder here. It keeps
// the recording state and the metadata it is given, and logs the sharing modal.
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
	public delegate void FaceCamRecordingPermissionDelegate(bool granted);

	public static event FaceCamRecordingPermissionDelegate FaceCamRecordingPermission;

	static bool recording, paused;
	static readonly Dictionary<string, object> metadata = new Dictionary<string, object>();

	/// <summary>There is no microphone here, so the permission is refused.</summary>
	public static void FaceCamRequestRecordingPermission() => FaceCamRecordingPermission?.Invoke(false);

	/// <summary>0: a phone.</summary>
	public static int GetUserInterfaceIdiom() => 0;

	public static bool IsRecording() => recording;
	public static bool IsPaused() => paused;

	public static void StartRecording()
	{
		recording = true;
		paused = false;
	}

	public static void StopRecording() => recording = paused = false;
	public static void PauseRecording() => paused = recording;
	public static void ResumeRecording() => paused = false;

	public static void SetMetadata(string key, object val) => metadata[key] = val;

	public static void SetMetadata(Dictionary<string, object> dict)
	{
		foreach (var kv in dict) metadata[kv.Key] = kv.Value;
	}

	public static void ShowSharingModal()
	{
		var entries = new List<string>();
		foreach (var kv in metadata) entries.Add(kv.Key + "=" + kv.Value);
		Debug.Log("Everyplay.ShowSharingModal: " + string.Join(", ", entries.ToArray()));
	}
}
