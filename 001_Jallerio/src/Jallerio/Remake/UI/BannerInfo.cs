/*
 * Holds one news banner's image name and type string; a banner counts as a video ad only when its
 * type equals "4".
 */
using System;
using UnityEngine;

namespace Jallerio.Remake.UI
{
    [Serializable]
    public class BannerInfo
    {
        public string ImageName;
        public string Type;

        public bool IsVideoAd
        {
            get
            {
                return Type == "4";
            }
        }
    }
}
