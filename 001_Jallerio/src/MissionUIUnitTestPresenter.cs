/*
 * Holds only a MissionUI reference, and MissionUIPresenter enables it in unit-test builds.
 */
using UniRx;
using UnityEngine;

public sealed class MissionUIUnitTestPresenter : MonoBehaviour
{
	public MissionUI ui;
}
