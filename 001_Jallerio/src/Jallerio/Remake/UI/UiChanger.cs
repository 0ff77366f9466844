/*
 * Base for panels that are shown or hidden by toggling active state and moving between
 * _showPosition and a far-off position. Awake picks the starting state from _defaultHide. Show is
 * virtual, so subclasses such as StagePanel and StaminaPanel refresh their labels whenever they
 * are shown, including when Awake shows them.
 */
using System;
using UnityEngine;
using UniRx;

namespace Jallerio.Remake.UI
{
    public class UiChanger : MonoBehaviour
    {
        [SerializeField]
        bool _defaultHide;

        [SerializeField]
        Vector3 _showPosition;

        /// <summary>
        /// An off-screen position used while hidden.
        /// </summary>
        readonly static Vector3 HidePosition = new Vector3()
        {
            x = 3000,
            y = 10000,
            z = 0
        };

        void Awake()
        {
            if(_defaultHide)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        public virtual void Show(UnityEngine.Object obj = null)
        {
            // The object is activated before it is moved into place.
            gameObject.SetActive(true);
            gameObject.transform.localPosition = _showPosition;
        }

        public void Hide()
        {
            // The object is moved away before it is deactivated.
            gameObject.transform.localPosition = HidePosition;
            gameObject.SetActive(false);
        }
    }
}
