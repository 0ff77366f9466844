/*
 * Displays one mission row: reward icon and count, description, a progress label with slider, and
 * one of three buttons chosen through the Button enum. Clicks on the try and receive buttons are
 * exposed as observables for the owning list to subscribe to.
 */
using System;
using UnityEngine;
using UniRx;

public sealed class MissionItemUI : MonoBehaviour
{
    public enum Button
    {
        Unknown = 0,
        Try,
        Receive,
        Received,
    }

    public UI2DSprite   rewardIcon;
    public UILabel      rewardCountLabel;
    public UILabel      bodyLabel;
    public UILabel      progressLabel;
    public UISlider     progressSlider;

    public UIButton     tryButton;
    public UIButton     receiveButton;
    public GameObject   receivedButton;

    public void SetRewardIcon(Sprite sprite)
    {
        rewardIcon.sprite2D = sprite;
    }

    public void SetRewardCount(int count)
    {
        rewardCountLabel.text = "x" + count;
    }

    public void SetBody(string body)
    {
        bodyLabel.text = body;
    }

    public void SetProgress(int current, int max)
    {
        // N0 adds group separators without decimals. For example, 1234 of 5000 shows as
        // 1,234/5,000.
        progressLabel.text = string.Format("{0:N0}/{1:N0}", current, max);
        // The float cast avoids integer division, which would give 0 for any current below max.
        // For 1234 of 5000 the slider gets about 0.25.
        progressSlider.value = (float)current / max;
    }

    public IObservable<UniRx.Unit> TryButtonClickAsObservable()
    {
        return tryButton.onClick.AsObservable();
    }

    public IObservable<UniRx.Unit> ReceiveButtonClickAsObservable()
    {
        return receiveButton.onClick.AsObservable();
    }

    public void SetDisplayButton(Button button)
    {
        // Exactly one button ends up visible for Try, Receive or Received. Unknown, or any other
        // value, hides all three.
        switch (button)
        {
            case Button.Try:
                tryButton.gameObject.SetActive(true);
                receiveButton.gameObject.SetActive(false);
                receivedButton.gameObject.SetActive(false);
                break;
            case Button.Receive:
                tryButton.gameObject.SetActive(false);
                receiveButton.gameObject.SetActive(true);
                receivedButton.gameObject.SetActive(false);
                break;
            case Button.Received:
                tryButton.gameObject.SetActive(false);
                receiveButton.gameObject.SetActive(false);
                receivedButton.gameObject.SetActive(true);
                break;
            default:
                tryButton.gameObject.SetActive(false);
                receiveButton.gameObject.SetActive(false);
                receivedButton.gameObject.SetActive(false);
                break;
        }
    }
}
