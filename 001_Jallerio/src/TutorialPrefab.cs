/*
 * Runs a multi-page tutorial. Start opens an escape session, disables the UI cameras and signals
 * start, and Next and Back switch which page object is active. Leaving the last page destroys the
 * object and signals close. OnDisable disposes both sessions, unless the camera session was handed
 * over first.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPrefab : MonoBehaviour
{
  public GameObject[] prefab;

  int currentIndex = 0;

  // 遷移直前のタッチ開始を検知しないようにするため
  ReplaySubject<Unit> start = new ReplaySubject<Unit>(1);

  IEscapeSession escapeSession;
  IDisposable uiCameraDisablementSession;

  AsyncSubject<Unit> close;

  public IObservable<Unit> ObserveStart()
  {
    return start;
  }

  public IObservable<Unit> ObserveClose()
  {
    return close ?? (close = new AsyncSubject<Unit>());
  }

  /// <summary>
  /// Hands the session to the caller and clears it here, so OnDisable won't dispose it; the caller
  /// then decides when the UI cameras come back.
  /// </summary>
  public IDisposable TransferUICameraDisablementSession()
  {
    var result = uiCameraDisablementSession;
    uiCameraDisablementSession = null;
    return result;
  }

  void Start()
  {
    escapeSession = EscapeManager.Default.BeginSession();
    uiCameraDisablementSession = NguiTouchDisablementManager.Default.DisableAllUICameras();

    // Uses the first page that has a TutorialCarousel, and that carousel's close advances past its
    // page. LINQ First throws if no page has one.
    var carousel = prefab.Select(x => x.GetComponent<TutorialCarousel>()).First(x => x);
    carousel.ObserveClose()
      .TakeUntilDestroy(gameObject)
      .Subscribe(_ => Next());

    start.OnNext(Unit.Default);
  }

  void OnDisable()
  {
    if (escapeSession != null)
    {
      escapeSession.Dispose();
    }

    if (uiCameraDisablementSession != null)
    {
      uiCameraDisablementSession.Dispose();
    }
  }

  public void Next()
  {
    prefab[currentIndex++].SetActive(false);
    if (currentIndex >= prefab.Length)
    {
      // チュートリアルの終り
      Close();
    }
    else
    {
      prefab[currentIndex].SetActive(true);
    }
  }

  public void Back()
  {
    // Example: at index 0 the index drops to -1 and is clamped back to 0, so page 0 is shown
    // again.
    prefab[currentIndex--].SetActive(false);
    if (currentIndex < 0)
    {
      currentIndex = 0;
    }
    prefab[currentIndex].SetActive(true);
  }

  void Close()
  {
    // Unity's Destroy is deferred to the end of the frame, so close subscribers still run before
    // the object goes.
    Destroy(gameObject);

    if (close != null)
    {
      close.OnNext(Unit.Default);
      close.OnCompleted();
    }
  }

}
