/*
 * Steps through message objects inside one tutorial page. Next hides the current message and shows
 * the next one, picking the mascot sprite from the last letter of that object's name. After the
 * last message it advances the parent tutorial.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialMessage : MonoBehaviour
{

  public Sprite pigmonSpriteA;
  public Sprite pigmonSpriteB;
  public Sprite pigmonSpriteC;

  public TutorialPrefab parent;

  public GameObject[] prefab;

  public Image pigmon;

  int currentIndex = 0;

  public void Next()
  {
    prefab[currentIndex++].SetActive(false);
    if (currentIndex >= prefab.Length)
    {
      parent.Next();
    }
    else
    {
      prefab[currentIndex].SetActive(true);
      // Example: an object named "msg_b" shows sprite B; any other ending keeps the current
      // sprite.
      switch (prefab[currentIndex].name[prefab[currentIndex].name.Length - 1])
      {
        case 'a':
          this.pigmon.sprite = this.pigmonSpriteA;
          break;
        case 'b':
          this.pigmon.sprite = this.pigmonSpriteB;
          break;
        case 'c':
          this.pigmon.sprite = this.pigmonSpriteC;
          break;
      }
      this.pigmon.SetNativeSize();
    }
  }
}
