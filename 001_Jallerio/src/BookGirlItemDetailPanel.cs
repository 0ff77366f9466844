/*
 * Drives an NGUI detail panel for a character entry. It shows a portrait, a name and a
 * description, and exposes close, close-detail and favorite clicks as observables. The favorite
 * and unfavorite buttons work as a two-way toggle through a selector built in Start, and
 * SelectFavoriteButton picks which one is active.
 */
using System;
using UnityEngine;
using UniRx;

public sealed class BookGirlItemDetailPanel : MonoBehaviour
{
  public GameObject root;

  public UIButton closeButton;

  public UI2DSprite portrait;

  public UILabel nameLabel;

  public UILabel descriptionLabel;

  public UIButton favoriteButton;

  public UIButton unfavoriteButton;

  public UIButton closeDetailButton;

  /// <summary>
  /// Created in Start, so SelectFavoriteButton must only be called after Start has run.
  /// </summary>
  BinaryObjectSelector<UIButton> favoriteButtonSelector;

  public enum FavoriteButton
  {
    Unknown = -1,
    Favorite = 0,
    Unfavorite = 1,
  }

  public System.IObservable<UniRx.Unit> CloseClickAsObservable()
  {
    return closeButton.onClick.AsObservable();
  }

  public IObservable<bool> FavoriteClickAsObservable()
  {
    // Both buttons merge into one stream: true means the favorite button was clicked, false means
    // the unfavorite one.
    var favoriteClick = favoriteButton.onClick.AsObservable().Select(_ => true);
    var unfavoriteClick = unfavoriteButton.onClick.AsObservable().Select(_ => false);

    return Observable.Merge(favoriteClick, unfavoriteClick);
  }

  public System.IObservable<UniRx.Unit> CloseDetailClickAsObservable()
  {
    return closeDetailButton.onClick.AsObservable();
  }

  public void Show()
  {
    this.root.SetActive(true);
  }

  public void Hide()
  {
    this.root.SetActive(false);
  }

  public void SetPortrait(Sprite sprite)
  {
    this.portrait.sprite2D = sprite;
    this.portrait.MakePixelPerfect();
  }

  public void SetName(string s)
  {
    this.nameLabel.text = s;
  }

  public void SetDescription(string s)
  {
    this.descriptionLabel.text = s;
  }

  public void SelectFavoriteButton(FavoriteButton button)
  {
    // The enum value becomes the selector index: Favorite is 0 and Unfavorite is 1.
    this.favoriteButtonSelector.Select((int)button);
  }

  void Start()
  {
    this.favoriteButtonSelector =
      new BinaryObjectSelector<UIButton>(
        (button, x) => button.gameObject.SetActive(x),
        favoriteButton, unfavoriteButton);
  }
}
