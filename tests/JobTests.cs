using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// One test a job of shared/jobs.md, each through the scene that example/ builds.
public class JobTests
{
    const float Beat65 = 60f / 65;

    static int Gaps(NewEngineEvenspacedBranches engine)
    {
        List<Transform> b = engine.branches;
        return Enumerable.Range(1, b.Count - 1).Count(i => b[i].position.y - b[i - 1].position.y > 1.5f * engine.branchHeightOffset);
    }

    [Fact]
    public void BuiltInLevelsKeepBeatsAheadAndTheBallJumpsOnEach()
    {
        GameScene s = Play.Load("GameMode=1", "FirstLaunch=1");
        Play.Run(9, true);
        int score = s.engine.score;
        Assert.True(Play.Run(1, true, () => s.engine.score > score));

        List<float> times = s.engine.branchTimes;
        Assert.InRange(times[times.Count - 1] - Time.timeSinceLevelLoad, 4.6f - Beat65, 5.7f);
        for (int i = 1; i < times.Count; i++)
            Assert.Equal(Beat65, times[i] - times[i - 1], 1);
        int beatsSoFar = (int)System.Math.Round((Time.timeSinceLevelLoad - s.engine.audioDelay) / Beat65) + 1;
        Assert.Equal(beatsSoFar, s.engine.score);
        Assert.Equal(beatsSoFar.ToString(), s.controls.scoreText.text);
        Assert.Equal(16, s.engine.branches.Count);
        for (int i = 1; i < 16; i++)
            Assert.Equal(1.2f, s.engine.branches[i].position.y - s.engine.branches[i - 1].position.y, 3);
        Assert.Equal(-(beatsSoFar - 1) * 1.2f, s.engine.branchParent.position.y, 1);
        Assert.False(Play.Over);
    }

    [Fact]
    public void LevelChangeSkipsOnEachColumnAndStartsTheNextLevelsAudio()
    {
        GameScene s = Play.Load("GameMode=1", "FirstLaunch=1");
        Assert.True(Play.Run(30, true, () => s.playModeTimes.IsInvoking("ChangeAudio")));
        Assert.InRange(Time.timeSinceLevelLoad, 26, 28);
        Assert.Equal(1, Gaps(s.engine));
        Assert.Equal(1, Gaps(s.engine2));
        Assert.Null(s.playModeTimes.levelUp.lastOneShot);

        Assert.True(Play.Run(5, true, () => s.engine.audio.clip.name == "Level1"));
        Assert.True(s.engine.audio.isPlaying);
        Assert.Same(s.playModeTimes.levelUp.clip, s.playModeTimes.levelUp.lastOneShot);
        Assert.False(Play.Over);
    }

    [Fact]
    public void SecondBundleGetsHalfBeatsShowsInItsWindowAndTheRolledCameraMirrorsTheKeys()
    {
        GameScene s = Play.Load("GameMode=1", "FirstLaunch=1");
        Play.Run(14, true);
        Assert.True(s.bundleControl.secondBundle.activeSelf);
        Assert.NotEmpty(s.engine2.branchTimes);
        foreach (float t in s.engine2.branchTimes)
            Assert.Equal(Beat65 / 2, Mathf.Repeat(t - s.engine2.audioDelay, Beat65), 1);
        Assert.True(s.engine2.numOfBranchesPassed > 0);
        Assert.InRange(Camera.main.transform.position.x, 1.3f, 1.5f);
        Assert.Equal(0, Camera.main.transform.eulerAngles.z);

        Play.Run(11, true);
        Assert.False(s.bundleControl.secondBundle.activeSelf);
        Assert.InRange(Camera.main.transform.position.x, 0, 0.5f);

        Play.Run(16, true);
        Assert.InRange(Camera.main.transform.eulerAngles.z, 179, 180);
        Assert.False(Play.Over);
        Assert.Equal(90, Play.Turn(() => Engine.PressKey(KeyCode.A)), 0);
    }

    [Fact]
    public void SongBeatsBecomePlatformTimesAndAFileThatIsMissingGivesNone()
    {
        float[] clicks = Enumerable.Range(1, 14).Select(k => k * 0.5f + 0.01f).ToArray();
        GameScene s = Play.Load("GameMode=2", "FirstLaunch=1", "PathAudio=" + Play.Clicks(8, clicks));
        Play.Run(7.5f, true);
        float start = Time.timeSinceLevelLoad - s.rhythm.source.time, shift = s.engine.audioDelay + s.engine.analyzerOffset;
        List<float> times = s.engine.branchTimesForPostProc;
        Assert.True(times.Count >= 8);
        for (int i = 1; i < times.Count; i++)
            Assert.Equal(0.5f, times[i] - times[i - 1], 1);
        foreach (float t in times)
            Assert.Contains(clicks, c => Mathf.Abs(t - (start + c + shift)) <= 2 * Play.Frame + 0.001f);
        Assert.True(s.engine.score >= 6);
        Assert.False(Play.Over);

        s = Play.Load("GameMode=2", "FirstLaunch=1", "PathAudio=/no/such/song.wav");
        Play.Run(4);
        Assert.Matches("audio imoprted: .*song.wav", Play.Log);
        Assert.Empty(s.engine.branchTimes);
        Assert.Equal(0, s.engine.score);
    }

    [Fact]
    public void SongBeatThatWasMissedIsInserted()
    {
        float[] clicks = Enumerable.Range(1, 16).Where(k => k != 9).Select(k => k * 0.5f + 0.01f).ToArray();
        GameScene s = Play.Load("GameMode=2", "FirstLaunch=1", "PathAudio=" + Play.Clicks(9, clicks));
        Play.Run(8.5f, true);
        float missed = Time.timeSinceLevelLoad - s.rhythm.source.time + 4.51f + s.engine.audioDelay + s.engine.analyzerOffset;
        List<float> times = s.engine.branchTimesForPostProc;
        Assert.Contains(times, t => Mathf.Abs(t - missed) <= 2 * Play.Frame);
        for (int i = 1; i < times.Count; i++)
            Assert.Equal(0.5f, times[i] - times[i - 1], 1);
        Assert.False(Play.Over);
    }

    [Fact]
    public void FixedBeatListIsSmoothedShiftedAndExtendedUnlessPausedOrInTheMenu()
    {
        GameScene s = Play.Load("FirstLaunch=1");
        Play.Run(Play.Frame);
        List<float> times = s.engine.branchTimes;
        float shift = s.engine.audioDelay + s.hardCodedTimes.offset - 1;
        Assert.Equal(1 + shift, times[0], 4);
        Assert.Equal(1.770553f + shift, times[1], 4);
        Assert.Equal((1.770553f + (1.770553f - 1 + 3.29592f - 2.536926f) / 2 + 2.536926f) / 2 + shift, times[2], 4);
        int count = times.Count;

        Play.Run(2, true);
        Assert.InRange(times.Count, count + 1, count + 5);
        Assert.Equal(0.4f, times[times.Count - 1] - times[times.Count - 2], 3);

        s.controls.ClickPause();
        float last = times[times.Count - 1];
        Play.Run(1);
        Assert.Equal(last, times[times.Count - 1]);
        s.controls.ClickMenu();
        Play.Run(0.4f);
        Assert.Equal(GameState.InMainMenu, s.engine.gameState);
        Assert.Equal(last, times[times.Count - 1]);
    }

    [Fact]
    public void KeysAndTouchesTurnTheColumn()
    {
        foreach (KeyCode key in new[] { KeyCode.A, KeyCode.LeftArrow, KeyCode.D, KeyCode.RightArrow })
        {
            Play.Load("FirstLaunch=1");
            Assert.Equal(key == KeyCode.A || key == KeyCode.LeftArrow ? -90 : 90, Play.Turn(() => Engine.PressKey(key)), 0);
        }

        foreach (float x in new[] { 200f, 900f })
        {
            Play.Load("FirstLaunch=1");
            Application.platform = RuntimePlatform.Android;
            Assert.Equal(0, Play.Turn(() =>
            {
                Engine.PressKey(KeyCode.A);
                Engine.Touch(new Vector2(x, 1800));
            }), 0);
            Assert.Equal(x < 540 ? -90 : 90, Play.Turn(() => Engine.Touch(new Vector2(x, 800))), 0);
        }
    }
}
