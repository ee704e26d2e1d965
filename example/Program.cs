// Starts the game as the engine would: arguments Key=Value set PlayerPrefs, --phone runs it as a
// phone where touches steer; it loads the game scene and runs its frames in real time. Each line
// typed is input for the next frame; what the screen would show is printed as it changes.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    static readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
    static volatile bool inputEnded;

    static void Main(string[] args)
    {
        if (Array.IndexOf(args, "--phone") >= 0)
            Application.platform = RuntimePlatform.Android;
        GameScene.SetPrefs(args);
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Enqueue(line.Trim());
            inputEnded = true;
        }) { IsBackground = true }.Start();

        GameScene.Register();
        Engine.LoadLevel(1);
        Stopwatch clock = Stopwatch.StartNew();
        double last = 0, overSince = -1;
        string shown = null;
        bool ran = false;
        while (true)
        {
            string line;
            if (lines.TryDequeue(out line) && !Apply(line))
                break;
            double now = clock.Elapsed.TotalSeconds;
            GameScene running = GameScene.Current;
            Engine.Frame((float)Math.Min(now - last, 0.1));
            last = now;
            if (Application.loadedLevel == 0)
            {
                Console.WriteLine("scene 0 (the menu) loaded");
                break;
            }
            // A scene that loaded at the end of this frame shows from its first frame on.
            ran = GameScene.Current == running;
            if (ran)
                shown = Show(shown, false);
            bool over = GameScene.Current.controls.gameState == 2;
            overSince = over ? (overSince < 0 ? now : overSince) : -1;
            // With no more input, the run ends a few seconds after the game is over.
            if (inputEnded && lines.IsEmpty && overSince >= 0 && now - overSince > 3)
                break;
            Thread.Sleep(15);
        }
        if (GameScene.Current != null && ran)
            Show(shown, true);
        Console.WriteLine("PlayerPrefs:");
        Console.WriteLine(PlayerPrefs.Dump());
    }

    // Input for the next frame: keys, a touch, the buttons (as their onClick, when shown), the
    // messages that iOS sends on going to the background, or quit.
    static bool Apply(string line)
    {
        GameScene scene = GameScene.Current;
        ControllsAndGUI c = scene.controls;
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.Length == 0 ? "" : words[0])
        {
            case "a": Engine.PressKey(KeyCode.A); break;
            case "d": Engine.PressKey(KeyCode.D); break;
            case "left": Engine.PressKey(KeyCode.LeftArrow); break;
            case "right": Engine.PressKey(KeyCode.RightArrow); break;
            case "escape": Engine.PressKey(KeyCode.Escape); break;
            case "tap":
                float x, y;
                if (words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                    Engine.Touch(new Vector2(x, y));
                else
                    Console.WriteLine("tap X Y, in pixels from the bottom left of a 1080x1920 screen");
                break;
            case "pause": Click(c.pauseButton, c.ClickPause); break;
            case "resume": Click(c.resumeButton, c.ClickResume); break;
            case "menu": Click(c.menuPausedButton.gameObject.activeInHierarchy ? c.menuPausedButton : c.menuGameOverButton, c.ClickMenu); break;
            case "again": Click(c.againButton, c.ClickAgain); break;
            case "removeads": Click(c.buttonsToHideWhenAdsRemoved[0].gameObject.activeInHierarchy ? c.buttonsToHideWhenAdsRemoved[0] : c.buttonsToHideWhenAdsRemoved[1], c.ClickRemoveAds); break;
            case "restore": Click(scene.restoreButton, c.ClickRestore); break;
            case "tutorial-left": Click(c.tutorialLeftTap, c.ClickLeftTutorialTap); break;
            case "tutorial-right": Click(c.tutorialRightTap, c.ClickRightTutorialTap); break;
            case "background":
                scene.engineObject.SendMessage("AppEnterBackGround", "");
                scene.engineObject.SendMessage("MakeSureAudioIsPausedBliad", "");
                break;
            case "quit": return false;
            default:
                Console.WriteLine("input: a, d, left, right, escape, tap X Y, pause, resume, menu, again, removeads, restore, tutorial-left, tutorial-right, background, quit");
                break;
        }
        return true;
    }

    static void Click(Component button, Action onClick)
    {
        if (button.gameObject.activeInHierarchy)
            onClick();
        else
            Console.WriteLine(button.name + " is not shown");
    }

    // A line at each jump and at each change of the game state or of a panel.
    static string Show(string shown, bool always)
    {
        GameScene scene = GameScene.Current;
        NewEngineEvenspacedBranches e = scene.engine;
        ControllsAndGUI c = scene.controls;
        Transform camera = Camera.main.transform;
        string prompt = c.tutorialLeftTap.gameObject.activeSelf ? "tap left" : c.tutorialRightTap.gameObject.activeSelf ? "tap right" : "none";
        string bundle2 = scene.bundleControl != null ? Shows(scene.bundleControl.secondBundle) : "off";
        string panels = string.Format("bundle2={0} pause={1} gameover={2} tutorial={3}", bundle2, Shows(c.pauseCanvas), Shows(c.gameOverCanvas), prompt);
        string removeAds = Shows(c.buttonsToHideWhenAdsRemoved[0].gameObject);
        string key = string.Join(" ", (GameState)c.gameState, e.numOfBranchesPassed, panels, removeAds);
        if (key == shown && !always)
            return shown;
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "t={0:F2} state={1} score={2} high={3} level={4} next={5} column={6:F0} camera={7:F0} cameraY={8:F1} ballY={9:F2} {10} copied={11} cubes={12} music={13} playlist={14} removeAdsButtons={15}",
            Time.timeSinceLevelLoad, (GameState)c.gameState, c.scoreText.text, c.highScoreNum.text, e.currentLevel, NextPlatform(e, camera), e.branchParent.eulerAngles.y,
            camera.eulerAngles.z, camera.position.y, scene.ball.transform.position.y, panels,
            scene.copiedText.text, scene.cubeBouncer.cubeParent.childCount, Playing(e.audio), Playing(scene.playlist.audio), removeAds));
        return key;
    }

    static string Shows(GameObject panel) { return panel.activeSelf ? "shown" : "off"; }

    static string Playing(AudioSource source)
    {
        return source.clip == null ? "none" : source.clip.name + (source.isPlaying ? "" : " (stopped)");
    }

    // Where the next platform points from the ball, as the screen shows it: a camera rolled past
    // 90 degrees swaps left and right.
    static string NextPlatform(NewEngineEvenspacedBranches e, Transform camera)
    {
        if (e.branches == null || e.branches.Count == 0)
            return "none";
        int quarter = (int)(Mathf.Repeat(e.branches[0].eulerAngles.y + 45, 360) / 90);
        if (camera.eulerAngles.z > 90 && quarter % 2 == 1)
            quarter = 4 - quarter;
        return new[] { "front", "left", "back", "right" }[quarter];
    }
}
