/*
 * Runs a paged tutorial carousel. A BehaviorSubject holds the current page index, and each new
 * index starts a short tween that slides the content to that page and replaces any tween still
 * running. Buttons, arrow keys and drag gestures all go through GoToPreviousPage and GoToNextPage.
 * Those call SelectPage, which updates the dots, body text and mascot face together. Going next
 * from the last page emits once on the close stream instead of moving.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UniRxExtensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TutorialCarousel : MonoBehaviour
{
  public Sprite pigmonSpriteA;
  public Sprite pigmonSpriteB;
  public Sprite pigmonSpriteC;

  public Sprite activeDotSprite;

  public Sprite inactiveDotSprite;

  public RectTransform content;

  public Text bodyText;

  public Image[] dots;

  public Button previousButton;

  public Button nextButton;

  public Image pigmon;

  public string[] bodyKeys;

  public char[] pigmonFaces;

  /// <summary>
  /// Starts at 0; Start subscribes to it, and each value starts a slide to that page.
  /// </summary>
  BehaviorSubject<int> pageIndex = new BehaviorSubject<int>(0);

  AsyncSubject<Unit> close;

  public IObservable<Unit> ObserveClose()
  {
    // Created lazily on first request; if nobody has asked for it, going next on the last page
    // does nothing.
    return close ?? (close = new AsyncSubject<Unit>());
  }

  void OnDestroy()
  {
    pageIndex.Dispose();
  }

  static IObservable<Tuple<Vector3, Vector3>> ObserveDragAndDrop(GameObject host)
  {
    // Samples the drag position every frame; Share lets the begin search and the end search read
    // one per-frame stream.
    var touch = host
      .UpdateAsObservable()
      .Select(_ => TouchUtils.GetDragPosition())
      .Share();

    return touch
      .TakeFirst(x => x.HasValue)
      .ContinueWith(begin => touch
        .StartWith(begin)
        .Pairwise()
        .TakeFirst(pair => !pair.Current.HasValue)
        .Select(pair => Tuple.Create(begin.Value, pair.Previous.Value)))
      .RepeatSafe();
  }

  void Start()
  {
    pageIndex
      .Select(index => new ShowPageObservable(content, index))
      .Switch()
      .TakeUntilDestroy(gameObject)
      .Subscribe();

    previousButton
      .onClick
      .AsObservable()
      .SubscribeWithState(this, (_, self) => self.GoToPreviousPage());

    nextButton
      .onClick
      .AsObservable()
      .SubscribeWithState(this, (_, self) => self.GoToNextPage());

    ObserveDragAndDrop(gameObject)
      .Select(tuple => tuple.Item2 - tuple.Item1)
      .Where(vector => vector.magnitude >= 3)
      .Subscribe(vector =>
      {
        if (vector.x > 0)
        {
          // アクションとしては左移動が、視覚的には右スワイプ
          GoToPreviousPage();
        }
        else if (vector.x < 0)
        {
          // アクションとしては右移動が、視覚的には左スワイプ
          GoToNextPage();
        }
      });

    SelectPage(0);
  }

  void Update()
  {
    if (Input.GetKeyDown(KeyCode.LeftArrow))
    {
      GoToPreviousPage();
    }

    if (Input.GetKeyDown(KeyCode.RightArrow))
    {
      GoToNextPage();
    }
  }

  void GoToPreviousPage()
  {
    SelectPage(this.pageIndex.Value - 1);
  }

  void GoToNextPage()
  {
    if (pageIndex.Value == dots.Length - 1) // 最終ページなら
    { // 閉じる
      if (close != null)
      {
        close.OnNext(Unit.Default);
        close.OnCompleted();
      }
    }
    else
    { // 順当に次ページへの移行
      SelectPage(pageIndex.Value + 1);
    }
  }

  void SelectPage(int index)
  {
    // Out-of-range indexes are ignored, so going previous on page 0 does nothing. dots.Length sets
    // the page count, and bodyKeys and pigmonFaces need at least that many entries.
    if (0 <= index && index < this.dots.Length)
    {
      this.pageIndex.OnNext(index);
      this.SelectDot(index);
      this.SelectBody(index);
      this.SelectFace(index);
    }
  }

  void SelectDot(int index)
  {
    for (int i = 0; i < this.dots.Length; ++i)
    {
      if (i != index)
      {
        this.dots[i].sprite = this.inactiveDotSprite;
        this.dots[i].SetNativeSize();
      }
    }

    this.dots[index].sprite = this.activeDotSprite;
    this.dots[index].SetNativeSize();
  }

  void SelectFace(int index)
  {
    // A face character other than a, b or c keeps the current sprite and only resizes it.
    switch (pigmonFaces[index])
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

  void SelectBody(int index)
  {
    bodyText.text = Localization.Get(bodyKeys[index], true);
  }

  /// <summary>
  /// Each subscription reads the content's current position at that moment and tweens from there to
  /// the target page.
  /// </summary>
  class ShowPageObservable : IObservable<Unit>
  {
    const float DURATION = 0.2f;

    readonly RectTransform page;
    readonly int index;

    public ShowPageObservable(RectTransform page, int index)
    {
      this.page = page;
      this.index = index;
    }

    public IDisposable Subscribe(IObserver<Unit> observer)
    {
      var from = this.page.anchoredPosition;
      // Pages sit 1000 units apart, so page 2 targets x -2000.
      var to = new Vector2(-1000 * index, 0);

      return ObservableTween
        .Timer(DURATION, 0f, 1f)
        .Select(t => Vector2.Lerp(from, to, t))
        .Subscribe(
          x =>
          {
            this.page.anchoredPosition = x;
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
          });
    }
  }

}
