/*
 * Represents one thumbnail cell in the book grid, exposing its button clicks as a stream and
 * letting the owner set its image and its new badge.
 */
using System;
using UniRx;
using UnityEngine;

public sealed class BookItemUI : MonoBehaviour
{
    public UIButton button;
    public UI2DSprite thumbnail;
    public GameObject newObj;

    public IObservable<Unit> ClickAsObservable()
    {
        return button.onClick.AsObservable();
    }

    public void SetThumbnail(Sprite sprite)
    {
        thumbnail.sprite2D = sprite;
    }

    public void SetNewVisible(bool visible)
    {
        newObj.SetActive(visible);
    }
}
