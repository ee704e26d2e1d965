using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game scene that example/ builds, driving the engine stand-in's frames of 0.02 s with
// no real-time wait, with input as a player would give it.
static class Play
{
    public const float Frame = 0.02f;
    static StringWriter log;
    static int steerCooldown;

    public static string Log { get { return log.ToString(); } }

    public static GameScene Scene { get { return GameScene.Current; } }

    // Loads the game scene with the prefs the menu leaves, "Key=Value" each.
    public static GameScene Load(params string[] prefs)
    {
        log = new StringWriter();
        Console.SetError(log);
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        Social.SignIn(null);
        Application.platform = RuntimePlatform.LinuxPlayer;
        GameScene.SetPrefs(prefs);
        GameScene.Register();
        Engine.LoadLevel(1);
        return GameScene.Current;
    }

    // Runs frames for that many seconds, or until the condition holds; steering as a player.
    public static bool Run(float seconds, bool steer = false, Func<bool> until = null)
    {
        for (int i = 0; i < Math.Round(seconds / Frame); i++)
        {
            Engine.Frame(Frame);
            if (until != null && until())
                return true;
            if (steer && Scene != null)
                Steer();
        }
        return false;
    }

    public static bool Over { get { return Scene.controls.gameState == 2; } }

    // Where the next platform points from the ball: 0 front, 1 left, 2 back, 3 right.
    public static int Next(NewEngineEvenspacedBranches engine)
    {
        return (int)(Mathf.Repeat(engine.branches[0].eulerAngles.y + 45, 360) / 90);
    }

    public static bool Settled
    {
        get
        {
            float yaw = Scene.engine.branchParent.eulerAngles.y;
            return Math.Abs(yaw - Math.Round(yaw / 90) * 90) < 0.5;
        }
    }

    // Once the next platform faces the ball and the column stands still, presses the key and
    // gives how far the column turns, in degrees (negative to the left).
    public static float Turn(Action press)
    {
        Assert.True(Run(10, true, () => Next(Scene.engine) == 0 && Settled && Scene.engine.gameState == GameState.Playing));
        float before = Scene.engine.branchParent.eulerAngles.y;
        press();
        Run(0.5f);
        return Mathf.Repeat(Scene.engine.branchParent.eulerAngles.y - before + 180, 360) - 180;
    }

    // Presses the key of the side where the next platform shows, once the column stands still.
    static void Steer()
    {
        NewEngineEvenspacedBranches engine = Scene.engine;
        if (--steerCooldown > 0 || engine.gameState != GameState.Playing || engine.branches.Count == 0)
            return;
        int next = Next(engine);
        if (next == 0)
            return;
        bool mirrored = Camera.main.transform.eulerAngles.z > 90;
        Engine.PressKey(next == 1 ^ mirrored ? KeyCode.A : KeyCode.D);
        steerCooldown = 8;
    }

    // A 16-bit mono WAV of 44.1 kHz: silence with a 5 ms click of noise at each of the given times.
    public static string Clicks(float seconds, params float[] clicks)
    {
        const int rate = 44100;
        short[] samples = new short[(int)(seconds * rate)];
        System.Random noise = new System.Random(1);
        foreach (float click in clicks)
            for (int i = 0; i < 220; i++)
                samples[(int)(click * rate) + i] = (short)noise.Next(-20000, 20000);
        string path = Path.Combine(Path.GetTempPath(), "clicks" + Guid.NewGuid() + ".wav");
        using (BinaryWriter w = new BinaryWriter(File.Create(path)))
        {
            w.Write("RIFF"u8);
            w.Write(36 + samples.Length * 2);
            w.Write("WAVEfmt "u8);
            w.Write(16);
            w.Write((short)1);
            w.Write((short)1);
            w.Write(rate);
            w.Write(rate * 2);
            w.Write((short)2);
            w.Write((short)16);
            w.Write("data"u8);
            w.Write(samples.Length * 2);
            foreach (short s in samples)
                w.Write(s);
        }
        return path;
    }
}
