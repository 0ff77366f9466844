using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ダイアログの管理(DefaultUIにアタッチ)
/// </summary>
public class DialogManager : SingletonMonoBehaviour<DialogManager>
{
    /// <summary>
    /// 表示中のダイアログ(古い順)
    /// </summary>
    public List<GameObject> dialogContainer = new List<GameObject>();
}
