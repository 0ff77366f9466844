/*
 * Sends game API calls through one static entry point. Request builds the URL, can RSA-encrypt the
 * parameters, and adds the auth header. If the device is unreachable it shows a retry dialog;
 * otherwise it sends the request, behind a version check for most paths. A shared counter and one
 * NowLoadingDialog let overlapping requests share a single loading overlay, and the request that
 * brings the count back to zero dismisses it before its callback runs. Retries re-enter Request
 * with the same arguments, and all but the /users/change failure retry first put the current
 * access token into the parameter dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Utilities.Jallerio;
using WWWKit;
using MiniJSON;
using UniRx;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Crypto.Engines;
using System.IO;

public class ApiManager
{
    // タイムアウト時間　デフォルト：120秒
    public static TimeSpan DefaultTimeOut = new TimeSpan( 0, 2, 0 );

    /// <summary>
    /// A single overlay is shared by all counted requests; it is created only when the count goes
    /// from 0 to 1.
    /// </summary>
    private static NowLoadingDialog _loadingDialog;
    /// <summary>
    /// Number of counted requests still in flight; IsShowLoadingDialog raises it and
    /// DismissDialogObservable lowers it, never below 0.
    /// </summary>
    private static int _loadingConnectionCount;

    /// <summary>
    /// Each subscription consumes one count. With two requests in flight, the first subscription
    /// takes the count from 2 to 1 and the overlay stays; the second takes it from 1 to 0 and
    /// dismisses the overlay. It always emits one Unit and completes synchronously, so chained
    /// Finally callbacks run at once, and with the count already 0 it only emits.
    /// </summary>
    class DismissDialogObservable : IObservable<Unit>
    {
        public static DismissDialogObservable Default { get; } = new DismissDialogObservable();
        public IDisposable Subscribe( IObserver<Unit> observer )
        {
            if( _loadingConnectionCount > 0 )
            {
                _loadingConnectionCount--;
                if( _loadingConnectionCount <= 0 )
                {
                    _loadingConnectionCount = 0;
                    _loadingDialog.Dismiss();
                    observer.OnNext( new Unit() );
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
            }
            observer.OnNext( new Unit() );
            observer.OnCompleted();
            return Disposable.Empty;
        }
    }

    /// <summary>
    /// Returns true only for the request that raises the count from 0 to 1, so later overlapping
    /// requests reuse the open overlay. The three listed paths are not counted and never show it.
    /// Each call changes the count, so it must run exactly once per request.
    /// </summary>
    private static bool IsShowLoadingDialog( string path )
    {
        switch( path )
        {
            case "/games/play":
            case "/banners/all":
            case "/files/product.json":
                break;
            default:
                _loadingConnectionCount++;
                if( _loadingConnectionCount == 1 )
                {
                    return true;
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Paths listed here send their parameters encrypted; any other path, null included, sends them
    /// as plain form fields.
    /// </summary>
    private static bool IsUseEncrypt( string path )
    {
        switch( path )
        {
            case "/gachas/lottery":
            case "/users/register":
            case "/users/login":
            case "/achievements/progress":
            case "/items/buy":
            case "/items/stamina":
            case "/items/dia":
            case "/items/coin":
            case "/items/itembox":
            case "/items/stagebox":
            case "/items/_decrement_dia":
                return true;
        }
        return false;
    }

    private const string PUBLIC_KEY = "-----BEGIN PUBLIC KEY-----\nMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAzmEE7ij0GDa4vmnMUgcx\nQ9WGYwZK5O8YdBeYhrSz2mqxzlrg6cjwXsPA3WnTM4V/cr4YSBDIyEXGOo5VL4PX\n4RYE7RNkq0IhprpZkH7kmPpF3dB5btSbHK8HitMvUqCd8XAVvDO/4Vra9AMB+l3L\nOpFH2BErgkNw+alYaUptFaVHoK1pek7ZqArgFZXZCmKDhnHDs6+5jkrvhYKcqAMc\ngRmUP8fXxf3ccoDq3qjP/I781xg5KOrp4JpSKUyNSRa2ktClHolmYq7RrOnZIwIz\n42DVuS2+NokEyWrm5lpmCmBjSbCphBiUFHa2cRWSXDEHNxhQjhChvO0X1lWJO2i1\n3QIDAQAB\n-----END PUBLIC KEY-----";
    /// <summary>
    /// Reads the PEM public key, encrypts the UTF-8 bytes of data with RSA and PKCS#1 padding in a
    /// single ProcessBlock call, and returns the ciphertext as Base64. Input larger than one RSA
    /// block for the key makes the encoding throw instead of being split.
    /// </summary>
    private static string Encrypt( string data )
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes( data );
        StringReader r = new StringReader( PUBLIC_KEY );  
        PemReader pr = new PemReader( r );
        Org.BouncyCastle.Crypto.AsymmetricKeyParameter publicKey = (Org.BouncyCastle.Crypto.AsymmetricKeyParameter)pr.ReadObject();
        Pkcs1Encoding pkcs = new Pkcs1Encoding( new RsaEngine() );
        pkcs.Init( true, publicKey );
        byte[] decBytes = pkcs.ProcessBlock( bytes, 0, bytes.Length );
        return System.Convert.ToBase64String( decBytes );
    }

    static void DismissDialog()
    {
        DismissDialogAsync().Subscribe();
    }

    /// <summary>
    /// Returns the shared observable; nothing is decremented until it is subscribed, and each
    /// subscription counts as one dismissal.
    /// </summary>
    static IObservable<Unit> DismissDialogAsync()
    {
        return DismissDialogObservable.Default;
    }

	/// <summary>
    /// インターネット接続状態のチェック
    /// </summary>
    /// <returns></returns>
	public static bool CanConnectNetworlk() {
		// Only NotReachable yields false; both reachable kinds, and any other value, just log and
		// return true.
		switch ( Application.internetReachability )
		{
			case NetworkReachability.NotReachable:
				{
					Debug.Log ("ネットワークには到達不可");
					return false;
				}
			case NetworkReachability.ReachableViaCarrierDataNetwork:
				Debug.Log ("キャリアデータネットワーク経由で到達可能");
				break;
			case NetworkReachability.ReachableViaLocalAreaNetwork:
				Debug.Log ("Wifiまたはケーブル経由で到達可能");
				break;
		}
		return true;
	}

	/// <summary>
	/// Two-button error dialog: the first button resets the header, world data and login flag and
	/// reloads the initGame scene, and the second runs retry.
	/// </summary>
	public static void ShowConnectErrorDialog (VoidDelegate retry) {

        //エフェクトの初期化(遷移時にエフェクトが残るケースがあるので)
        DialogManager.DestroyDialogAnime();
        string text = Localization.Get("exception_screen_1");
        var dialogX = DefaultDialog.Instantiate(DialogStyle.Buttons, text, Localization.Get("exception_screen_2"));
        dialogX.AddButton(DDButtonColor.White, Localization.Get("menu_top_screen_9"), () => {
            GameMaster.SetHeader(false);
            WorldManager.SetWorldData(null);
            GameMaster.IsLogin = false;
            Application.LoadLevel("initGame");
        });
        dialogX.AddButton(DDButtonColor.White, Localization.Get("edit_screen_test_play_suspend_screen_2"), retry);
        dialogX.Show();
	}

	//------------------------------------------------------------------
    /// <summary>
    /// API通信
    /// </summary>
    /// <param name="parent">this</param>
    /// <param name="path">api path</param>
    /// <param name="param">api params</param>
    /// <param name="response">Http response <see cref="HttpResponse"/>
    ///  <example>
    ///  <code>
    ///  JsonData.*Json json = JsonMapper.ToObject&lt;JsonData.*Json&gt;(res.result);
    ///  </code>
    ///  </example>
    /// </param>
    /// <param name="error">Http response</param>
    //------------------------------------------------------------------
    public static void Request( MonoBehaviour parent, string path, Dictionary<string, string> param = null, ResponseDelegate response = null, StringDelegate error = null )
    {
        // In offline mode nothing is sent, and neither response nor error is called.
        if( SingletonMonoBehaviour<GameMaster>.Instance.isOfflineMode ) return;

        string url = Common.GetHttpProtocol() + Common.GetHostaddress() + path;

        // The service check uses its own URL, built from the current local time formatted as
        // yyMMddhhmmss.
        if( path == "/services/check" ) url = Common.GetServiceCheckURL( System.DateTime.Now.ToString("yyMMddhhmmss") );

        // The product file is fetched from the development JA host, whatever host Common returns.
        if( path == "/files/product.json" ) url = Common.GetHttpProtocol() + Config.HostaddressDevelopmentJA + path;

        var client = new WWWClient( parent, url );
        string requestLog = "URL : " + url;

        // With a null param no fields are added, and the retry closures below keep param null.
        if( param != null )
        {
            if( IsUseEncrypt(path) )
            {
                // Only "datas" = base64(RSA(JSON)) is sent. Retry closures keep the plain param,
                // so a retry puts the new access_token inside the encrypted payload.
                var encrypted = new Dictionary<string, string>();
                encrypted.Add("datas", Encrypt( Json.Serialize( param ) ) );
                foreach( var item in encrypted )
                {
                    client.AddData( item.Key, item.Value );
                    requestLog += "\n" + item.Key + "=" + item.Value;
                }
            }
            else
            {
                foreach( var item in param )
                {
                    client.AddData( item.Key, item.Value );
                    // Plain fields are logged as sent, except access_token, which is masked as
                    // ***.
                    requestLog += "\n" + item.Key + "=" + ( item.Key == "access_token" ? "***" : item.Value );
                }
            }
        }

        client.AddHeader( "Authorization", "Basic " + Common.GetAuthKey() );
        
        Debug.Log("Request ---------------------------------------\n" + requestLog + "\n--------------------------------------- Request");
        
        // use network check
        if( !CanConnectNetworlk() )
        {
            // Unreachable device: nothing is sent and the counter is untouched. The three
            // background paths fail silently with no callback, and /boxes/all shows the retry
            // dialog only while a PresentNoticePanel object exists; every other path shows it.
            switch( path )
            {
                case "/games/play":
                case "/banners/all":
                case "/files/product.json":
                {
                    //ゲームトップ、またはアドバタイズ画面、商品情報取得時はコネクションエラーダイアログを出さない
                    break;
                }
                case "/boxes/all":
                    if( GameObject.Find("PresentNoticePanel") != null)
                    {
                        ShowConnectErrorDialog(() => {
                            // リトライの場合、いったん送っていたパラメータを削除して、送りなおす
                            param?.Remove( "access_token" );
                            // Remove then Add replaces the token in the caller's own dictionary,
                            // so the caller sees the new value as well.
                            param?.Add( "access_token", "" + SingletonMonoBehaviour<GameMaster>.Instance.access_token );
                            Request( parent, path, param, response, error );
                        });
                    }

                    break;
                default:
                {
                    ShowConnectErrorDialog(() => {
                        // リトライの場合、いったん送っていたパラメータを削除して、送りなおす
                        param?.Remove( "access_token" );
                        param?.Add( "access_token", "" + SingletonMonoBehaviour<GameMaster>.Instance.access_token );
                        Request( parent, path, param, response, error );
                    });

                    break;
                }
            }
        }
        else
        {
            // The count is increased here, before the client runs, except for the background
            // paths. Every outcome below dismisses once for a counted request.
            int count = _loadingConnectionCount;
            // Comparing with the snapshot tells whether this request was counted. For example, 0
            // before and 1 after means counted, and this call also creates the overlay; 2 before
            // and 3 after means counted with the overlay reused.
            if( IsShowLoadingDialog(path) )
            {                
                _loadingDialog = NowLoadingDialog.Create();
            }
            // Uncounted requests get an observable that only emits, so the callbacks below run
            // without touching the counter.
            var dismiss = _loadingConnectionCount > count ? DismissDialogAsync() : Observable.Return( Unit.Default );
            client.Timeout = (float)DefaultTimeOut.TotalSeconds;

            // 通信成功時の処理	
            client.OnDone = ( www ) => {
                Debug.Log( path + " \n " + GameObjectExtensions.CheckLog( www.text ) );
                // Dismissal comes first, then the response callback runs in Finally.
                dismiss
                .Finally( () =>
                {                    
                    if( response != null ) response( www );
                })
                .Subscribe();
            };
			
            //通信エラー時の処理
			client.OnFail = ( www ) => {
                Debug.LogError( www.text );
				Debug.Log( url + " : " + www.error );
                
                dismiss
                .Finally( () =>
                {
                    // The caller's error callback runs before any dialog is shown, whatever the
                    // path.
                    if( error != null )
                    {
						error( www.error );
                    }
			        switch (path)
			        {
			            // タイトル変更のAPIに関しては，認証エラーになった場合，
			            // 直接初期画面に戻る動作は違うと思うので，モーダルを出す
			            case "/users/change":
			            {
			                // For /users/change the first button only closes the dialog, and the
			                // retry resends param without refreshing the access token.
			                DefaultDialog dialogX;
							string text = Localization.Get ("exception_screen_1");
							dialogX = DefaultDialog.Instantiate (DialogStyle.Buttons
							                                    , text
							                                    , Localization.Get ("exception_screen_2"));
							dialogX.AddButton (DDButtonColor.White, Localization.Get ("generic_button_2"), null);
							dialogX.AddButton (DDButtonColor.White, Localization.Get ("edit_screen_test_play_suspend_screen_2"), () => {
			                    Request(parent, path, param, response, error);
			                });
							dialogX.Show();
			                break;
			            }
			            default:
			                // リトライの場合、いったん送っていたパラメータを削除して、送りなおす
			            ShowConnectErrorDialog(() => {
			                param?.Remove("access_token");
			                param?.Add("access_token", "" + SingletonMonoBehaviour<GameMaster>.Instance.access_token);
			                Request(parent, path, param, response, error);
			            });
			            break;
			        }	
                })
                .Subscribe();
			};

            //通信タイムアウト
            client.OnDisposed = () =>
            {
                // Treated as a timeout: the counter is released and the retry dialog shown, but
                // neither response nor error is called.
                Debug.Log( "Timed out" );
                dismiss.Subscribe();

                ShowConnectErrorDialog(() => {
                    // リトライの場合、いったん送っていたパラメータを削除して、送りなおす
                    param?.Remove( "access_token" );
                    param?.Add( "access_token", "" + SingletonMonoBehaviour<GameMaster>.Instance.access_token );
                    Request( parent, path, param, response, error );
                });
            };

            // Update Checkのチェックを行うApi
            if ( path != null )
            {
                // check api path
                switch (path)
                {
                    case "/services/check":
                    // ゲーム情報のチェックをするGetGamePatternInfoは、ゲームトップのみ実行する
                    // One Box Gachaの情報取得も、ゲームトップのみ実施したいので、ここには記述しない
                    // クイズのバナー表示をここに記述すると、虹の交流広場でバナー情報が更新できないので、
                    // クイズ関係の機能はここに書かない
                    // そもそも、虹の交流広場でクイズのチェックネームやバナー情報が更新出来なくても、
                    // 影討伐でクイズは処理はできるので、クイズのAPIは記載しないでよし。
                    case "/games/play":
                    case "/banners/all":
                    case "/asset_bundles/check":
                    case "/games/search":
                    case "/files/product.json":
                        // These paths, with /services/check falling through to them, are sent at
                        // once without a version check.
                        client.Request();
                        break;
					case "/boxes/all":
						// /boxes/all is version-checked only while a PresentNoticePanel exists;
						// otherwise it is sent at once.
						if( GameObject.Find("PresentNoticePanel") != null)
						{
							CheckUpdateVersion.CheckVersion(Common.GetPlatform(),SingletonMonoBehaviour<GameMaster>.Instance.BundleVersion, (isStartGame) => {
								if(isStartGame)
								{
									client.Request();
								}
							});
						}
						else
						{
							client.Request();
						}
						break;
                    default:
                        // Every other path is sent only if CheckVersion reports isStartGame true;
                        // when it reports false, the request is never sent.
                        CheckUpdateVersion.CheckVersion(Common.GetPlatform(),SingletonMonoBehaviour<GameMaster>.Instance.BundleVersion,(isStartGame) => {
                            if(isStartGame)
                            {
                                client.Request();
                            }
                        });
                        break;
                }
            }
            else
            {
                // A null path skips the switch and is always version-checked first.
                CheckUpdateVersion.CheckVersion(Common.GetPlatform(),SingletonMonoBehaviour<GameMaster>.Instance.BundleVersion,(isStartGame) => {
                    if(isStartGame)
                    {
                        client.Request();
                    }
                });
            }
        }
    }
}
