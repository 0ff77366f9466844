/*
 * Turns a horizontal drag on a tutorial page into page navigation. It records where the drag began
 * and, on release, steps the tutorial back or forward by direction, unless that direction is
 * turned off.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventTrigger))]
public class SwipeFig : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
  public TutorialPrefab prefab;

  Vector3 _startPos;

  public bool hasNext = true;

  public bool hasBack = true;

  public void OnBeginDrag(PointerEventData eventData)
  {
    _startPos = eventData.position;
  }

  public void OnEndDrag(PointerEventData eventData)
  {
    Vector3 _endPos = eventData.position;

    // 左スワイプ
    if ((_startPos - _endPos).magnitude > 3.0f && _startPos.x < _endPos.x)
    {
      if (!hasBack)
      {
        return;
      }

      prefab.Back();
    }
    // 右スワイプ
    else if ((_startPos - _endPos).magnitude > 3.0f && _startPos.x > _endPos.x)
    {
      if (!hasNext)
      {
        return;
      }

      prefab.Next();
    }
  }
}
