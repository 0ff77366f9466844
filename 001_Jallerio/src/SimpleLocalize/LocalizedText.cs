/*
 * Every time the object is enabled, sets its Text to the localized string for key, then sends
 * OnSimpleLocalize to this object's components so they can adjust the text; no receiver is
 * required.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SimpleLocalize
{
    /// <summary>
    /// uGUIのTextをキーの文言にし、OnSimpleLocalizeで知らせる(名前の差し込みなどはそれを受けて行う)
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class LocalizedText : MonoBehaviour
    {
        public string key;

        void OnEnable()
        {
            GetComponent<Text>().text = Localization.Get(key);
            SendMessage("OnSimpleLocalize", null, SendMessageOptions.DontRequireReceiver);
        }
    }
}
