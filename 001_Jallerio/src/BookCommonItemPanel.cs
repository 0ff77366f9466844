/*
 * Drives an NGUI panel for one book entry. Callers toggle the root object, fill the category, name
 * and description labels, show or hide a new badge, and swap a preview built from a parts key.
 * Close clicks come out as an observable.
 */
using UnityEngine;

public sealed class BookCommonItemPanel : MonoBehaviour
{
  public GameObject root;

  public UIButton closeButton;

  public GameObject newSprite;

  public UILabel categoryLabel;

  public UILabel nameLabel;

  public UILabel descriptionLabel;

  public Transform previewParent;

  GameObject preview;

  public System.IObservable<UniRx.Unit> CloseClickAsObservable()
  {
    return closeButton.onClick.AsObservable();
  }

  public void Show()
  {
    this.root.SetActive(true);
  }

  public void Hide()
  {
    this.root.SetActive(false);
  }

  public void SetNewVisible(bool visible)
  {
    this.newSprite.SetActive(visible);
  }

  public void SetCategory(string s)
  {
    // Wraps the category in hyphens, so "Fish" shows as "-Fish-".
    this.categoryLabel.text = string.Concat("-", s, "-");
  }

  public void SetName(string s)
  {
    // Newlines are stripped so a multi-line name shows on one line.
    this.nameLabel.text = s.Replace("\n", string.Empty);
  }

  public void SetDescription(string s)
  {
    this.descriptionLabel.text = s;
  }

  public void SetPreview(string partsKey)
  {
    // The previous preview is destroyed before a new one is built, so at most one stays under
    // previewParent.
    if (this.preview)
    {
      Destroy(this.preview);
    }
    this.preview = BookUIUtils.CreatePreview(this.gameObject, this.previewParent, partsKey);
  }
}
