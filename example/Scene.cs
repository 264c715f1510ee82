/*
 * Creates every scene object, sets the inspector values the scripts read, and returns the
 * GirlsCache that the host and tests query. Nothing runs here: each behaviour is only registered.
 * Its Awake, Start and Update come with the next EngineLoop.Frame, in the order the behaviours are
 * added below, so the hole, timer, main script, save, sound, pop frame and cache run before the
 * girls' movers.
 */
using UnityEngine;

/// <summary>
/// Builds the game's scene as the engine would load it: every object and inspector value that the
/// scripts read. Prefabs are assets, not scene objects, so they are kept inactive: they neither
/// update nor take taps.
/// </summary>
public static class Scene {

    public static GirlsCache Build() {
        // Clearing first matters because the engine keeps its objects in static lists: without it,
        // a second Build (each test makes one) would leave the old scene updating and answering
        // raycasts.
        EngineLoop.NewScene();

        GameObject cameraObject = new GameObject("Camera");
        // The camera sits at x 0, y 0, so screen pixel (x, y) becomes world point (x, y, -10), and
        // its ray along +z meets colliders placed near z 0.
        cameraObject.transform.position = new Vector3(0f, 0f, -10f);
        tk2dCamera tkCam = cameraObject.AddComponent<tk2dCamera>();
        tkCam.nativeResolutionWidth = 640;
        tkCam.nativeResolutionHeight = 960;

        GameObject holeObject = new GameObject("Hole");
        holeObject.transform.position = new Vector3(320f, 0f, 0f);
        HoleScript hole = holeObject.AddComponent<HoleScript>();
        hole.StartHoleYPos = 20f;
        hole.shadowSprite = new GameObject("HoleShadow").AddComponent<tk2dSprite>();
        hole.shadowSprite.transform.position = new Vector3(0f, 0f, 1f);

        GameObject timerController = new GameObject("TimerController");
        TimerScript timer = timerController.AddComponent<TimerScript>();
        // TimerScript drains decreasePercent / 1000 of the gauge per second, so 25 empties a full
        // gauge in 40 s, which is 2400 frames of 1/60 s.
        timer.decreasePercent = 25;
        timer.timerBar = new GameObject("TimerBar").AddComponent<tk2dSprite>();

        GameObject mainObject = new GameObject("Main");
        MainGameScript main = mainObject.AddComponent<MainGameScript>();
        // SaveScript shares Main's object.
        mainObject.AddComponent<SaveScript>();
        main.StartSpeed = 1.5f;
        main.numFirstGirlsSpawn = 3;
        main.StartFrequency = 66;
        main.hole = hole;
        main.timer = timer;
        main.GOPanel = new GameObject("GameOverPanel");
        // Stays inactive until MainGameScript.AppearGOPanel turns it on.
        main.GOPanel.SetActive(false);

        GameObject soundObject = new GameObject("Sound");
        // The AudioSource must be on this same object, since SoundManager.Awake finds it with
        // GetComponent.
        soundObject.AddComponent<AudioSource>();
        SoundManager sound = soundObject.AddComponent<SoundManager>();
        // There are twelve clips, named se0 to se11, so PlaySE takes indices 0 to 11 and a higher
        // one throws. The two music clips alternate because ChangeBGM steps its index modulo the
        // array length: bgm0 at Start, then bgm1, then bgm0 again.
        sound.seClips = new AudioClip[12];
        for (int i = 0; i < sound.seClips.Length; i++) {
            sound.seClips[i] = new AudioClip { name = "se" + i };
        }
        sound.bgmClips = new AudioClip[] { new AudioClip { name = "bgm0" }, new AudioClip { name = "bgm1" } };

        GameObject popObject = new GameObject("PopFrame");
        // PopFrame.Awake takes this start position as its off-screen point, so the frame slides
        // from x -320 to slideInXPos 320 and back.
        popObject.transform.position = new Vector3(-320f, 480f, -5f);
        PopFrame pop = popObject.AddComponent<PopFrame>();
        pop.slideInXPos = 320f;
        pop.slideTime = 0.3f;
        // With these times one showing lasts 0.3 + 1.5 + 0.3 = 2.1 s, about 126 frames: 18 frames
        // sliding in, 90 held and 18 sliding out.
        pop.holdTime = 1.5f;

        // The cache's fields are all filled in below, before its Awake and Start run on the first
        // frame.
        GirlsCache cache = new GameObject("GirlsCache").AddComponent<GirlsCache>();
        cache.gameCamera = cameraObject.AddComponent<Camera>();
        cache.tkCam = tkCam;
        cache.blueGirl = Girl("blue");
        cache.pinkGirl = Girl("pink");
        cache.greenGirl = Girl("green");
        cache.redGirl = Girl("red");
        cache.mikuGirl = Girl("Miku");
        cache.penguin = Girl("Penguin");
        cache.kikiGirl = Girl("Kiki");
        cache.magikaGirl = Girl("Magika");
        cache.levelLabel = Label("Lv1");
        cache.girlsLabel = Label("0Girls");
        cache.centeComboLabel = Label("0Combo");
        cache.comboLabel = Label("");
        cache.FiveComboLabel = Label("FC=0");
        cache.FreqLabel = Label("");
        cache.HolePosLabel = Label("");
        cache.Blue = new Color(0.4f, 0.6f, 1f);
        cache.Pink = new Color(1f, 0.5f, 0.75f);
        cache.Green = new Color(0.4f, 0.9f, 0.4f);
        // This is a 5% chance; tests set it to 0 to keep rare girls out of a run.
        cache.RareSpawnProbability = 0.05f;
        cache.RegPTCObj = Particles();
        cache.RarePTCObj = Particles();
        cache.timerController = timerController;
        cache.MotionObject = new GameObject("MotionStreak");
        cache.PopFrame = popObject.AddComponent<UISprite>();
        return cache;
    }

    /// <summary>
    /// Builds one inactive girl under the given tag. Her sprite and box collider have the same 80
    /// by 120 size, so what is drawn and what a tap hits agree. The collider is 1 deep so that a
    /// ray along z crosses it. The returned animator's Sprite finds the tk2dSprite on the same
    /// object.
    /// </summary>
    private static tk2dSpriteAnimator Girl(string tag) {
        GameObject girl = new GameObject(tag);
        girl.tag = tag;
        girl.AddComponent<tk2dSprite>().size = new Vector3(80f, 120f, 0f);
        girl.AddComponent<BoxCollider>().size = new Vector3(80f, 120f, 1f);
        girl.AddComponent<GirlMoveComp>();
        // An inactive object's behaviours are neither awoken nor updated, and Physics.Raycast
        // skips it.
        girl.SetActive(false);
        return girl.AddComponent<tk2dSpriteAnimator>();
    }

    private static tk2dTextMesh Label(string text) {
        tk2dTextMesh label = new GameObject("Label").AddComponent<tk2dTextMesh>();
        label.text = text;
        return label;
    }

    private static ParticleSystem Particles() {
        ParticleSystem particles = new GameObject("Particles").AddComponent<ParticleSystem>();
        particles.duration = 1f;
        // Kept inactive like the girls, so it neither updates nor takes taps.
        particles.gameObject.SetActive(false);
        return particles;
    }
}
