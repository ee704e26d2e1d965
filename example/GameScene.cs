// The host's part: builds in code what the game scene (level 1) holds, wired as the scripts
// expect, with the values that the inspector would hold. The beat source follows the GameMode
// pref, as the menu leaves it. Clips that the game ships are blank placeholders.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game scene's objects in its constructor, sets their fields, and keeps the references
/// that the host reads back. Register ties construction to scene index 1, so each load of that
/// scene makes a fresh instance in Current. The GameMode pref chooses the beat source: 1 adds a
/// second column and level tracks, 2 adds an analyzer, and any other value takes the
/// hard-coded-times branch.
/// </summary>
public class GameScene
{
    /// <summary>
    /// The scene built by the latest load of scene 1; loading scene 0 sets it to null.
    /// </summary>
    public static GameScene Current;

    public GameObject engineObject;
    /// <summary>
    /// engine2, bundleControl and playModeTimes are set only when GameMode is 1, rhythm only when
    /// it is 2, and hardCodedTimes only otherwise; every other field is set in every mode.
    /// </summary>
    public NewEngineEvenspacedBranches engine, engine2;
    public ControllsAndGUI controls;
    public BallEngineEqualspacedBranches ball;
    public BundleControl bundleControl;
    public PlayModeTimesProvider playModeTimes;
    public PlayModeTimesProviderHardCodedTimes hardCodedTimes;
    public DetermineRhythmEqualspacedBranches rhythm;
    public CubeBouncerInit cubeBouncer;
    public ClipController playlist;
    public Text copiedText;
    /// <summary>
    /// Made by SetUpControls under the game-over canvas, but kept here rather than on controls.
    /// </summary>
    public Button restoreButton;

    // Arguments "Key=Value" set PlayerPrefs, as the menu would leave them: numbers as ints.
    public static void SetPrefs(IEnumerable<string> prefs)
    {
        foreach (string pref in prefs)
        {
            // Splits at the first '=' only, so a value may itself hold '=': "Name=a=b" stores the
            // string "a=b". An argument with no '=', such as --phone, gives one part and is
            // skipped.
            string[] pair = pref.Split('=', 2);
            int number;
            // A value that parses as an int is stored as an int ("Level=3" gives SetInt 3).
            // Anything else is stored as a string ("Speed=1.5" stays "1.5").
            if (pair.Length == 2 && int.TryParse(pair[1], out number))
                PlayerPrefs.SetInt(pair[0], number);
            else if (pair.Length == 2)
                PlayerPrefs.SetString(pair[0], pair[1]);
        }
    }

    // Scene 1 is the game; scene 0, the menu, is not part of this code and stays empty.
    public static void Register()
    {
        // Loading scene 0 only clears Current. Each load of scene 1 builds a new GameScene, so
        // nothing from an earlier load is reused.
        Engine.RegisterScene(0, () => Current = null);
        Engine.RegisterScene(1, () => Current = new GameScene());
    }

    /// <summary>
    /// Order matters here. The branch template must exist before SetUpColumn takes it. controls
    /// must be added before SetUpColumn stores it in the engine. The first ball must exist before
    /// SetUpControls looks up its BallFlare child. scoreText must be made before copiedText is
    /// linked to it.
    /// </summary>
    GameScene()
    {
        // SetUpColumn gives the ball the mask 1 << 8, which selects this layer and no other, so
        // the two numbers must change together.
        const int branchLayer = 8;
        // The platform template has BranchScript on its root, and collider, mesh, glow and
        // particle children, each placed 1.5 units toward -z. It goes to Engine.MakeAsset and to
        // every column as e.branch.
        GameObject branch = Make("Branch", null, Vector3.zero);
        branch.AddComponent<BranchScript>();
        GameObject branchCollider = Make("Collider", branch.transform, new Vector3(0, 0, -1.5f));
        BoxCollider box = branchCollider.AddComponent<BoxCollider>();
        box.size = new Vector3(1, 0.01f, 1.4f);
        // Starts disabled; the stub's Physics.Raycast skips disabled colliders, so this one cannot
        // be hit while it stays so.
        box.enabled = false;
        branchCollider.tag = "branch";
        branchCollider.layer = branchLayer;
        // One material instance serves both the template's mesh and controls.branchMaterial,
        // passed on through SetUpControls.
        Material branchMaterial = new Material("Branch");
        Make("Mesh", branch.transform, new Vector3(0, 0, -1.5f)).AddComponent<MeshRenderer>().material = branchMaterial;
        Make("Glow", branch.transform, new Vector3(0, 0, -1.5f)).AddComponent<SpriteRenderer>();
        Make("Particles", branch.transform, new Vector3(0, 0, -1.5f)).SetActive(false);
        Engine.MakeAsset(branch);

        // The host sends its background messages to engineObject, which carries the first engine,
        // the controls and the music source.
        engineObject = Make("Engine", null, Vector3.zero);
        engine = engineObject.AddComponent<NewEngineEvenspacedBranches>();
        controls = engineObject.AddComponent<ControllsAndGUI>();
        AudioSource music = engineObject.AddComponent<AudioSource>();
        // 90 s at Blank's 8000 Hz is 720000 silent samples.
        music.clip = Blank("Song", 90);
        ball = SetUpColumn(engine, null, branch, 0);
        engine.source = music;
        // Stays 0.6 s unless GameMode 2 raises it to 3.1 below.
        engine.audioDelay = 0.6f;
        controls.scoreText = Make("Score", null, Vector3.zero).AddComponent<Text>();

        // A 40 × 2 × 40 box centred 5 below the origin, tagged looserBox and given no layer here,
        // unlike the branch collider on layer 8.
        GameObject looserBox = Make("LooserBox", null, new Vector3(0, -5, 0));
        looserBox.tag = "looserBox";
        looserBox.AddComponent<BoxCollider>().size = new Vector3(40, 2, 40);

        GameObject cameraRig = Make("CameraRig", null, new Vector3(0, 3, 0));
        cameraRig.AddComponent<CameraMovement>().target = engine;
        // Make sets the world position after parenting, so the camera ends at (0, 3, -10) in world
        // space, not 3 above its rig. The MainCamera tag is what Camera.main looks for.
        GameObject mainCamera = Make("Main Camera", cameraRig.transform, new Vector3(0, 3, -10));
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();

        SetUpControls(branchMaterial);

        int gameMode = PlayerPrefs.GetInt("GameMode");
        if (gameMode == 1)
        {
            // A second column 6 units to the right of the first, built the same way and hidden
            // only after its column, ball and spot exist under it.
            GameObject secondBundle = Make("SecondBundle", null, new Vector3(6, 0, 0));
            engine2 = Make("Engine2", secondBundle.transform, new Vector3(6, 0, 0)).AddComponent<NewEngineEvenspacedBranches>();
            engine2.gameObject.AddComponent<AudioSource>();
            // The second ball that this returns is not kept here; it stays reachable as
            // engine2.ball.
            SetUpColumn(engine2, secondBundle.transform, branch, 6);
            engine2.thisIsEngine2 = true;
            engine2.branchesOnStraightLine = true;
            engine2.audioDelay = 6;
            secondBundle.SetActive(false);

            bundleControl = Make("BundleControl", null, Vector3.zero).AddComponent<BundleControl>();
            // The first "bundle" is the first engine's Column object, not a separate root.
            bundleControl.firstBundle = engine.branchParent.gameObject;
            bundleControl.secondBundle = secondBundle;
            // Nothing restarts the second column once it was hidden, so its second window starts
            // where the first ends: it shows until 36 s, through the first level change.
            bundleControl.timeToStartSecondBundle = 12;
            // The windows run 12–24 s and 24–36 s back to back. The camera turn at 40 s comes
            // after the second window closes.
            bundleControl.timeToEndSecondBundle = 24;
            bundleControl.timeToStartSecondBundle2 = 24;
            bundleControl.timeToEndSecondBundle2 = 36;
            bundleControl.timeToRotateCamera = 40;

            GameObject times = Make("PlayModeTimes", null, Vector3.zero);
            playModeTimes = times.AddComponent<PlayModeTimesProvider>();
            // A whole number of beats at each level's tempo (32 at 65 BPM, 64 at 130), so that
            // each level's audio starts on the beat grid.
            playModeTimes.levelAudios = Enumerable.Range(0, 6).Select(i => Blank("Level" + i, 32 * 60f / 65)).ToList();
            // Each of the six clips is 1920/65 ≈ 29.54 s, which Blank truncates to 236307 samples
            // at 8000 Hz. This object's own source starts on level 0's clip.
            times.AddComponent<AudioSource>().clip = playModeTimes.levelAudios[0];
            playModeTimes.levelUp = Make("LevelUp", null, Vector3.zero).AddComponent<AudioSource>();
            playModeTimes.levelUp.clip = Blank("LevelUp", 2);
            playModeTimes.engine = engine;
            // The same engine2 goes to both playModeTimes and bundleControl.
            playModeTimes.engine2 = engine2;
            playModeTimes.bundleControl = bundleControl;
        }
        else if (gameMode == 2)
        {
            GameObject analyzer = Make("Rhythm", null, Vector3.zero);
            rhythm = analyzer.AddComponent<DetermineRhythmEqualspacedBranches>();
            // The analyzer has its own source at volume 0, apart from the music on the engine
            // object; no clip is set on it here.
            rhythm.source = analyzer.AddComponent<AudioSource>();
            rhythm.source.volume = 0;
            rhythm.engine = engine;
            rhythm.numOfBeatTimes = 32;
            engine.determineRhythm = rhythm;
            // The song is analysed this far ahead of the music, so a few beats stand ahead.
            engine.audioDelay = 3.1f;
            controls.rhythm = rhythm;
        }
        else
        {
            // Taken for GameMode 0 and for any value other than 1 or 2.
            hardCodedTimes = Make("HardCodedTimes", null, Vector3.zero).AddComponent<PlayModeTimesProviderHardCodedTimes>();
            hardCodedTimes.engine = engine;
            hardCodedTimes.offset = 0.3f;
            hardCodedTimes.endBPM = 150;
            hardCodedTimes.fillTheEngineWithBeats = true;
        }

        copiedText = Make("ScoreCopy", null, Vector3.zero).AddComponent<Text>();
        // CopyTextFrom is pointed at controls.scoreText, which was made earlier in the
        // constructor.
        copiedText.gameObject.AddComponent<CopyTextFrom>().text = controls.scoreText;

        GameObject cube = Make("Cube", null, Vector3.zero);
        cube.AddComponent<MeshRenderer>();
        // Like the branch, the cube is turned into a template asset before CubeBouncerInit
        // receives it. The host counts the children of cubeParent, placed at z = 8, to print the
        // number of cubes.
        Engine.MakeAsset(cube);
        cubeBouncer = Make("CubeBouncer", null, Vector3.zero).AddComponent<CubeBouncerInit>();
        cubeBouncer.cube = cube;
        cubeBouncer.cubeParent = Make("Cubes", null, new Vector3(0, 0, 8)).transform;
        cubeBouncer.spawnHeight = 10;
        cubeBouncer.maxCount = 5;

        GameObject playlistObject = Make("Playlist", null, Vector3.zero);
        playlist = playlistObject.AddComponent<ClipController>();
        // Three 10 s tracks of 80000 samples each; the playlist's source starts on the first one.
        playlist.clips = new[] { Blank("Track0", 10), Blank("Track1", 10), Blank("Track2", 10) };
        AudioSource playlistSource = playlistObject.AddComponent<AudioSource>();
        playlistSource.clip = playlist.clips[0];
        playlistSource.playOnAwake = true;
    }

    // The column, its ball and the ball's jump-down spot, at x.
    BallEngineEqualspacedBranches SetUpColumn(NewEngineEvenspacedBranches e, Transform parent, GameObject branch, float x)
    {
        e.branch = branch;
        e.tree = Make("Tree", parent, new Vector3(x, 0, 0)).transform;
        // Tree and Column both get world x, so the Column sits at local zero inside its Tree.
        e.branchParent = Make("Column", e.tree, new Vector3(x, 0, 0)).transform;
        e.controls = controls;
        e.numOfBranches = 16;
        e.rotSpeed = 10;
        e.branchHeightOffset = 1.2f;
        e.analyzerOffset = -0.1f;
        e.moodSmoother = 0.1f;
        e.stuffToDisableOnOldPlatforms = new List<Transform>();
        // Four backgrounds are made for each column and left unparented, so GameMode 1 makes
        // eight. Only index 0 stays visible; the others are made transparent white and inactive.
        e.backgrounds = Enumerable.Range(0, 4).Select(i => Make("Background" + i, null, Vector3.zero).AddComponent<Image>()).ToArray();
        for (int i = 1; i < e.backgrounds.Length; i++)
        {
            e.backgrounds[i].color = new Color(1, 1, 1, 0);
            e.backgrounds[i].gameObject.SetActive(false);
        }

        // The ball sits at the same z, -1.5, as the platform's children, and 1.5 above the
        // column's base.
        GameObject ballObject = Make("Ball", parent, new Vector3(x, 1.5f, -1.5f));
        e.ball = ballObject.AddComponent<BallEngineEqualspacedBranches>();
        ballObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 1.6f, 0.5f);
        // The flare gets the ball's world position, so it sits at local zero. SetUpControls finds
        // it by the name "BallFlare", so the two names must match.
        GameObject flare = Make("BallFlare", ballObject.transform, new Vector3(x, 1.5f, -1.5f));
        flare.AddComponent<Animation>();
        flare.AddComponent<SpriteRenderer>();
        e.ball.engine = e;
        e.ball.jumpHeight = 2;
        // 1 << 8 = 256, which selects only the branch layer set in the constructor.
        e.ball.mask = 1 << 8;
        // Each ball gets its own BranchJumped material instance.
        e.ball.branchJumpedMat = new Material("BranchJumped");
        // The jump-down spot is 12 below the column at the same x and z as the ball.
        e.ball.ballJumpDownSpot = Make("BallJumpDownSpot", parent, new Vector3(x, -12, -1.5f)).transform;
        Material spot = new Material("BallJumpDownSpot");
        spot.SetColor("_TintColor", Color.white);
        e.ball.ballJumpDownSpot.gameObject.AddComponent<MeshRenderer>().material = spot;
        return e.ball;
    }

    void SetUpControls(Material branchMaterial)
    {
        // Every field filled here is made here, except the ball flare, which needs ball to be set
        // already.
        ControllsAndGUI c = controls;
        c.fadeOutTime = 1;
        c.fadeOut = Make("FadeOut", null, Vector3.zero).AddComponent<Image>();
        c.totalFadeOut = Make("TotalFadeOut", null, Vector3.zero).AddComponent<Image>();
        // Transparent black, so it hides nothing at start.
        c.totalFadeOut.color = new Color(0, 0, 0, 0);
        c.mySkin = new GUISkin();
        c.headerSpriteRect = Make("Header", null, Vector3.zero).AddComponent<RectTransform>();
        c.headerSpriteRect.anchoredPosition = new Vector2(0, 200);
        c.pauseButton = MakeButton("PauseButton", null);
        c.pauseCanvas = Make("PauseCanvas", null, Vector3.zero);
        c.resumeButton = MakeButton("ResumeButton", c.pauseCanvas.transform);
        c.menuPausedButton = MakeButton("MenuPausedButton", c.pauseCanvas.transform);
        c.gameOverCanvas = Make("GameOverCanvas", null, Vector3.zero);
        c.gameOverCanvas.AddComponent<Canvas>();
        c.gameOverSpriteRect = Make("GameOverSprite", c.gameOverCanvas.transform, Vector3.zero).AddComponent<RectTransform>();
        c.gameOverSpriteRect.anchoredPosition = new Vector2(0, -700);
        c.againButton = MakeButton("AgainButton", c.gameOverCanvas.transform);
        c.menuGameOverButton = MakeButton("MenuGameOverButton", c.gameOverCanvas.transform);
        c.highScoreImage = Make("HighScore", c.gameOverCanvas.transform, Vector3.zero).AddComponent<Image>();
        // The high-score image starts hidden.
        c.highScoreImage.gameObject.SetActive(false);
        c.highScoreNum = Make("HighScoreNum", c.gameOverCanvas.transform, Vector3.zero).AddComponent<Text>();
        // There is one remove-ads button on each panel. The host clicks index 0 (pause) when it is
        // active, and index 1 (game over) otherwise.
        c.buttonsToHideWhenAdsRemoved = new[] { MakeButton("RemoveAdsPaused", c.pauseCanvas.transform).transform, MakeButton("RemoveAdsGameOver", c.gameOverCanvas.transform).transform };
        restoreButton = MakeButton("RestoreButton", c.gameOverCanvas.transform);
        c.tutorialLeftTap = MakeButton("TutorialLeftTap", null);
        c.tutorialRightTap = MakeButton("TutorialRightTap", null);
        c.cylinderMat = Make("Cylinder", null, Vector3.zero).AddComponent<Image>();
        c.lights = new[] { Make("Light0", null, Vector3.zero).AddComponent<Light>(), Make("Light1", null, Vector3.zero).AddComponent<Light>() };
        c.branchMaterial = branchMaterial;
        c.spectroMat = new Material("Spectro");
        c.dotMat = new Material("Dot");
        c.branchGlow = new Material("BranchGlow");
        c.branchParticlesMaterial = new Material("BranchParticles");
        c.ballMaterial = new Material("Ball");
        c.ballGlow = new Material("BallGlow");
        c.ballReflect = new Material("BallReflect");
        c.ballEdge = new Material("BallEdge");
        c.ballRingsMaterial = new Material("BallRings");
        c.ballParticles = new Material("BallParticles");
        c.textMaterial = new Material("Text");
        c.banerMaterial = new Material("Baner");
        c.bgSpriteMat = new Material("BgSprite");
        // FindChild looks only among the first ball's direct children, by name.
        c.ballFlare = ball.transform.FindChild("BallFlare").GetComponent<SpriteRenderer>();
        c.sfxPlayer = Make("Sfx", null, Vector3.zero).AddComponent<AudioSource>();
        // 0.1 s at 8000 Hz is 800 samples.
        c.beep = Blank("Beep", 0.1f);
        c.click = Blank("Click", 0.1f);
        // One colour a level index, from cool to warm.
        c.moodColors = Enumerable.Range(0, 8).Select(i => new Color(i / 7f, 0.4f, 1 - i / 7f, 1)).ToList();
        // Eight entries, for indexes 0 to 7. moodColors runs from (0, 0.4, 1) at 0 to (1, 0.4, 0)
        // at 7. moodBallColors runs from (1, 1, 0) at 0 to (0, 1, 1) at 7.
        c.moodBallColors = Enumerable.Range(0, 8).Select(i => new Color(1 - i / 7f, 1, i / 7f, 1)).ToList();
    }

    static GameObject Make(string name, Transform parent, Vector3 position)
    {
        GameObject go = new GameObject(name);
        // The parent is set first and the world position second, so every position given to Make
        // is in world space. For example, Engine2 at (6, 0, 0) under SecondBundle at (6, 0, 0)
        // ends at local zero.
        go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    static Button MakeButton(string name, Transform parent)
    {
        GameObject go = Make(name, parent, Vector3.zero);
        // Each button also gets an Animation component alongside its Button.
        go.AddComponent<Animation>();
        return go.AddComponent<Button>();
    }

    public static AudioClip Blank(string name, float seconds)
    {
        // Makes a silent mono clip at 8000 Hz; the sample count is truncated, so 1920/65 s gives
        // 236307 samples rather than 236307.69.
        return AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false, false);
    }
}
