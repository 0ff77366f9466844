/*
 * Runs the home screen's Kaburin characters. Start shuffles the character list, spawns up to five
 * owned characters at distinct position slots, and may add one unowned character that walks on as
 * a video-ad prompt. A 1.5-second timer then walks random characters to free slots, while
 * LateUpdate turns taps into a reaction or an ad request. The arrays characters,
 * coveringPositionIndex and isCharacterWalking share one slot index, which is also each character
 * container's sibling index under homeView. Play-end callbacks chain the walk, idle and exit
 * animations, and WalkToRight moves everyone off-screen during a scene change.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Utilities.Jallerio;
using UniRxExtensions;

/// <summary>
/// カブリンアニメ管理
/// </summary>
public class HomeKaburinManager : SingletonMonoBehaviour<HomeKaburinManager> {
    private const int MAX_CHARACTERS = 5;

    [SerializeField] GameObject homeCoin;  // IdolPhoneボタンのObject
    public Transform[] characterPositions;
    public GameObject[] characterPrefabs;
    public Script_SpriteStudio_ManagerDraw homeView;
    public Camera animationCamera;
    public HomeVideoAdManager homeVideoAdManager;

    /// <summary>
    /// Parallel per-slot arrays sized placedCharacterCount in Start: the character's root, the
    /// index into characterPositions it occupies or is heading to (-1 while unassigned), and
    /// whether WalkToPosition is still moving it.
    /// </summary>
    Script_SpriteStudio_Root[] characters;
    int[] coveringPositionIndex;
    bool[] isCharacterWalking;
    GameObject videoAdCharacter;
    Camera rayCamera;

    bool isChangingAnime = false;
    [SerializeField]
    string nextLevel = string.Empty;

    bool isWalking = false;

    int homeInteractionLayer;
    bool debugMouseFlag = false;

    /// <summary>動画広告の素材になるキャラのID。-1は不正値なので、実際に参照する前に磨く</summary>
    int videoAdCharacterId = -1;

    MyPageLogic logic;

    private int placedCharacterCount;

    /// <summary>
    /// アニメ
    /// </summary>
    enum CharacterAnimation {
        Wait = 0,   // 思考中
        GameClear,  // 笑顔
        Change,     // 変身
        Stcking,    // 玉の後継を持つ
        max_animations,
    }

    /// <summary>
    /// Builds a container with the same collider and layer as placed characters, but scales the
    /// container by 4 and the character by 0.24, so the ad character draws at about 0.96 of its
    /// prefab size.
    /// </summary>
    static GameObject CreateVideoAdCharacter(Script_SpriteStudio_ManagerDraw manager, GameObject prefab) {
        var container = CreateCharacterContainer(manager.transform);
        container.transform.localScale = new Vector3(4, 4, 1);
        var character = Instantiate(prefab, container.transform);

        var root = character.GetComponent<Script_SpriteStudio_Root>();
        root.InstanceManagerDraw = manager;
        root.transform.localScale = new Vector3(0.24f, 0.24f, 1);

        return character;
    }

    /// <summary>
    /// 動画広告のカブリンが画面端から歩いてきて、しばらく待機した後に反対側へ去る
    /// </summary>
    static IEnumerator VideoAdCharacterCoroutine(GameObject character) {
        var root = character.GetComponent<Script_SpriteStudio_Root>();
        root.AnimationPlay(root.DataAnimation.IndexGetAnimation("Walking"), -1, -1, 0.0f
            , Script_SpriteStudio_Root.PlayStyle.NO_CHANGE
            , string.Empty, int.MinValue, string.Empty, int.MaxValue);

        // The coroutine moves the container, not the character, because the collider used for taps
        // sits on the container.
        var container = character.transform.parent;

        // 移動方向(-1 or 1)を抽選
        int moveSign = Random.Range(0, 2) * 2 - 1;
        // moveSign 1 starts at x = -700 facing right; -1 starts at x = 700, turned 180 degrees
        // about Y so it faces left.
        container.localPosition = new Vector3(700f * -moveSign, -350f, -100f);
        container.localRotation = moveSign == -1 ? Quaternion.Euler(0, 180, 0) : Quaternion.identity;

        yield return new WaitForSeconds(Random.Range(5f, 20f));
        character.SetActive(true);

        //停止位置まで歩く
        var pos = container.localPosition;
        while (true) {
            pos.x += 100f * moveSign * Time.deltaTime;
            // Stops once x passes 100 in the walking direction: moving right (1) from -700 stops
            // when x > 100, and moving left (-1) from 700 stops when x < 100, so both directions
            // stop near x = 100.
            if (System.Math.Sign(pos.x.CompareTo(100f)) == moveSign) break;
            container.localPosition = pos;
            yield return null;
        }

        //待機アニメーション再生
        root.AnimationPlay(root.DataAnimation.IndexGetAnimation("Wait"), -1, -1, 0.0f
            , Script_SpriteStudio_Root.PlayStyle.NO_CHANGE
            , string.Empty, int.MinValue, string.Empty, int.MaxValue);

        yield return new WaitForSeconds(10f);

        //画面外まで歩いて消える
        root.AnimationPlay(root.DataAnimation.IndexGetAnimation("Walking"), -1, -1, 0.0f
            , Script_SpriteStudio_Root.PlayStyle.NO_CHANGE
            , string.Empty, int.MinValue, string.Empty, int.MaxValue);

        while (true) {
            pos.x += 100f * moveSign * Time.deltaTime;
            // Leaves when x passes 700 * moveSign, i.e. x > 700 going right or x < -700 going
            // left, at 100 units per second.
            if (System.Math.Sign(pos.x.CompareTo(700f * moveSign)) == moveSign) {
                character.SetActive(false);
                yield break;
            }
            container.localPosition = pos;
            yield return null;
        }
    }

    void Start() {
        // カブりんの順番をシャッフルし、現在のキャラがいれば先頭にする
        var kaburinOrder = AllCharacters().ToList();
        // Remove returns true only if the current character was in the 0–8 list, so it is put back
        // at the front after shuffling and is always among the first five picked if owned.
        var hasCurrentCharacter = kaburinOrder.Remove(GameMaster.CharacterId);
        RandomizeList(kaburinOrder);
        if (hasCurrentCharacter) kaburinOrder.Insert(0, GameMaster.CharacterId);

        // オーナー済みカブリン
        var ownedCharacters = kaburinOrder.
            Where(x => HasCharacter((GameManager.CharaIndex)x)).
            Take(MAX_CHARACTERS).
            ToList();

        // 動画広告の素材に取る奴を決定
        videoAdCharacterId = kaburinOrder.
            Except(ownedCharacters).
            First();

        //　配置するカブリン数を求める。保持カブリンは5体まで表示
        placedCharacterCount = ownedCharacters.Count;

        // These arrays must exist before PlaceCharacters, which fills them and starts
        // WalkToPosition for every slot.
        isCharacterWalking = new bool[placedCharacterCount];
        coveringPositionIndex = new int[placedCharacterCount];
        logic = FindObjectOfType<MyPageLogic>();
        homeInteractionLayer = LayerMask.GetMask("HomeInteraction");

        debugMouseFlag = false;

        homeView.CameraTarget = animationCamera;
        characters = new Script_SpriteStudio_Root[placedCharacterCount];

        //乱数からカブリン生成
        PlaceCharacters(ownedCharacters);

        // 動画広告のカブリンをセット
        if (homeVideoAdManager.CanVideoWatch) {
            videoAdCharacter = CreateVideoAdCharacter(homeView, characterPrefabs[videoAdCharacterId]);
            videoAdCharacter.name = videoAdCharacterId.ToString();
            videoAdCharacter.SetActive(false);

            // The walk coroutine is cut short when the ad manager's count stream, filtered by
            // TakeFirst on a count at or below zero, emits, or when this object is destroyed;
            // Finally then hides the ad character in every case.
            Observable.FromCoroutine(() => VideoAdCharacterCoroutine(videoAdCharacter))
                .TakeUntil(homeVideoAdManager.AvailableCountChangedAsObservable()
                    .TakeFirst(x => x <= 0))
                .TakeUntilDestroy(gameObject)
                .Finally(() => {
                    if (videoAdCharacter) videoAdCharacter.SetActive(false);
                })
                .Subscribe();
        }

        //1.5秒に一度のランダム移動
        Observable.Interval(System.TimeSpan.FromSeconds(1.5))
            .Subscribe(_ => {
                int r = Random.Range(0, 100);

                int probability = 50;
                // The move chance falls as fewer characters are placed: with 5, probability stays
                // 50 and r >= 50 gives a 50% chance each tick; with 2 it becomes 65, giving 35%.
                probability += (5 - placedCharacterCount) * 5;

                if (r >= probability) {
                    MoveRandomCharacter();
                }
            })
            .AddTo(gameObject);
    }

    void MoveRandomCharacter() {
        //移動させるカブリンのidと移動位置を抽選
        int moveCharacterId = Random.Range(0, placedCharacterCount);
        // A character still on its way is left to finish that walk.
        if (isCharacterWalking[moveCharacterId]) return;
        // The character's own current slot is still in coveringPositionIndex, so
        // UniqueRandomInArray always picks a different position. If every position were occupied,
        // that loop would not return.
        coveringPositionIndex[moveCharacterId] = UniqueRandomInArray(0, characterPositions.Length, coveringPositionIndex);

        //移動させるカブリンに対し、コルーチンで移動
        StartCoroutine(WalkToPosition(moveCharacterId, coveringPositionIndex[moveCharacterId], 1.0f));
    }

    #region HomeCoin
    //HomeScreenからコインを取得
    public void UpdateCoinCount() {

        // Taps during a fade are ignored, so no coin is granted then.
        if (FadeManager.IsFading) return;

        //プレイヤーにコインを渡す
        GameMaster.Coin++;
        GameMaster.Header.ResetStatus();

        Debug.Log("Coin Get!");

        //コイン取得SE
        SoundManager.PlaySE("Gimmick096");
    }

    /// <summary>
    /// オフラインコイン計算処理
    /// </summary>
    void GetCoins() {
    }

    /// <summary>
    /// Always returns 0.
    /// </summary>
    int CalculateKaburinCount() {
        return 0;
    }
    #endregion

    /// <summary>
    /// Packs the local time as digits MMDDhhmmss in a long, e.g. 3 December 14:05:09 gives
    /// 12*100000000 + 3*1000000 + 14*10000 + 5*100 + 9 = 1203140509. The year is dropped.
    /// </summary>
    long GetCurrentTimeAsInt() {
        var dt = System.DateTime.Now;

        long month = dt.Month;
        long day = dt.Day;
        long hour = dt.Hour;
        long minute = dt.Minute;
        long second = dt.Second;

        month *= 100000000;
        day *= 1000000;
        hour *= 10000;
        minute *= 100;

        return month + day + hour + minute + second;
    }

    //待機アニメーション再生
    void SetIdleAnimation(int index) {
        //カブリンの向きを変える処理
        float pos = characters[index].transform.parent.localPosition.x;

        characters[index].transform.parent.rotation = Quaternion.Euler(0, 0, 0);

        // Containers on the right half (x >= 0) are turned 180 degrees about Y; the others keep
        // the identity rotation set just above.
        if (pos >= 0) {
            characters[index].transform.parent.rotation = Quaternion.Euler(0, 180, 0);
        } else {
            characters[index].transform.parent.Rotate(new Vector3(0, 0, 0));
        }

        //待機アニメーション再生
        characters[index].AnimationPlay(characters[index].IndexGetAnimation(CharacterAnimation.Wait.ToString()), -1, -1, 0.0f
       , Script_SpriteStudio_Root.PlayStyle.NO_CHANGE
       , string.Empty, int.MinValue, string.Empty, int.MaxValue);

        //アニメーション再生終了時に、処理を行う。再生終了が無いアニメーションなら削除
        characters[index].FunctionPlayEnd = AppearEnd;
    }

    //登場アニメーションが終了した時の処理
    public bool AppearEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll) {
        //移動中は待機アニメーションを再生しない
        int index = InstanceRoot.transform.parent.GetSiblingIndex();
        // The slot index comes from the container's sibling index, which matches the characters
        // array only while the containers sit under homeView in the order PlaceCharacters created
        // them.
        if (!isCharacterWalking[index]) {
            InstanceRoot.AnimationPlay(InstanceRoot.IndexGetAnimation(CharacterAnimation.Wait.ToString()), -1, -1, 0.0f
                   , Script_SpriteStudio_Root.PlayStyle.NO_CHANGE
                   , string.Empty, int.MinValue, string.Empty, int.MaxValue);
        }

        //登場アニメーションの再生終了処理を初期化
        InstanceRoot.FunctionPlayEnd = null;

        return true;
    }

    /// <summary>
    /// Returns false when the touch hits layer 18 through DefaultUICamera or layer 5 through
    /// MyPageUICamera, so UI in front blocks the tap. Otherwise it returns true only if the ray
    /// from the HomeVideoAdManager's rayCamera hits a collider named after a character container.
    /// rayCamera is looked up on the first touch and cached.
    /// </summary>
    private bool DetectClick() {

        //タッチ位置から決められた方向にRayを伸ばして当たり判定
        var swp = TouchUtils.GetTouchSwipePosition();
        if (swp.HasValue) {
            if (rayCamera == null) {
                rayCamera = FindObjectOfType<HomeVideoAdManager>().rayCamera;
            }
            var ray = GameObject.Find("DefaultUICamera").GetComponent<Camera>().ScreenPointToRay(swp.Value);
            if (Physics.Raycast(ray.origin, ray.direction, Mathf.Infinity, 1 << 18)) {
                return false;
            }

            var myPageRay = GameObject.Find("MyPageUICamera").GetComponent<Camera>().ScreenPointToRay(swp.Value);
            if (Physics.Raycast(myPageRay.origin, myPageRay.direction, Mathf.Infinity, 1 << 5)) {
                return false;
            }

            ray = rayCamera.ScreenPointToRay(swp.Value);
            var hit = Physics2D.Raycast(ray.origin, ray.direction, Mathf.Infinity, int.MinValue);
            if (hit.collider && hit.collider.gameObject.name.Contains("characterTransform")) return true;
        }
        return false;
    }

    void LateUpdate() {
        // Taps are ignored while provisional, while a start panel exists, or while the favorite
        // view is handling a character touch.
        if (GameMaster.IsProvisional || logic.startPanel != null || logic.favarite.isTouchCharacter) return;

        var p = TouchUtils.GetTouchPosition();
        if (p.HasValue) {
            Ray ray = animationCamera.ScreenPointToRay(p.Value);
            // The first check uses animationCamera and the HomeInteraction layer within 50 units.
            // DetectClick then confirms the hit through the other cameras.
            RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, 50.0f, homeInteractionLayer);

            if (hit.collider) {
                if (DetectClick()) {
                    SoundManager.PlaySE("PlayerDamage");

                    // The ad character is recognised by its container, since the collider lives on
                    // the parent of videoAdCharacter.
                    if (videoAdCharacter != null && hit.transform == videoAdCharacter.transform.parent) {
                        homeVideoAdManager.ShowVideoAd(videoAdCharacterId);


                    } else {
                        int idx = hit.transform.GetSiblingIndex();
                        // The collider is disabled here and re-enabled by EscapeKaburin, so repeat
                        // taps are ignored during the reaction.
                        hit.collider.enabled = false;
                        StartCoroutine(EscapeKaburin(idx, hit.collider));
                        // The child's name is the prefab index written in PlaceCharacters, parsed
                        // back to pick the voice clip name from Config.CharaName.
                        SoundManager.PlayVoice("VoiceSDTap_" + Config.CharaName[int.Parse(hit.collider.transform.GetChild(0).name)]);
                    }
                }
            }
        }
    }

    public static void RandomizeList<T>(List<T> list) {
        // Fisher-Yates shuffle
        var n = list.Count;
        while (n > 1) {
            n--;
            // Random.Range with ints excludes the maximum, so k is in 0..n and each element can
            // stay in place, which keeps the shuffle uniform.
            var k = Random.Range(0, n + 1);
            var value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    static IEnumerable<int> AllCharacters() {
        yield return 0;
        yield return 1;
        yield return 2;
        yield return 3;
        yield return 4;
        yield return 5;
        yield return 6;
        yield return 7;
        yield return 8;
    }

    /// <summary>
    /// The name "characterTransform" is what DetectClick searches for, and the HomeInteraction
    /// layer is what LateUpdate's mask selects. Setting position after SetParent puts the container
    /// at the world origin before WalkToPosition moves it.
    /// </summary>
    static GameObject CreateCharacterContainer(Transform parent) {
        var container = new GameObject();
        container.name = "characterTransform";
        container.ChangeLayer("HomeInteraction");
        container.transform.SetParent(parent, false);
        container.transform.localScale = new Vector3(1, 1, 1);
        container.transform.position = new Vector3(0, 0, 0);
        var collider = container.AddComponent<CircleCollider2D>();
        collider.radius = 28;
        collider.offset = new Vector2(0, 20);
        collider.isTrigger = true;

        return container;
    }

    //既存の配列に含まれない乱数の生成
    static int UniqueRandomInArray(int min, int max, int[] a) {
        while (true) {
            int id = Random.Range(min, max);

            bool isUnique = true;

            for (int i = 0; i < a.Length; i++) {
                if (id == a[i]) {
                    isUnique = false;
                    break;
                }
            }

            if (isUnique) return id;
        }
    }

    //predicateを満たす乱数を生成
    static int RandomFirst(int min, int max, System.Func<int, bool> predicate) {
        // Retries until the predicate holds, so it loops forever if no value in min..max-1
        // satisfies it.
        while (true) {
            var n = Random.Range(min, max);
            if (predicate(n)) return n;
        }
    }

    static bool HasCharacter(GameManager.CharaIndex charaIndex) {
        // The 主人公 character always counts as owned, whatever GameManager reports.
        return charaIndex == GameManager.CharaIndex.主人公 || SingletonMonoBehaviour<GameManager>.instance.HasTargetCharacter(charaIndex);
    }

    /// <summary>
    /// 乱数によるカブリンの出現
    /// </summary>
    void PlaceCharacters(List<int> ownedCharacters) {
        //非表示から表示になると、カブリンの顔にテクスチャが貼られていない場合がある
        if (GameMaster.CharacterId == (int)GameManager.CharaIndex.ジューゴ) {
            GameMaster.CharacterId = (int)GameManager.CharaIndex.主人公;
        }

        ///初期化
        for (var i = 0; i < coveringPositionIndex.Length; i++)
            coveringPositionIndex[i] = -1;

        // Holds the character IDs already spawned. It starts at -1 so that no real ID, which are
        // 0–8, is treated as taken.
        var spawnedTypeIndex = new int[placedCharacterCount];
        for (var i = 0; i < spawnedTypeIndex.Length; i++)
            spawnedTypeIndex[i] = -1;

        for (int i = 0; i < placedCharacterCount; i++) {
            //位置
            coveringPositionIndex[i] = UniqueRandomInArray(0, characterPositions.Length, coveringPositionIndex);

            // 重複しないように、or 出せるキャラがいなくなるまで
            int toSpawnTypeId = RandomFirst(0, ownedCharacters.Count, r =>
                !spawnedTypeIndex.Any(id => id == ownedCharacters[r])
            );
            spawnedTypeIndex[i] = ownedCharacters[toSpawnTypeId];

            var container = CreateCharacterContainer(homeView.transform);
            var character = Instantiate(characterPrefabs[spawnedTypeIndex[i]], container.transform);
            character.name = spawnedTypeIndex[i].ToString();
            characters[i] = character.GetComponent<Script_SpriteStudio_Root>();
            characters[i].InstanceManagerDraw = homeView;
            characters[i].transform.localScale = new Vector3(0.24f, 0.24f, 0.24f);

            // Speed 10 makes the entrance walk ten times faster than the 1.0 used for later random
            // moves.
            StartCoroutine(WalkToPosition(i, coveringPositionIndex[i], 10.0f));
        }

    }

    void OnApplicationPause(bool isPause) {
        if (isPause) {
        }
    }

    /// <summary>
    /// 次のシーンに切り替える
    /// </summary>
    /// <param name="levelName"></param>
    public void ChangeCharactersAnimation(string levelName) {

        // The flag blocks re-entry while a level load is pending and is reset only when no
        // BaseLogic exists, so a later call can try again.
        if (isChangingAnime) return;
        nextLevel = levelName;
        isChangingAnime = true;
        BaseLogic logic = FindObjectOfType<BaseLogic>();
        if (logic != null) {
            logic.myLoadLevel(nextLevel, 0.3f);
        }  else {
            isChangingAnime = false;
        }
    }

    //出なくなった
    public void GetCoin(System.Action act) {
        // Runs the callback at once; no coin is involved.
        act();
    }

    //初めのカブリンを待機処理へ
    public bool AwakeEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll) {
        //起動したら、登場アニメーションの再生終了処理を初期化
        InstanceRoot.FunctionPlayEnd = null;

        // Several characters can end their awake animation, but the isWalking flag starts
        // WalkToRight only once.
        if (isWalking) return true;

        isWalking = true;
        StartCoroutine(WalkToRight());

        return true;
    }

    /// <summary>
    /// 指定地点へ移動
    /// </summary>
    /// <param name="kaburinIndex"></param>
    /// <param name="posIndex"></param>
    /// <param name="speed"></param>
    /// <returns></returns>
    public IEnumerator WalkToPosition(int kaburinIndex, int posIndex, float speed = 10.0f) {
        // While this flag is set, MoveRandomCharacter skips the slot and AppearEnd does not
        // restart the idle animation.
        isCharacterWalking[kaburinIndex] = true;

        //カブリンの向きを変える処理
        float pos = characters[kaburinIndex].transform.parent.position.x;

        if (pos >= characterPositions[posIndex].position.x) {
            characters[kaburinIndex].transform.parent.rotation = Quaternion.Euler(0, 180, 0);
        } else {
            characters[kaburinIndex].transform.parent.rotation = Quaternion.Euler(0, 0, 0);
        }

        //歩きアニメーション再生
        characters[kaburinIndex].AnimationPlay(characters[kaburinIndex].IndexGetAnimation("Walking"), -1, -1, 0.0f
          , Script_SpriteStudio_Root.PlayStyle.NO_CHANGE
          , string.Empty, int.MinValue, string.Empty, int.MaxValue);

        Vector3 start = characters[kaburinIndex].transform.parent.position;
        Vector3 end = characterPositions[posIndex].position;

        float runningTime = 0;

        //小さくなる処理
        Vector3 initialScale = characters[kaburinIndex].transform.parent.localScale;
        float shrinkAmount = 0;
        // Target scale depends on the slot: positions 0–4 shrink by 0.44 to 2.56, 5–11 by 0.22 to
        // 2.78, and 12 and above stay at 3.0.
        if (posIndex < 12)
        {
            shrinkAmount += 0.22f;
            if (posIndex < 5) shrinkAmount += 0.22f;
        }

        float finalShrink = 3.0f - shrinkAmount;

        Vector3 finalScale = new Vector3(finalShrink, finalShrink, finalShrink);
        //positionの初期位置から終了位置の移動.
        float totalRunningTime = Vector3.Distance(start, end) / speed;

        characters[kaburinIndex].gameObject.SetActive(true);
        while (runningTime < totalRunningTime) {
            runningTime += Time.deltaTime;
            // t can exceed 1 on the last frame. Vector3.Lerp clamps it, and the exact end position
            // is set again after the loop.
            float t = (runningTime / totalRunningTime);

            // Lerpで座標を補間.
            characters[kaburinIndex].transform.parent.localScale = Vector3.Lerp(initialScale, finalScale, t);
            characters[kaburinIndex].transform.parent.position = Vector3.Lerp(start, end, t);
            yield return 0;
        }

        isCharacterWalking[kaburinIndex] = false;

        //位置を移動先の座標に設定.
        characters[kaburinIndex].transform.parent.position = end;

        //待機アニメーション再生
        SetIdleAnimation(kaburinIndex);

        yield break;
    }

    /// <summary>
    /// 右へ向けて移動し続けて画面外に行ったら、シーン遷移する
    /// </summary>
    /// <returns></returns>
    IEnumerator WalkToRight() {
        // After a 0.2-second delay, every character plays "walk" once, and WalkOutEnd clears the
        // callback when it ends.
        yield return new WaitForSeconds(0.2f);
        //歩きアニメーション再生
        foreach (Script_SpriteStudio_Root c in characters) {
            c.AnimationPlay(c.IndexGetAnimation("walk"), 1, -1, 0.0f
                    , Script_SpriteStudio_Root.PlayStyle.NO_CHANGE
                    , string.Empty, int.MinValue, string.Empty, int.MaxValue);

            //アニメーション再生終了時に、処理を行う。再生終了が無いアニメーションなら削除
            c.FunctionPlayEnd = WalkOutEnd;
        }

        BaseLogic logic = FindObjectOfType<BaseLogic>();
        if (logic != null) {
            logic.myLoadLevel(nextLevel, 0.3f);
        }

        // The loop never ends on its own. It moves each container one world unit per second along
        // the character's right and runs until the level load destroys this object.
        while (true) {
            foreach (Script_SpriteStudio_Root c in characters) {
                c.transform.parent.position += c.transform.right * Time.deltaTime;
            }
            yield return null;
        }
    }

    /// <summary>
    /// タップされたカブリンのリアクション
    /// </summary>
    IEnumerator EscapeKaburin(int index, Collider2D hit) {
        Script_SpriteStudio_Root cha = characters[index];
        // GameClear plays once, with a play count of 1, unlike the looping walk and idle
        // animations.
        cha.AnimationPlay(cha.IndexGetAnimation(CharacterAnimation.GameClear.ToString()), 1, -1, 0.0f
              , Script_SpriteStudio_Root.PlayStyle.NO_CHANGE
              , string.Empty, int.MinValue, string.Empty, int.MaxValue);
        yield return null;

        // The collider stays off for one frame plus one second, which spaces out taps on the same
        // character.
        yield return new WaitForSeconds(1.0f);

        //Colliderを再度有効にする
        hit.enabled = true;
    }

    //右移動終了
    public bool WalkOutEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll) {
        // Only clears the callback so it does not fire on later animations.
        InstanceRoot.FunctionPlayEnd = null;

        return true;
    }
}
