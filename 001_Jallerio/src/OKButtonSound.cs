/*
 * Plays the "ButtonPositive" sound effect when this object receives an OnClick message.
 */
using UnityEngine;

/// <summary>
/// OKボタンの効果音
/// </summary>
public class OKButtonSound : MonoBehaviour
{
    void OnClick()
    {
        SoundManager.PlaySE("ButtonPositive", 1, 0, false);
    }
}
