/*
 * Settings screen with language buttons, BGM and SE volume sliders, and three button grids for
 * controller range, controller size and push notifications. A grid choice is saved in PlayerPrefs
 * as the index of the clicked child. Show reads those indices back, with defaults 0, 1 and 1, and
 * redraws the selection. In each group the selected button gets the pink sprite and is disabled,
 * while the others are grey and enabled, so the current choice cannot be clicked again. A language
 * choice is written to LanguageConfig.CurrentLanguage and redrawn the same way.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 設定画面
/// </summary>
public class OptionsSettingPanel : MonoBehaviour
{
    #region --Sprite--
    const string SelectedButtonName = "Menue_2_2_Btn_medium_Pink";
    const string NotSelectedButtonName = "Menue_2_2_Btn_medium_Grey";
    #endregion

    #region --Language--
    public UIButton Japanese;
    public UIButton English;
    public UIButton spanish;
    public UIButton portuguese;

    /// <summary>
    /// Maps LanguageConfig names to their buttons. It is built in Start, so UpdateLangueage works
    /// only after Start has run.
    /// </summary>
    Dictionary <string, UIButton> languageButtons;
    #endregion
    
    #region --Sound_Conf--
    [Header ("サウンド設定")]
    public UISlider sliderBGM = null;
    public UISlider sliderSE = null;
    #endregion
    
    #region --Controller_Conf--
    [Header ("コントローラー設定")]
    public UIGrid gridRange = null;
    public UIGrid gridSize = null;
    #endregion

    #region --PUSH_Conf--
    [Header ("PUSH通知")]
    public UIGrid gridPush = null;
    #endregion
    
    #region --Key_Conf--
    /// <summary>
    /// PlayerPrefs keys under which the chosen grid indices are stored.
    /// </summary>
    public const string KeyControllerRange = "KeyControllerRange";
    public const string KeyControllerSize = "KeyControllerSize";
    public const string KeyMovieRecoding = "KeyMovieRecoding";
    public const string KeyMovieRecodingStage = "KeyMovieRecodingStage";
    public const string KeyMovieRecodingEdit = "KeyMovieRecodingEdit";
    public const string KeyPushNotification = "KeyPushNotification";
    #endregion
    
    private void Start ()
    {
        languageButtons = new Dictionary<string, UIButton>() {
            {"Japanese", Japanese},
            {"English", English},
            {"Spanish", spanish},
            {"Portuguese", portuguese}
        };
        UpdateLangueage (LanguageConfig.CurrentLanguage);
    }
    
    public void ChangeJapanese ()
    {

        LanguageConfig.CurrentLanguage = "Japanese";
        UpdateLangueage (LanguageConfig.CurrentLanguage);
    }
    
    public void ChangeEnglish ()
    {

        LanguageConfig.CurrentLanguage = "English";
        UpdateLangueage (LanguageConfig.CurrentLanguage);
    }
    
    public void SelectSpanish ()
    {
        LanguageConfig.CurrentLanguage = "Spanish";
        UpdateLangueage (LanguageConfig.CurrentLanguage);
    }
    
    public void SelectPortuguese ()
    {
        LanguageConfig.CurrentLanguage = "Portuguese";
        UpdateLangueage (LanguageConfig.CurrentLanguage);
    }
    
    /// <summary>
    /// Highlights the button whose key equals language. A name that is not in the map leaves all
    /// four buttons grey and enabled.
    /// </summary>
    private void UpdateLangueage (string language)
    {

        foreach (var langButton in languageButtons) {

            var lang = langButton.Key;
            var button = langButton.Value;
            
            if (lang == language) {
                button.enabled = false;
                button.normalSprite = SelectedButtonName;
            } else {
                button.enabled = true;
                button.normalSprite = NotSelectedButtonName;
            }
        }
    }
    
    /// <summary>
    /// Writes the slider value to SoundManager on every change. Show copies the current volumes
    /// back, so the sliders match on opening.
    /// </summary>
    public void OnValueChangeBGM ()
    {
        SoundManager.VolumeBGM = sliderBGM.value;

    }

    public void OnValueChangeSE ()
    {
        SoundManager.VolumeSE = sliderSE.value;

    }
    
    /// <summary>
    /// Runs when the slider is released. It shows a localized notification with duration argument
    /// 1.5 and plays the confirmation SE.
    /// </summary>
    public void OnReleaseOutBGM ()
    {
        DefaultDialog.ShowNotification (Localization.Get ("Menu_SoundSetting_ChangeMusic", true), string.Empty, 1.5f);
        SoundManager.PlaySE ("ButtonPositive");
    }
    
    public void OnReleaseOutSE ()
    {
        DefaultDialog.ShowNotification (Localization.Get ("Menu_SoundSetting_ChangeSE", true), string.Empty, 1.5f);
        SoundManager.PlaySE ("ButtonPositive");
    }
    
    public void OnReleaseOutVoice ()
    {
        DefaultDialog.ShowNotification (Localization.Get ("Menu_SoundSetting_ChangeVoice", true), string.Empty, 1.5f);
        SoundManager.PlaySE ("ButtonPositive");
    }
    
    /// <summary>
    /// Saves the index that GetIndex reports for the clicked child, the same index Show later
    /// passes to GetChild. Example: if the third child has index 2, 2 is stored under
    /// KeyControllerRange.
    /// </summary>
    public void OnClickRange (Transform t)
    {
        SoundManager.PlaySE ("ButtonPositive");
        var n = ChangeToggle (gridRange, t);
        
        Debug.Log ("range : " + n);
        PlayerPrefs.SetInt (KeyControllerRange, n);

    }

    public void OnClickSize (Transform t)
    {
        SoundManager.PlaySE ("ButtonPositive");
        var n = ChangeToggle (gridSize, t);

        Debug.Log ("size : " + n);
        PlayerPrefs.SetInt (KeyControllerSize, n);

    }

    public void OnClickPush (Transform t)
    {
        SoundManager.PlaySE ("ButtonPositive");
        var n = ChangeToggle (gridPush, t);

        Debug.Log ("PUSH : " + n);
        PlayerPrefs.SetInt (KeyPushNotification, n);
    }

    /// <summary>
    /// Gives every child the grey sprite and enables it, except the selected one, which gets the
    /// pink sprite and is disabled. The returned index is what the callers save.
    /// </summary>
    private int ChangeToggle (UIGrid grid, Transform selected)
    {

        int n = grid.GetIndex (selected);
        foreach (Transform child in grid.GetChildList()) {
            var b = child.GetComponent<UIButton> ();
            b.normalSprite = child.Equals (selected) ? SelectedButtonName : NotSelectedButtonName;
            b.enabled = !child.Equals (selected);
        }
        
        return n;
    }
    
    /// <summary>
    /// Volumes come from SoundManager and the grid selections from PlayerPrefs. If nothing is
    /// saved, range shows child 0, and size and push show child 1. A stored index goes to GetChild
    /// unchanged.
    /// </summary>
    public void Show ()
    {
        sliderBGM.value = SoundManager.VolumeBGM;
        sliderSE.value = SoundManager.VolumeSE;

        // コントローラーの設定
        var rangeIndex = PlayerPrefs.GetInt (KeyControllerRange, 0);
        ChangeToggle (gridRange, gridRange.GetChild (rangeIndex));
        
        var sizeIndex = PlayerPrefs.GetInt (KeyControllerSize, 1);
        ChangeToggle (gridSize, gridSize.GetChild (sizeIndex));

        // PUSH通知
        var pushIndex = PlayerPrefs.GetInt (KeyPushNotification, 1);
        ChangeToggle (gridPush, gridPush.GetChild (pushIndex));
    }
}
