/*
 * Runs the falling-girl game loop. Awake builds pools of inactive sprite copies: three colour rows
 * of ten, five rare sprites and twenty combo labels. Each frame, Update spawns a wave from those
 * pools every `frequency` frames, tests the pointer for hits, raises the level and moves the trail
 * object. Spawning reactivates pooled objects and touching starts a fade, so only particle effects
 * are created at run time. A touched colour girl feeds the same-tag combo, which drives sound,
 * timer recovery and the five-combo count that gates level-ups. A touched rare sprite clears every
 * active colour girl and may record its tag through SaveScript.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GirlsCache : MonoBehaviour {

    //GirlsArrray参照用
    private const string T_pink = "pink";
    private const string T_blue = "blue";
    private const string T_green = "green";
    //レア参照用
    private const string T_kiki = "Kiki";
    private const string T_magika = "Magika";
    private const string T_miku = "Miku";
    private const string T_penguin = "Penguin";

    /// <summary>
    /// On-screen readouts: Update writes the frequency, the five-combo count is written when it
    /// rises, and the hole target is written at levels 9 to 12.
    /// </summary>
    public tk2dTextMesh FreqLabel;
    public tk2dTextMesh FiveComboLabel;
    public tk2dTextMesh HolePosLabel;

    /// <summary>
    /// Inspector switches that let LevelUpSchedule enter levels 9 to 12 without the score and
    /// five-combo conditions.
    /// </summary>
    public bool DebugLevel_9;
    public bool DebugLevel_10;
    public bool DebugLevel_11;
    public bool DebugLevel_12;

    private MainGameScript main;

    /// <summary>
    /// Speed given to each GirlMoveComp at spawn, and to every pooled sprite on level-up; seeded
    /// from MainGameScript.StartSpeed in Start.
    /// </summary>
    private float nowSpeed;

    private int numSpawnGirls;

    /// <summary>
    /// Prefabs cloned in Awake: blue, pink and green fill the colour pool, and red plus the four
    /// rare prefabs fill rareGirlList. The bounds of redGirl also fix the column width and girlH.
    /// </summary>
    public tk2dSpriteAnimator blueGirl;
    public tk2dSpriteAnimator pinkGirl;
    public tk2dSpriteAnimator greenGirl;
    public tk2dSpriteAnimator redGirl;

    public tk2dSpriteAnimator magikaGirl;
    public tk2dSpriteAnimator kikiGirl;
    public tk2dSpriteAnimator mikuGirl;
    public tk2dSpriteAnimator penguin;

    /// <summary>
    /// levelLabel, girlsLabel and centeComboLabel are recoloured together and flashed as one group
    /// through centerLabels. comboLabel is only the template for the pooled per-touch labels.
    /// </summary>
    public tk2dTextMesh levelLabel;
    public tk2dTextMesh comboLabel;
    public tk2dTextMesh centeComboLabel;
    public tk2dTextMesh girlsLabel;
    //ノーマルモードか？
    public bool isNormal;

    /// <summary>
    /// Used both to cast the touch ray and to turn the pointer position into world space for the
    /// trail object.
    /// </summary>
    public Camera gameCamera;
    public tk2dCamera tkCam;

    /// <summary>
    /// Must carry a TimerScript, fetched once in Awake, which receives time recovery and
    /// decrease-percent changes.
    /// </summary>
    public GameObject timerController;

    private TimerScript timerScript;

    /// <summary>
    /// Colour for each tag. Combo labels take only its RGB, and regular particles use it at alpha
    /// 0.2.
    /// </summary>
    public Color Pink;
    public Color Green;
    public Color Blue;

    /// <summary>
    /// Copies per colour. When all ten copies of the drawn colour are active, that column of the
    /// wave stays empty.
    /// </summary>
    private int girlsLength = 10;
    //列の縦の数
    private int numLine = 5;

    //ある一角の列に女の子を生成するときの生成頻度
    private int frequency;

    /// <summary>
    /// Frame counter. A wave spawns whenever it is a multiple of frequency, so frequency 66 means
    /// every 66th frame. frequency must never be zero, or the modulo throws.
    /// </summary>
    private int updateCount;

    /// <summary>
    /// Pool indexed [colour, copy], where colour 0 is blue, 1 is pink and 2 is green.
    /// </summary>
    private tk2dSpriteAnimator[,] girlsArray = null;

    /// <summary>
    /// Five rare clones in fixed order (redGirl, mikuGirl, penguin, kikiGirl, magikaGirl);
    /// spawnGirls selects them by these indices.
    /// </summary>
    private List<tk2dSpriteAnimator> rareGirlList = new List<tk2dSpriteAnimator>();

    private tk2dSpriteAnimator[] rareGirlsArray = null;

    /// <summary>
    /// X centres of the five columns, filled in Awake.
    /// </summary>
    private float[] girlsXPosArray = null;

    /// <summary>
    /// Twenty reusable combo labels, each hidden again by FadeOut. If all are active, a touch shows
    /// no label. It then also skips timer recovery and the centre combo text, because those are set
    /// inside the same loop.
    /// </summary>
    private tk2dTextMesh[] NumComboLabelCache = null;
    private int ComboLabelStock = 20;

    /// <summary>
    /// Read by FlashLabels, which takes its starting colour from the first entry.
    /// </summary>
    private List<tk2dTextMesh> centerLabels = null;

    //ステージの幅と高さ
    public int screenW;
    public int screenH;

    /// <summary>
    /// Height of the redGirl bounds. Spawns start one height above screenH, and particles appear
    /// half a height plus 10 below the touched girl.
    /// </summary>
    public float girlH;

    /// <summary>
    /// Starts at 1 and rises one step at a time up to 12. spawnGirls uses it to limit how many
    /// columns and colours a wave has.
    /// </summary>
    private int currentLevel = 1;
    /// <summary>
    /// Counts how often a combo reached exactly five; levels 3 to 12 each require a minimum count.
    /// </summary>
    private int numOfFiveComdo;
    private int numCombo = 0;

    /// <summary>
    /// Tag of the last colour girl touched; null until the first touch.
    /// </summary>
    private string beforeGirlTag = null;

    private int currentScore = 0;

    //スコアに反映させるか　左右同時押し連打はダメにするため
    private bool addedScore = false;

    //ブルーだけの女の子しか出ないフラグ
    public bool onlyBlueGirlSpawn;

    /// <summary>
    /// Target handed to main.MoveHole by HoleUpSchedule, set from level 8 as a fraction of screenH;
    /// for example, 0.063 of a 960-high screen is about 60.
    /// </summary>
    public float holeMoveToYPos;

    //指定Level上がるたびにホールをあげるY座標

    //レアな女の子が出る確率（/100
    public float RareSpawnProbability;

    /// <summary>
    /// Particle prefabs cloned on each hit. Regular particles are tinted by tag; rare particles
    /// keep their own colour.
    /// </summary>
    public ParticleSystem RegPTCObj;
    public ParticleSystem RarePTCObj;

    private List<ParticleSystem> ptcList = new List<ParticleSystem>();

    public GirlsCache() {
    }

    /// <summary>
    /// The properties return the pool array and list themselves, so callers can change their
    /// contents.
    /// </summary>
    public tk2dSpriteAnimator[,] GirlsArray {
        get {
            return girlsArray;
        }
    }

    public int CurrentScore {
        get {
            return currentScore;
        }
    }

    public int CurrentLevel {
        get {
            return currentLevel;
        }
    }

    public List<tk2dSpriteAnimator> RareGirlsList {
        get {
            return rareGirlList;
        }
    }

    void Awake() {
        // The tk2d camera's native resolution serves as the stage size for every position computed
        // here.
        screenW = tkCam.nativeResolutionWidth;
        screenH = tkCam.nativeResolutionHeight;

        float gWidth = redGirl.Sprite.GetBounds().size.x;
        girlH = redGirl.Sprite.GetBounds().size.y;

        // The width left after five girls is split into six gaps and scaled by 0.6. For example,
        // screenW 640 and width 80 give (640-400)/6*0.6 = 24, so columns sit 104 apart at 112,
        // 216, 320, 424 and 528. screenW / 2 is integer division.
        float gap = (screenW - gWidth * numLine) / (numLine + 1f) * 0.6f;

        //5列の　女の子のX座標を入れる配列
        girlsXPosArray = new float[] {
            screenW / 2 - (gWidth + gap) * 2,
            screenW / 2 - (gWidth + gap),
            screenW / 2,
            screenW / 2 + (gWidth + gap),
            screenW / 2 + (gWidth + gap) * 2
        };

        //青、ピンク、緑の女の子の数を2倍用意しておく
        //女の子の色決め（0=青、1=ピンク、2=緑
        girlsArray = new tk2dSpriteAnimator[3, girlsLength];
        // Clones are parked at (-1000,-1000) and deactivated; spawnGirls moves each one into place
        // before activating it.
        for (int i = 0; i < 3; i++) {
            for (int j = 0; j < girlsLength; j++) {
                tk2dSpriteAnimator spriteToCopy = blueGirl;
                switch (i) {
                    case 0:
                    break;

                    case 1:
                    spriteToCopy = pinkGirl;
                    break;

                    case 2:
                    spriteToCopy = greenGirl;
                    break;
                }
                tk2dSpriteAnimator copiedGirl = Instantiate(spriteToCopy, new Vector3(-1000, -1000, 0), spriteToCopy.transform.rotation);
                copiedGirl.gameObject.SetActive(false);
                girlsArray[i, j] = copiedGirl;
            }
        }

        // The order of this switch fixes the rareGirlList indices that spawnGirls relies on. Every
        // rare clone uses redGirl's rotation and sits at z -2.
        for (int i = 0; i < 5; i++) {
            tk2dSpriteAnimator spriteToCopy = redGirl;
            switch (i) {
                case 0:
                spriteToCopy = redGirl;
                break;

                case 1:
                spriteToCopy = mikuGirl;
                break;

                case 2:
                spriteToCopy = penguin;
                break;

                case 3:
                spriteToCopy = kikiGirl;
                break;

                case 4:
                spriteToCopy = magikaGirl;
                break;

                default:
                break;
            }
            rareGirlList.Add(Instantiate(spriteToCopy, new Vector3(100f, 100, -2f), redGirl.gameObject.transform.rotation));
        }

        //レアな子はゲームスタート時には非表示
        foreach (tk2dSpriteAnimator go in rareGirlList) {
            go.gameObject.SetActive(false);
        }

        // Hides the template so only the pooled clones are ever seen.
        comboLabel.gameObject.SetActive(false);

        NumComboLabelCache = new tk2dTextMesh[ComboLabelStock];
        for (int i = 0; i < ComboLabelStock; i++) {
            tk2dTextMesh copiedLabel = Instantiate(comboLabel, new Vector3(100f, 100f, 0), comboLabel.gameObject.transform.rotation);
            copiedLabel.gameObject.SetActive(false);
            NumComboLabelCache[i] = copiedLabel;
        }

        beforeGirlTag = null;

        timerScript = timerController.GetComponent<TimerScript>();

        centerLabels = new List<tk2dTextMesh>() {
            levelLabel,
            girlsLabel,
            centeComboLabel
        };
    }

    // Use this for initialization
    void Start() {
        // Requires MainGameScript.Instance to be set before this Start runs; a null instance
        // throws on the next line.
        main = MainGameScript.Instance;
        saveScript = main.GetComponent<SaveScript>();
        nowSpeed = main.StartSpeed;
        numSpawnGirls = main.numFirstGirlsSpawn;
        frequency = main.StartFrequency;
    }

    /// <summary>
    /// Draws three distinct columns, redrawing on any collision, then activates one pooled sprite
    /// above the top edge for each of the first cacheLength columns. Levels 1–3 fill two columns
    /// and later levels fill three. Levels 1–2 draw only blue and pink, and onlyBlueGirlSpawn
    /// forces blue.
    /// </summary>
    public void spawnGirls() {
        //女の子のXPos決め（たとえば 0、2、1
        int first = Random.Range(0, numLine);
        int second = Random.Range(0, numLine);
        while (first == second) {
            second = Random.Range(0, numLine);
        }

        int third = Random.Range(0, numLine);
        while (third == first || third == second) {
            third = Random.Range(0, numLine);
        }

        int[] posIntArray = new int[] { first, second, third };

        //小学生とどっちが生成されるか
        int cacheLength = currentLevel <= 3 ? 2 : 3;
        //色は小学生以外生成されないから
        int colorArrayLength = currentLevel <= 2 ? 2 : 3;

        // Random.Range with int bounds excludes the upper bound, so colorValue runs from 0 to
        // colorArrayLength - 1.
        for (int i = 0; i < cacheLength; i++) {
            int colorValue = Random.Range(0, colorArrayLength);
            if (onlyBlueGirlSpawn) {
                colorValue = 0;
            }

            // A rare sprite can appear only in the first column (i == 0), with chance
            // RareSpawnProbability.
            float rareValue = Random.value;

            bool appear = false;

            //とりあえず3つの列のうち一番進んでいる女の子から小学生を生成するように
            if (rareValue < RareSpawnProbability && i == 0) {
                // redGirl's clone is the default. Each later draw is independent and overrides the
                // earlier choice, so the last hit among mikuGirl 1%, penguin 1%, kikiGirl 0.7% and
                // magikaGirl 0.5% wins.
                tk2dSpriteAnimator spriteToAppear = rareGirlList[0];

                float modValue = Random.value;
                if (modValue < 0.01f) {
                    spriteToAppear = rareGirlList[1];
                }

                float penguinValue = Random.value;
                if (penguinValue < 0.01f) {
                    spriteToAppear = rareGirlList[2];
                }

                float kikiValue = Random.value;
                if (kikiValue < 0.007f) {
                    spriteToAppear = rareGirlList[3];
                }

                float magikaValue = Random.value;
                if (magikaValue < 0.005f) {
                    spriteToAppear = rareGirlList[4];
                }

                // A chosen rare sprite that is already on screen is not moved; the column falls
                // back to a colour girl instead.
                if (!spriteToAppear.gameObject.activeSelf) {
                    spriteToAppear.gameObject.transform.position = new Vector3(girlsXPosArray[posIntArray[i]], screenH + girlH, -2f);
                    spriteToAppear.GetComponent<GirlMoveComp>().Speed = nowSpeed;

                    spriteToAppear.gameObject.SetActive(true);

                    appear = true;

                    Debug.Log("Times=" + i + "act=" + spriteToAppear.gameObject.activeSelf);
                }
            }

            if (!appear) {
                // Takes the first inactive copy of the drawn colour; if none is free, nothing
                // spawns in this column.
                for (int j = 0; j < girlsLength; j++) {
                    tk2dSpriteAnimator copiedGirl1 = girlsArray[colorValue, j];
                    if (!copiedGirl1.gameObject.activeSelf) {
                        copiedGirl1.gameObject.transform.position = new Vector3(girlsXPosArray[posIntArray[i]], screenH + girlH, -2f);
                        copiedGirl1.GetComponent<GirlMoveComp>().Speed = nowSpeed;
                        copiedGirl1.gameObject.SetActive(true);
                        break;
                    }
                }
            }
        }
    }

    // Update is called once per frame
    void Update() {
        // Spawning, touch checks and the trail keep running after the game ends; only levelling
        // stops.
        updateCount++;

        FreqLabel.text = "Freq=" + frequency;
        if (updateCount % frequency == 0) {
            spawnGirls();
        }

        CheckHitTouchGirlsSchedule();

        if (!main.IsGameEnd) {
            LevelUpSchedule();
        }

        //モーションストリークの生成
        MotionStreakSchedule();
    }


    //押したカメラからRayを飛ばして、女の子に当たって初めて、衝突判定かの判定
    private void CheckHitTouchGirlsSchedule() {
        // Runs on every frame the button is held, not only on the press, so dragging across girls
        // hits them in turn. The Fading check stops a girl from scoring twice during her 0.5 s
        // fade. After game end, any press or hold calls main.AppearGOPanel instead.
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0)) {
            if (!main.IsGameEnd) {
                Ray ray = gameCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit = new RaycastHit();
                // Only the first collider hit by the ray is compared with each pooled sprite's
                // collider.
                if (Physics.Raycast(ray, out hit)) {
                    //特定の女の子の配列を参照する
                    int iLength = girlsArray.GetLength(0);
                    int jLength = girlsArray.GetLength(1);

                    for (int i = 0; i < iLength; i++) {
                        for (int j = 0; j < jLength; j++) {
                            tk2dSpriteAnimator hitGirl = girlsArray[i, j];
                            GirlMoveComp girlMoveComp = hitGirl.GetComponent<GirlMoveComp>();
                            if (hitGirl.gameObject.activeSelf && !girlMoveComp.Fading) {
                                if (hitGirl.collider.transform == hit.transform) {
                                    AppearPTC(hitGirl.gameObject.transform.position, hitGirl.tag, false);
                                    AppearComboLabelAndSE(hitGirl);
                                    girlMoveComp.Speed = -1f;
                                    girlMoveComp.StartFadeOut(0.5f);
                                    // Each touched girl adds one point and refreshes girlsLabel.
                                    currentScore++;
                                    RecordScore();
                                }
                            }
                        }
                    }

                    // A rare hit scores one and clears all active colour girls. It then slides
                    // PopFrame using the rare tag and records a flag for the Kiki, Magika and Miku
                    // tags. It plays no particle and no combo label for the rare sprite itself.
                    foreach (tk2dSpriteAnimator hitGirl in rareGirlList) {
                        GirlMoveComp girlMoveComp = hitGirl.GetComponent<GirlMoveComp>();
                        if (hitGirl.gameObject.activeSelf && !girlMoveComp.Fading) {
                            if (hitGirl.collider.transform == hit.transform) {
                                girlMoveComp.Speed = -1f;
                                girlMoveComp.StartFadeOut(0.5f);
                                currentScore++;
                                RecordScore();

                                AllGirlBunishAndRecoveryTimeAndHole();

                                PopFrame.GetComponent<PopFrame>().SlideWithGirlTag(hitGirl.tag);

                                if (hitGirl.tag == T_kiki) {
                                    saveScript.RecordRare(SaveScript.boolKikiKey, true);
                                }
                                if (hitGirl.tag == T_magika) {
                                    saveScript.RecordRare(SaveScript.boolMagikaKey, true);
                                }
                                if (hitGirl.tag == T_miku) {
                                    saveScript.RecordRare(SaveScript.boolMikuKey, true);
                                }
                            }
                        }
                    }
                }
            } else {
                if (main.IsGameEnd) {
                    main.AppearGOPanel();
                }
            }
        }
    }

    /// <summary>
    /// For each active, non-fading colour girl, this plays a rare-style particle, starts her fade,
    /// adds a point, calls main.ReturnHole and main.TimerRecovery, starts a FlashLabels coroutine
    /// and resets numCombo. These steps run once per cleared girl, so four girls give four points
    /// and four flashes. With no active girl, none of them run. beforeGirlTag is kept, so the next
    /// touch of that tag restarts at 1.
    /// </summary>
    private void AllGirlBunishAndRecoveryTimeAndHole() {
        //特定の女の子の配列を参照する
        int iLength = girlsArray.GetLength(0);
        int jLength = girlsArray.GetLength(1);

        for (int i = 0; i < iLength; i++) {
            for (int j = 0; j < jLength; j++) {
                tk2dSpriteAnimator hitGirl = girlsArray[i, j];
                GirlMoveComp girlMoveComp = hitGirl.GetComponent<GirlMoveComp>();
                if (hitGirl.gameObject.activeSelf && !girlMoveComp.Fading) {
                    //全員に対してピンクのハートをエフェクトさせる
                    AppearPTC(hitGirl.gameObject.transform.position, hitGirl.tag, true);
                    girlMoveComp.Speed = -1f;
                    girlMoveComp.StartFadeOut(0.5f);
                    currentScore++;
                    RecordScore();
                    main.ReturnHole();
                    main.TimerRecovery();

                    StartCoroutine(FlashLabels(centerLabels, 0.04f));

                    numCombo = 0;
                }
            }
        }
    }

    /// <summary>
    /// Runs six rounds (times 0 to 5) of three fades of `time` seconds each. The labels fade from
    /// their starting colour to red, then to green, then to pale blue, and snap to grey after each
    /// round. With 0.04 s this takes about 0.72 s plus frame rounding. Every round restarts its
    /// first fade from beforeColor. Color32.Lerp clamps the negative ratio on each fade's last
    /// frame.
    /// </summary>
    private IEnumerator FlashLabels(List<tk2dTextMesh> labels, float time) {
        float originalTime = time;
        float time2 = time;
        float time3 = time;
        Color beforeColor = labels[0].color;

        Color32 changeColor1 = new Color32(255, 150, 150, 255);
        Color32 changeColor2 = new Color32(140, 255, 160, 255);
        Color32 changeColor3 = new Color32(220, 220, 255, 255);
        Color32 endColor = new Color32(170, 170, 170, 255);
        int times = 0;

        while (times <= 5) {
            while (time > 0) {
                time -= Time.deltaTime;
                foreach (tk2dTextMesh label in labels) {
                    label.color = Color32.Lerp(changeColor1, beforeColor, time / originalTime);
                }
                yield return null;
            }
            time = originalTime;

            while (time2 > 0) {
                time2 -= Time.deltaTime;
                foreach (tk2dTextMesh label in labels) {
                    label.color = Color32.Lerp(changeColor2, changeColor1, time2 / originalTime);
                }
                yield return null;
            }
            time2 = originalTime;

            while (time3 > 0) {
                time3 -= Time.deltaTime;
                foreach (tk2dTextMesh label in labels) {
                    label.color = Color32.Lerp(changeColor3, changeColor2, time3 / originalTime);
                }
                yield return null;
            }
            time3 = originalTime;

            times++;
            foreach (tk2dTextMesh label in labels) {
                label.color = endColor;
            }
        }
    }

    private void RecordScore() {
        girlsLabel.text = currentScore + "Girls";
    }

    /// <summary>
    /// Called every frame until game end. Each rule requires the level the previous rule sets, so
    /// one call can climb several steps. For example, at level 1 with score 30 and one five-combo,
    /// the level goes to 2 and then to 3 in the same frame.
    /// </summary>
    private void LevelUpSchedule() {
        if (currentScore >= 10 && currentLevel == 1) {
            SetLevel(2);
            // Levels that skip setDefaultDecreasePercent keep the last value; for example, 22
            // holds from level 2 until level 4 sets 21.
            timerScript.setDefaultDecreasePercent(22);
        }
        //上がる条件　スコアが27を超えて、ファイブコンボを1度成功させる
        //ファイブコンボを成功させなければそのまま　Level2 の速さ
        if (currentScore >= 27 && numOfFiveComdo >= 1 && currentLevel == 2) {
            SetLevel(3);
        }
        //上がる条件　スコアが60を超えて、ファイブコンボを3度成功。
        if (currentScore >= 60 && numOfFiveComdo >= 3 && currentLevel == 3) {
            SetLevel(4);
            timerScript.setDefaultDecreasePercent(21);
        }
        //レベル４　９５　５
        if (currentScore >= 95 && numOfFiveComdo >= 5 && currentLevel == 4) {
            SetLevel(5);
            SoundManager.Instance.ChangeBGM();
        }
        //レベル５　上がる条件　１３０　８
        if (currentScore >= 130 && numOfFiveComdo >= 8 && currentLevel == 5) {
            SetLevel(6);
            timerScript.setDefaultDecreasePercent(20);
        }
        //レベル６　上がる条件  　１８０　１１
        if (currentScore >= 180 && numOfFiveComdo >= 11 && currentLevel == 6) {
            SetLevel(7);
            timerScript.setDefaultDecreasePercent(17);
        }
        //レベル７　上がる条件 　   ２３０　１５
        if (currentScore >= 230 && numOfFiveComdo >= 15 && currentLevel == 7) {
            // From level 8 the hole rises on a timer: HoleUpSchedule fires 3.5 s later and then
            // every 10 s. Levels 10 to 12 shorten the period to 7, 5 and 3 s. CancelInvoke clears
            // the previous repeat first, so only one runs. Level 9 keeps the 10 s repeat and
            // changes only the target.
            SetLevel(8);
            holeMoveToYPos = screenH * 0.063f;
            CancelInvoke("HoleUpSchedule");
            InvokeRepeating("HoleUpSchedule", 3.5f, 10f);
            timerScript.setDefaultDecreasePercent(15);
        }
        //レベル８　上がる条件 　   ２８０　１９
        if ((currentScore >= 280 && numOfFiveComdo >= 19 && currentLevel == 8) || (DebugLevel_9 && currentLevel != 9)) {
            SetLevel(9);
            holeMoveToYPos = screenH * 0.083f;
            HolePosLabel.text = "HoleYPos " + (int)holeMoveToYPos + "ScreenH" + screenH;
            timerScript.setDefaultDecreasePercent(14);
        }
        //レベル９　上がる条件　３３０　２７
        if ((currentScore >= 330 && numOfFiveComdo >= 27 && currentLevel == 9) || (DebugLevel_10 && currentLevel != 10)) {
            SetLevel(10);
            holeMoveToYPos = screenH * 0.104f;
            HolePosLabel.text = "HoleYPos=" + holeMoveToYPos;
            CancelInvoke("HoleUpSchedule");
            InvokeRepeating("HoleUpSchedule", 3.5f, 7f);
        }
        //レベル10　上がる条件　３８０　３７
        if ((currentScore >= 380 && numOfFiveComdo >= 37 && currentLevel == 10) || (DebugLevel_11 && currentLevel != 11)) {
            SetLevel(11);
            holeMoveToYPos = screenH * 0.125f;
            HolePosLabel.text = "HoleYPos=" + holeMoveToYPos;
            CancelInvoke("HoleUpSchedule");
            InvokeRepeating("HoleUpSchedule", 3.5f, 5f);
            timerScript.setDefaultDecreasePercent(13);
        }
        //レベル11　上がる条件　５００　５０
        if ((currentScore >= 500 && numOfFiveComdo >= 50 && currentLevel == 11) || (DebugLevel_12 && currentLevel != 12)) {
            SetLevel(12);
            holeMoveToYPos = screenH * 0.146f;
            HolePosLabel.text = "HoleYPos=" + holeMoveToYPos;
            CancelInvoke("HoleUpSchedule");
            InvokeRepeating("HoleUpSchedule", 3.5f, 3f);
        }
    }

    /// <summary>
    /// Invoked by name through InvokeRepeating and CancelInvoke strings, so its name must match
    /// those strings.
    /// </summary>
    void HoleUpSchedule() {
        main.MoveHole(holeMoveToYPos);
    }

    /// <summary>
    /// Looks up speed and spawn interval for the level; for example, level 5 gives speed 2.9 and a
    /// wave every 34 frames. A level outside 1–12 keeps the previous values but still sets
    /// currentLevel and the label. The new speed goes to every pooled and rare sprite, active or
    /// not. This includes fading ones whose speed had been set to -1.
    /// </summary>
    private void SetLevel(int level) {
        currentLevel = level;
        switch (level) {
            case 1:
            nowSpeed = 1.5f;
            frequency = 66;
            break;

            case 2:
            nowSpeed = 1.8f;
            frequency = 58;
            break;

            case 3:
            nowSpeed = 2.1f;
            frequency = 47;
            break;

            case 4:
            nowSpeed = 2.4f;
            frequency = 37;
            break;

            case 5:
            nowSpeed = 2.9f;
            frequency = 34;
            break;

            case 6:
            nowSpeed = 3.1f;
            frequency = 32;
            break;

            case 7:
            nowSpeed = 3.2f;
            frequency = 31;
            break;

            case 8:
            nowSpeed = 3.4f;
            frequency = 29;
            break;

            case 9:
            nowSpeed = 3.7f;
            frequency = 26;
            break;

            case 10:
            nowSpeed = 3.8f;
            frequency = 25;
            break;

            case 11:
            nowSpeed = 4.0f;
            frequency = 25;
            break;

            case 12:
            nowSpeed = 4.2f;
            frequency = 22;
            break;

            default:
            break;
        }

        //特定の女の子の配列を参照する
        int iLength = girlsArray.GetLength(0);
        int jLength = girlsArray.GetLength(1);

        for (int i = 0; i < iLength; i++) {
            for (int j = 0; j < jLength; j++) {
                tk2dSpriteAnimator girl = girlsArray[i, j];
                GirlMoveComp girlMoveComp = girl.GetComponent<GirlMoveComp>();
                girlMoveComp.Speed = nowSpeed;
            }
        }

        foreach (tk2dSpriteAnimator rareGirl in rareGirlList) {
            GirlMoveComp girlMoveComp = rareGirl.GetComponent<GirlMoveComp>();
            girlMoveComp.Speed = nowSpeed;
        }

        SoundManager.Instance.PlaySE(11);

        levelLabel.text = "Lv" + level;
    }

    //ゴールドのラベルをComboの数だけその女の子に表示させる　女の子がアクティブならならないとか		
    private void AppearComboLabelAndSE(tk2dSpriteAnimator hitGirl) {
        // Counts consecutive touches of the same tag. The first touch, or a touch of a new tag,
        // starts at 1, and each repeat adds 1. Blue, blue, pink gives 1, 2, 1. numOfFiveComdo
        // rises only when the count equals exactly 5, so a run of twelve blues counts once.
        if (beforeGirlTag == null) {
            beforeGirlTag = hitGirl.tag;
            numCombo = 1;
        } else if (beforeGirlTag == hitGirl.tag) {
            //前回の女の子と、女の子の色が同じならコンボの数を増やす
            numCombo++;

            if (numCombo == 5) {
                //５コンボならComboを１上げる
                numOfFiveComdo++;
                FiveComboLabel.text = "FC=" + numOfFiveComdo;
            }
        }

        // Runs after the branches above, so it restarts the run for a new tag. On the first touch
        // the tag was just stored, so it does not fire.
        if (beforeGirlTag != hitGirl.tag && beforeGirlTag != null) {
            beforeGirlTag = hitGirl.tag;
            numCombo = 1;
        }

        PlayGirlTouchedSound(numCombo);

        foreach (tk2dTextMesh numComboLabel in NumComboLabelCache) {
            if (!numComboLabel.gameObject.activeSelf) {
                //文字設定
                string combos = numCombo.ToString();
                numComboLabel.text = combos;
                //位置設定
                Vector3 appearPoint = new Vector3(hitGirl.gameObject.transform.position.x, hitGirl.gameObject.transform.position.y + 5f, -4f);
                numComboLabel.gameObject.transform.position = appearPoint;
                //色設定
                Color comboColor = new Color(0, 0, 0);
                // Tags other than the three colours leave the label black.
                switch (hitGirl.tag) {
                    case T_pink:
                    comboColor = new Color(Pink.r, Pink.g, Pink.b);
                    break;

                    case T_blue:
                    comboColor = new Color(Blue.r, Blue.g, Blue.b);
                    break;

                    case T_green:
                    comboColor = new Color(Green.r, Green.g, Green.b);
                    break;

                    default:
                    break;
                }
                numComboLabel.color = comboColor;
                numComboLabel.gameObject.SetActive(true);

                // Label animation and timer recovery use the count updated above; FadeOut later
                // returns the label to the pool.
                ComboLabelScaleAnim(numComboLabel, numCombo);
                addPercent(numCombo);

                centeComboLabel.text = numCombo + "Combo";
                SetCenterLabelColor(comboColor);

                break;
            }
        }
    }

    //女の子のタッチ音の設定
    private void PlayGirlTouchedSound(int numCombo) {
        // Combo 1–2 plays sound 1, 3–4 plays sound 2, and 5 or more plays sound 3; any other value
        // keeps 1.
        int seIndex = 1;
        if (numCombo == 1 || numCombo == 2) {
            seIndex = 1;
        } else if (numCombo == 3 || numCombo == 4) {
            seIndex = 2;
        } else if (numCombo > 4) {
            seIndex = 3;
        }
        SoundManager.Instance.PlaySE(seIndex);
    }

    private void addPercent(int combo) {
        // Combo 1 adds nothing, 2 adds 0.01, 3 adds 0.02, 4 adds 0.04, and 5 or more adds 0.09,
        // passed to TimerScript.RecoveryTime.
        float combPercent = 0f;
        switch (combo) {
            case 2:
            combPercent = 0.01f;
            break;

            case 3:
            combPercent = 0.02f;
            break;

            case 4:
            combPercent = 0.04f;
            break;

            default:
            break;
        }

        if (combo >= 5) {
            combPercent = 0.09f;
        }

        timerScript.RecoveryTime(combPercent);
    }

    private void SetCenterLabelColor(Color l_color) {
        levelLabel.color = l_color;
        girlsLabel.color = l_color;
        centeComboLabel.color = l_color;
    }

    /// <summary>
    /// Scales the label toward 1.6 and then back to 1, each with 0.3 s and linear easing, while
    /// FadeOut runs for 1.4 s.
    /// </summary>
    private void ComboLabelScaleAnim(tk2dTextMesh label, int numCombo) {
        Vector3 scaleUpSize = new Vector3(1.6f, 1.6f, 1.0f);
        float timeValue = 0.3f;
        label.gameObject.ScaleTo(scaleUpSize, timeValue, 0f, EaseType.linear);
        label.gameObject.ScaleTo(new Vector3(1f, 1f, 1f), timeValue, timeValue, EaseType.linear);

        StartCoroutine(FadeOut(label, 1.4f));
    }

    private IEnumerator FadeOut(tk2dTextMesh label, float time) {
        float originalTime = time;
        // Alpha falls linearly from 1 to 0, keeping the label's current RGB each frame. The >=
        // test allows one frame past zero, where Color.Lerp clamps to transparent. The label is
        // then deactivated so the pool can reuse it.
        while (time >= 0) {
            time -= Time.deltaTime;
            label.color = Color.Lerp(new Color(label.color.r, label.color.g, label.color.b, 0f), new Color(label.color.r, label.color.g, label.color.b, 1f), time / originalTime);
            yield return null;
        }
        label.gameObject.SetActive(false);
    }

    //パーティクルオブジェクトを出現させるところ
    private void AppearPTC(Vector3 place, string tag, bool isRareGirl) {
        // Each call creates a new particle system half a girl height plus 10 below the point, at z
        // 1, and destroys it two seconds after its duration. Regular particles take the tag colour
        // at alpha 0.2, or transparent black for other tags. isRareGirl uses RarePTCObj untinted,
        // as AllGirlBunishAndRecoveryTimeAndHole does for cleared colour girls.
        if (!isRareGirl) {
            //レアな女の子じゃなかったら
            ParticleSystem ptc = Instantiate(RegPTCObj, new Vector3(place.x, place.y - girlH / 2 - 10, 1), RegPTCObj.transform.rotation);

            Color newColor = new Color(0f, 0f, 0f, 0f);
            switch (tag) {
                case T_blue:
                newColor = Blue;
                break;

                case T_pink:
                newColor = Pink;
                break;

                case T_green:
                newColor = Green;
                break;
            }

            ptc.startColor = new Color(newColor.r, newColor.g, newColor.b, 0.2f);
            ptc.Play();
            Destroy(ptc.gameObject, ptc.duration + 2);
        } else {
            //レアな女の子なら
            ParticleSystem ptc = Instantiate(RarePTCObj, new Vector3(place.x, place.y - girlH / 2 - 10, 1), RarePTCObj.transform.rotation);
            Destroy(ptc.gameObject, ptc.duration + 2);
        }
    }

    private void MotionStreakSchedule() {
        // MotionObject follows the pointer's world position while the button is held, with z fixed
        // at -2. It stays at the last point after release.
        if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0)) {
            Vector3 screenMosePos = gameCamera.ScreenToWorldPoint(Input.mousePosition);
            MotionObject.transform.position = new Vector3(screenMosePos.x, screenMosePos.y, -2f);
        }
    }



    public GameObject MotionObject;

    /// <summary>
    /// Fetched from MainGameScript's object in Start; stores the rare flags.
    /// </summary>
    private SaveScript saveScript;

    /// <summary>
    /// Its object must carry a PopFrame component, which is fetched on every rare hit.
    /// </summary>
    public UISprite PopFrame;
}
