/*
 * When the tutorial closes, writes 1 under the given PlayerPrefs key and saves, marking that
 * tutorial as seen.
 */
using UniRx;
using UnityEngine;

public class SetTutorialFlag : MonoBehaviour
{
    public TutorialPrefab tutorial;

    public string key;

    void Start()
    {
        tutorial
            .ObserveClose()
            .Subscribe(_ =>
            {
                PlayerPrefs.SetInt(key, 1);
                PlayerPrefs.Save();
            });
    }
}
