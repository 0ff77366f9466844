/*
 * Switches between the registered panels by hiding every panel in _uiList and then showing the
 * requested one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace Jallerio.Remake.UI
{
    public class UiChangeManager : MonoBehaviour  {
        [SerializeField]
        List<UiChanger> _uiList;

        /// <summary>
        /// The changer is shown even if it is not in _uiList, and obj is passed through to its
        /// Show.
        /// </summary>
        public void ShowPanel(UiChanger changer, UnityEngine.Object obj = null)
        {
            HideAll();
            changer.Show(obj);
        }

        void HideAll()
        {
            _uiList.ForEach(changer => {
                changer.Hide();
            });
        }
    }
}
