/*
 * Finishes the home tutorial by registering a new user with the server and granting starting
 * currency. When the tutorial starts, this takes over the tutorial's UI-camera disablement
 * session, so UI input stays blocked while the requests run. When the tutorial closes, HomeEnd
 * registers with freshly generated identifiers, logs in, grants 10000 free dia, reports an
 * achievement, then disposes the session and turns the header back on. The non-new-API path and
 * the registration error path also dispose the session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using SimpleLocalize;

public class HomeTutorialEnd : MonoBehaviour
{
  public TutorialPrefab prefab;

  /// <summary>
  /// Taken from the tutorial so it outlives the tutorial object, which is destroyed on close;
  /// HomeEnd disposes it to give UI input back.
  /// </summary>
  IDisposable uiCameraDisablementSession;

  void Start()
  {
    // powerfullを押したとき
    prefab
      .ObserveStart()
      .TakeUntilDestroy(gameObject)
      .Subscribe(_ =>
      {
        // UIカメラの抑制開始
        uiCameraDisablementSession = prefab.TransferUICameraDisablementSession();
      });

    // 嫌だを押したとき
    prefab
      .ObserveClose()
      .TakeUntilDestroy(gameObject)
      .Subscribe(_ => HomeEnd());
  }

  void HomeEnd()
  {
    // dummy登録
    GameMaster gm = GameMaster.Instance;

    // new APIでなければ通らない
    if (!gm.NewAPI)
    {
      uiCameraDisablementSession.Dispose();
      return;
    }

    // New random identifiers are stored on GameMaster first, because the request parameters below
    // read them from there.
    gm.new_secret_key = Guid.NewGuid().ToString();
    gm.new_udid = Guid.NewGuid().ToString();

    Dictionary<string, string> comparams = new Dictionary<string, string>();
    comparams.Add("character_id", GameMaster.CharacterId.ToString("D"));
    comparams.Add("nickname", "" + GameMaster.Instance.CreatorName);
    comparams.Add("secret_key", "" + GameMaster.Instance.new_secret_key);
    comparams.Add("udid", "" + GameMaster.Instance.new_udid);

    ObservableApiRequest request = new ObservableApiRequest("/users/register", comparams);

    request.Subscribe(response =>
    {
      var json = (System.Collections.IDictionary)Json.Deserialize(response.text);
      // Wrapping the body in brackets makes the single response object parse as a one-element
      // list, so the loop runs once with that object.
      var players = (System.Collections.IList)Json.Deserialize("[" + response.text + "]");
      foreach (System.Collections.IDictionary player in players)
      {
        GameMaster.RegistedUserData(0L, "", "", (string)player["device_id"]);
      }

      MyPageLogic logic = GameObject.FindObjectOfType<MyPageLogic>();

      // The dia grant waits for login to finish, because it sends the access token held on
      // GameMaster at that point.
      logic.DoLogin(() =>
      {
        // ジェムを付与
        Dictionary<string, string> sourceparam = new Dictionary<string, string>();
        sourceparam.Add("access_token", "" + GameMaster.Instance.access_token);
        sourceparam.Add("free_dia_count", "" + 10000);
        sourceparam.Add("dia_count", "" + 0);
        ApiManager.Request(logic, "/items/dia", sourceparam, (WWW coinResponse) =>
        {
          // The local coin count is set to the same 10000 that was sent, then the header is
          // refreshed to show it.
          GameMaster.Coin = 10000;

          GameMaster.Instance.header.ResetStatus();

          var coinObj = (IDictionary)Json.Deserialize(coinResponse.text);
          // Each response carries a new access token, which replaces the stored one before the
          // next request reads it.
          GameMaster.Instance.access_token = (string)coinObj["access_token"];

          Dictionary<string, string> changeparam = new Dictionary<string, string>();
          changeparam.Add("access_token", "" + GameMaster.Instance.access_token);
          changeparam.Add("num", "" + 1);
          changeparam.Add("achievement_type", "" + 99);
          // The achievement report is not awaited: the UI cameras are restored right after it is
          // sent, not after its reply.
          ApiManager.Request(logic, "/achievements/progress", changeparam, (WWW achieveResponse) =>
          {
            var achieveObj = (IDictionary)Json.Deserialize(achieveResponse.text);
            GameMaster.Instance.access_token = (string)achieveObj["access_token"];
          });

          // UIカメラをもとに戻す
          uiCameraDisablementSession.Dispose();

          GameMaster.SetHeader(true);

        });
      });
    },
    error => uiCameraDisablementSession.Dispose());
  }
}
