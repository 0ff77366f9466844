/*
 * Shows the banner popup by activating its object, then loading the given image path into its
 * texture.
 */
using UnityEngine;

/// <summary>
/// バナー画像のポップアップ
/// </summary>
public class BannerPopUpPanel : MonoBehaviour
{
    public UITexture bannerTexture;

    public void Show(string imagePath)
    {
        gameObject.SetActive(true);
        bannerTexture.LoadingBanner(imagePath);
    }
}
