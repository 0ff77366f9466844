using UnityEngine;

public class LoadMyLevelOnClick : BaseLogic {

    /// <summary>
    /// ロードするレベルの名前。Load your level name.
    /// </summary>
    public string levelName;

    void OnClick ()
    {
        // An unset level name makes the click do nothing.
        if(!string.IsNullOrEmpty(levelName))
        {
            myLoadLevel(levelName, 0.3f);
        }
    }
}
