/*
 * Drives the panel for a single girl entry. Its buttons are exposed as observables so a caller can
 * react to close, voice, favorite and detail clicks, and setters fill in the name, description,
 * badges and a model preview. The five voice buttons merge into one stream of indices 0 to 4, and
 * the favorite and unfavorite buttons merge into one stream of true or false. The favorite button
 * selector is only built in Start, so SelectFavoriteButton must not run before then.
 */
using System;
using UniRx;
using UnityEngine;
using Utilities.Jallerio;

public sealed class BookGirlItemPanel : MonoBehaviour
{
    public GameObject root;
    public UIButton closeButton;
    public GameObject newSprite;
    public GameObject favoriteSprite;
    public UILabel nameLabel;
    public UILabel descriptionLabel;
    public UIButton voiceButton1;
    public UIButton voiceButton2;
    public UIButton voiceButton3;
    public UIButton voiceButton4;
    public UIButton voiceButton5;
    public UIButton favoriteButton;
    public UIButton unfavoriteButton;
    public UIButton detailButton;
    public BookGirlItemDetailPanel detailPanel;
    public Transform previewParent;

    /// <summary>
    /// Index into Config.CharaName used by OnClickVoice; the caller has to set it before any voice
    /// clip plays.
    /// </summary>
    public int charaID;

    private BinaryObjectSelector<UIButton> favoriteButtonSelector;
    private GameObject preview;

    public enum FavoriteButton
    {
        Unknown = -1,
        Favorite,
        Unfavorite
    }

    public IObservable<Unit> CloseClickAsObservable()
    {
        return closeButton.onClick.AsObservable();
    }

    public IObservable<int> VoiceClickAsObservable()
    {
        IObservable<int> v0 = voiceButton1.onClick.AsObservable().Select(_ => 0);
        IObservable<int> v1 = voiceButton2.onClick.AsObservable().Select(_ => 1);
        IObservable<int> v2 = voiceButton3.onClick.AsObservable().Select(_ => 2);
        IObservable<int> v3 = voiceButton4.onClick.AsObservable().Select(_ => 3);
        IObservable<int> v4 = voiceButton5.onClick.AsObservable().Select(_ => 4);
        return Observable.Merge(v0, v1, v2, v3, v4);
    }

    public void OnClickVoice(GameObject obj)
    {
        // The clicked object's name must parse as an integer and is zero-padded to four digits, so
        // an object named "7" plays the clip whose key ends in "_0007".
        string id = string.Format("{0:D4}", int.Parse(obj.name));
        SoundManager.PlayVoice("VoiceDictionary_" + Config.CharaName[charaID] + "_" + id, 0f);
    }

    public IObservable<bool> FavoriteClickAsObservable()
    {
        IObservable<bool> v0 = favoriteButton.onClick.AsObservable().Select(_ => true);
        IObservable<bool> v1 = unfavoriteButton.onClick.AsObservable().Select(_ => false);
        return Observable.Merge(v0, v1);
    }

    public IObservable<Unit> DetailClickAsObservable()
    {
        return detailButton.onClick.AsObservable();
    }

    public void Show()
    {
        root.SetActive(true);
    }

    public void Hide()
    {
        root.SetActive(false);
    }

    public void SetNewVisible(bool visible)
    {
        newSprite.SetActive(visible);
    }

    public void SetFavoriteVisible(bool visible)
    {
        favoriteSprite.SetActive(visible);
    }

    public void SetName(string s)
    {
        nameLabel.text = s;
    }

    public void SetDescription(string s)
    {
        descriptionLabel.text = s;
    }

    public void SelectFavoriteButton(FavoriteButton button)
    {
        // The enum value is used as the selector index: Favorite is 0 and Unfavorite is 1,
        // matching the order the buttons are passed in Start.
        favoriteButtonSelector.Select((int)button);
    }

    public void SetPreview(string partsKey)
    {
        // An earlier preview is destroyed before the new one is built, so switching entries
        // replaces the preview rather than adding another.
        if (preview)
        {
            Destroy(preview);
        }
        preview = BookUIUtils.CreatePreview(gameObject, previewParent, partsKey);
    }

    private void Start()
    {
        favoriteButtonSelector = new BinaryObjectSelector<UIButton>((x, y) => x.gameObject.SetActive(y), favoriteButton, unfavoriteButton);
    }
}
