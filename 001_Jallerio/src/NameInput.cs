/*
 * Checks the creator name typed during the tutorial. Empty input is ignored. A name that fails the
 * NG-word check shows a warning for two seconds. An accepted name is saved on GameMaster and the
 * tutorial moves to its next page.
 */
using SimpleLocalize;
using UnityEngine;
using UnityEngine.UI;

public class NameInput : MonoBehaviour
{
  public InputField input;

  public TutorialPrefab prefab;

  public GameObject normal;
  public GameObject ngContains;

  public void NameSet(bool isCheckedOnece = false)
  {
    if (input.text.Length == 0)
    {
      return;
    }

    if (!GameMaster.CheckNGWorld(input.text))
    {
      // NG文字列入りのエラー表示の表示
      normal.SetActive(false);
      ngContains.SetActive(true);
      CoroutineCommon.CallWaitForSeconds(2f, () =>
      {
        normal.SetActive(true);
        ngContains.SetActive(false);
      });
    }
    else
    {
      // 問題のない文字列なので次へ
      GameMaster.Instance.CreatorName = input.text;
      prefab.Next();
    }
  }
}
