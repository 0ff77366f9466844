/*
 * On a localize pass, replaces the {name} placeholder in the attached Text with the creator name.
 */
using SimpleLocalize;
using UnityEngine;
using UnityEngine.UI;

public sealed class NameView : MonoBehaviour
{
  void OnSimpleLocalize()
  {
    var text = this.GetComponent<Text>();
    text.text = text.text.Replace("{name}", GameMaster.Instance.CreatorName);
  }
}
