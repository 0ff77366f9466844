/*
 * A single page-indicator dot for the news banner. PointOn and PointOff show or hide its highlight
 * object. Initialize is empty and Item is only stored.
 */
namespace Jallerio.Remake.UI
{
    using System;
    using Remake.Shop;
    using UnityEngine;

    [Serializable]
    public class NewsBannerDot : MonoBehaviour, IHasItem<BannerInfo>
    {
        public GameObject _enableGameObject;

        public BannerInfo Item
        {
            get;
            set;
        }

        public void Initialize()
        {
        }

        public void PointOff()
        {
            _enableGameObject.SetActive(false);
        }

        public void PointOn()
        {
            _enableGameObject.SetActive(true);
        }
    }
}
