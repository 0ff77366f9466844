/*
 * Sets up a stage background. Start finds the main and skybox cameras and calls ChangeAreaStyle.
 * That resolves the area number, starts a coroutine that instantiates the fixed background prefab
 * from Resources, and sets the skybox gradient for the area. Once the coroutine sets
 * IsLoadCompletion, Update makes the fixed background follow the camera in x and sit at minus
 * twice the camera y.
 */
using UnityEngine;
using System.Collections;

/// <summary>背景の管理</summary>
public class StageMaterial : MonoBehaviour {
    #region 定数
    /// <summary>カメラのポジションX座標最小値</summary>
	private const float MinCameraPosX = 9f;
    /// <summary>カメラのポジションX座標最大値</summary>
	private const float MaxCameraPosX = 72f;
    /// <summary>ボスの画面内におけるカメラのポジションX座標最小値</summary>
	private const float BossMinCameraPosX = 12.5f;
    /// <summary>Resources内の背景が存在するパス</summary>
	private const string BGResourcesPath = "StageMaterial/";
    #endregion

	// ゲーム背景アニメーション背景

    /// <summary>実践背景エリア</summary>
	public GameObject bgAnimate;
    /// <summary>固定背景エリア</summary>
	public GameObject bgFixation;
    /// <summary>静止背景エリア</summary>
	public GameObject bgStatic;

    /// <summary>カメラオブジェクト</summary>
	GameObject cameraObj;
	/// <summary>スカイボックスカメラオブジェクト</summary>
	GameObject skyBoxCameraObj;
	/// <summary>スカイボックス静止画</summary>
	Skybox cameraSkyBox;
	/// <summary>カメラtransform</summary>
	Transform CameraTransform;
    /// <summary>背景(固定)Transform</summary>
	Transform bgFixationTransform;

	/// <summary>背景状態</summary>
	public bool IsLoadCompletion;

    /// <summary>背景読み込み</summary>
    /// <param name="areaNo">エリアNo</param>
	/// <param name="assetBundle">アセットバンドル</param>
	/// <returns>コルーチン</returns>
	IEnumerator LoadingBGAsset(int areaNo,AssetBundle assetBundle){
		// Waits one frame before loading.
		yield return 0;

		{
			//============================
            //背景固定
            string path = "Nobo/" + BGResourcesPath + "Jallerio_BG_" + areaNo.ToString() + "/fixation";
            Transform parent = bgFixation.transform;
			GameObject fixationObj = Instantiate(Resources.Load<GameObject>(path));
            fixationObj.transform.SetParent(parent);
            // On boss stages other than area 3, x is set from the stage width at index areaNo-1;
            // e.g. width 44 gives 44 / 2.2 = 20.
            if (WorldManager.IsBossStage() && areaNo != 3) {
                Vector3 p = fixationObj.transform.position;
                p.x = WorldManager.StageWidth[areaNo-1] / 2.2f;
                fixationObj.transform.position = p;
            }
			yield return null;
		}

	
		// bgFixation
		bgFixationTransform = bgFixation.transform;

		// カメラの位置
		CameraTransform = cameraObj.transform;

		// Update reads the two transforms cached just above, so this flag is set only after them.
		IsLoadCompletion = true;
	}


    /// <summary>背景スタイル変更</summary>
	public void ChangeAreaStyle(){
		// Cleared so Update stops following until the new load finishes.
		IsLoadCompletion = false;
		// ============= Area No =============
        int areaNo = SingletonMonoBehaviour<GameMaster>.Instance.SelectAreaNo;     // エリアNo
        // Stage data overrides the selected area, and a stored 0 is treated as area 1.
        if (WorldManager.GetStageData() != null) {
            areaNo = WorldManager.GetStageData().area_type_no;     // ステージのAreaTypeNo
            if (areaNo == 0) {
                areaNo = 1;
            }
        }
		// ===================================
		
		var bgAssetPath ="Jallerio_BG_" + areaNo.ToString();
		
		// AseetBundle開始
		StartCoroutine(LoadingBGAsset(areaNo,null));
		
		// 背景　スカイボックス
		switch ((StageArea)areaNo) {

		// =================== 洞穴 ====================
		case StageArea.Cave:{
				cameraSkyBox.material.SetColor("_Color1",CommonLib.RGBColor(0,0,0));
				cameraSkyBox.material.SetColor("_Color2",CommonLib.RGBColor(0,0,0));
				cameraSkyBox.material.SetColor("_Color3",CommonLib.RGBColor(0,0,0));
				
				cameraSkyBox.material.SetFloat("_Exponent1",1f);
				cameraSkyBox.material.SetFloat("_Exponent2",1f);
				cameraSkyBox.material.SetFloat("_Intensity",1f);
				break;
			}
			
			// =================== その他 ====================
		default:{
				cameraSkyBox.material.SetColor("_Color1",CommonLib.RGBColor(255,255,255));
				cameraSkyBox.material.SetColor("_Color2",CommonLib.RGBColor(19,92,232));
				cameraSkyBox.material.SetColor("_Color3",CommonLib.RGBColor(9,51,249));
				
				cameraSkyBox.material.SetFloat("_Exponent1",1.4f);
				cameraSkyBox.material.SetFloat("_Exponent2",1f);
				cameraSkyBox.material.SetFloat("_Intensity",1f);
				break;
			}
			
		}
	}

	// Use this for initialization
	void Start () {

		cameraObj = GameObject.FindWithTag("MainCamera");
		skyBoxCameraObj = GameObject.FindWithTag("SkyBoxCamera");
		cameraSkyBox = skyBoxCameraObj.GetComponent<Skybox>();

		// The cameras are found first because ChangeAreaStyle uses cameraSkyBox at once and its
		// coroutine reads cameraObj.
		ChangeAreaStyle();
	}

	void Update () {
        //ロード完了時
		if (IsLoadCompletion) {
			//もしロード完了していたら
			//追従設定
			var p = bgFixationTransform.position;
			p.x = CameraTransform.position.x;
			// E.g. camera y 1.5 puts the background at y -3.
			p.y = -(CameraTransform.position.y * 2);
			bgFixationTransform.position = p;
		}
	}
}
