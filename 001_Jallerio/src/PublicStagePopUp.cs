/*
 * Lists the public stages of one user. SetPublicStageData places a detail panel under this object
 * and wires it, plus a start-game callback, into the MyPageWorldListPanel here. It then searches
 * the user's games and fills the list from the reply. SetParentPanel must come first, because
 * starting a game hides that parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PublicStagePopUp : MonoBehaviour
{
    public GameObject WorldDetailPanelPrefab;

    private MyPageWorldListPanel worldListPanel;
    private GameObject parentPanel;
    private IList rawDataList;

    void Start()
    {

    }

    public void SetParentPanel(GameObject parentPanel)
    {
        this.parentPanel = parentPanel;
    }

    public void SetPublicStageData(string userId)
    {
        GameObject detailPanelObject = Instantiate(WorldDetailPanelPrefab, gameObject.transform.position, Quaternion.identity);
        detailPanelObject.SetParent(gameObject);
        detailPanelObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        worldListPanel = gameObject.GetComponent<MyPageWorldListPanel>();
        worldListPanel.OnStartGame = this.StartGamed;
        worldListPanel.detailPanel = detailPanelObject.GetComponent<WorldDetailPanel>();
        // Five above this panel's depth puts the detail panel over the list.
        detailPanelObject.GetComponent<WorldDetailPanel>().SetDepth(this.gameObject.GetComponent<UIPanel>().depth + 5);
        // レイヤー設定
        detailPanelObject.transform.ChangeLayersRecursively("DefaultUI");

        var uploadData = new Dictionary<string, string>();
        uploadData.Add("access_token", "" + GameMaster.Instance.access_token);
        uploadData.Add("user_id", userId);
        ApiManager.Request(this, "/games/search", uploadData,
        delegate (WWW response)
            {
            // ハッシュテーブルの取得 
            IDictionary hashtable = (Json.Deserialize(response.text) as IDictionary);

            // Each reply carries the next access token, saved before the list is read.
            GameMaster.Instance.access_token = hashtable["access_token"] as string;

            // リストデータの取得 
            IList dataList = Json.Deserialize("[" + response.text + "]") as IList;
            // The body was wrapped in brackets into a one-element list, so this loop just pulls
            // the games array from the single object.
            foreach (IDictionary dic in dataList)
            {
                rawDataList = dic["games"] as IList;
            }

            // リストの作成
            SoundManager.PlaySE("ButtonPositive");
            worldListPanel.Show(rawDataList, string.Empty);
        });
    }

    /// <summary>
    /// Called through OnStartGame: dismisses the list without sound and hides the parent.
    /// </summary>
    private void StartGamed()
    {
        worldListPanel.DissmissNotSound();
        parentPanel.SetActive(false);
    }

}
