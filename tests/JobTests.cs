/*
 * Drives the whole game scene from the test side. Each test calls Play.Load with "Key=Value"
 * prefs, which first clears prefs, time scale, sign-in and platform. It then advances the scene
 * with Play.Run, either letting Play steer toward the next platform or stopping once a condition
 * holds, and asserts on the engine, controls, camera, prefs and captured log. Song tests write a
 * click-track WAV with Play.Clicks and match the detected platform times against those click
 * positions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// One test a job of shared/jobs.md, each through the scene that example/ builds.
public class JobTests
{
    /// <summary>
    /// Seconds per beat at 65 beats a minute, about 0.923 s; the built-in levels are expected to
    /// space platform times by this.
    /// </summary>
    const float Beat65 = 60f / 65;

    /// <summary>
    /// Counts neighbouring platform pairs whose height step is more than 1.5 times
    /// branchHeightOffset. With an offset of 1.2, a 2.4 step counts (2.4 &gt; 1.8) and a normal 1.2
    /// step does not. The range starts at 1 so each index can compare with the one before, which
    /// needs at least one platform.
    /// </summary>
    static int Gaps(NewEngineEvenspacedBranches engine)
    {
        List<Transform> b = engine.branches;
        return Enumerable.Range(1, b.Count - 1).Count(i => b[i].position.y - b[i - 1].position.y > 1.5f * engine.branchHeightOffset);
    }

    /// <summary>
    /// Uses the default game mode 1 with the tutorial already done, steering as a player would.
    /// </summary>
    [Fact]
    public void BuiltInLevelsKeepBeatsAheadAndTheBallJumpsOnEach()
    {
        GameScene s = Play.Load("GameMode=1", "FirstLaunch=1");
        Play.Run(9, true);
        int score = s.engine.score;
        // Waits up to one more second for the score to rise, so the checks below run just after a
        // jump.
        Assert.True(Play.Run(1, true, () => s.engine.score > score));

        List<float> times = s.engine.branchTimes;
        // The last scheduled platform must lie between about 3.7 and 5.7 seconds ahead of now.
        Assert.InRange(times[times.Count - 1] - Time.timeSinceLevelLoad, 4.6f - Beat65, 5.7f);
        for (int i = 1; i < times.Count; i++)
            Assert.Equal(Beat65, times[i] - times[i - 1], 1);
        // Beats since the audio started, plus one. With audioDelay 0 and 9.25 s elapsed, 9.25 /
        // 0.923 ≈ 10.02 rounds to 10, giving 11.
        int beatsSoFar = (int)System.Math.Round((Time.timeSinceLevelLoad - s.engine.audioDelay) / Beat65) + 1;
        Assert.Equal(beatsSoFar, s.engine.score);
        Assert.Equal(beatsSoFar.ToString(), s.controls.scoreText.text);
        Assert.Equal(16, s.engine.branches.Count);
        for (int i = 1; i < 16; i++)
            Assert.Equal(1.2f, s.engine.branches[i].position.y - s.engine.branches[i - 1].position.y, 3);
        // The column moves down one 1.2 step per beat after the first, so 11 beats put it at about
        // -12.
        Assert.Equal(-(beatsSoFar - 1) * 1.2f, s.engine.branchParent.position.y, 1);
        Assert.False(Play.Over);
    }

    [Fact]
    public void LevelChangeSkipsOnEachColumnAndStartsTheNextLevelsAudio()
    {
        GameScene s = Play.Load("GameMode=1", "FirstLaunch=1");
        // Level 1's track becomes a blank 31 s clip, so the moment it ends can be timed later.
        s.playModeTimes.levelAudios[1] = GameScene.Blank("Level1", 31);
        // Play.Run returns true only when the condition holds before the 30 s run out; the switch
        // is expected between 26 and 28 s.
        Assert.True(Play.Run(30, true, () => s.playModeTimes.IsInvoking("ChangeAudio")));
        Assert.InRange(Time.timeSinceLevelLoad, 26, 28);
        // At that moment each column has exactly one skipped slot.
        Assert.Equal(1, Gaps(s.engine));
        Assert.Equal(1, Gaps(s.engine2));
        Assert.Null(s.playModeTimes.levelUp.lastOneShot);

        // The level-up sound plays first as a one-shot.
        Assert.True(Play.Run(5, true, () => s.playModeTimes.levelUp.lastOneShot != null));
        Assert.Same(s.playModeTimes.levelUp.clip, s.playModeTimes.levelUp.lastOneShot);
        // The one-shot is cleared so the next check proves it is not played again when Level1
        // starts.
        s.playModeTimes.levelUp.lastOneShot = null;
        Assert.True(Play.Run(5, true, () => s.engine.audio.clip.name == "Level1"));
        Assert.Null(s.playModeTimes.levelUp.lastOneShot);
        Assert.True(s.engine.audio.isPlaying);

        // A track of another length plays to its own end.
        float level1 = Time.timeSinceLevelLoad;
        Assert.True(Play.Run(35, true, () => s.engine.audio.clip.name == "Level2"));
        // Precision 0 rounds to whole seconds, so any gap from 30.5 to 31.5 s passes, matching the
        // 31 s clip.
        Assert.Equal(31, Time.timeSinceLevelLoad - level1, 0);
        Assert.False(Play.Over);
    }

    [Fact]
    public void SecondBundleGetsHalfBeatsShowsInItsWindowAndTheRolledCameraMirrorsTheKeys()
    {
        GameScene s = Play.Load("GameMode=1", "FirstLaunch=1");
        // At 14 s the second column is on screen.
        Play.Run(14, true);
        Assert.True(s.bundleControl.secondBundle.activeSelf);
        Assert.NotEmpty(s.engine2.branchTimes);
        // Its times fall half a beat between the first column's beats: each time minus audioDelay,
        // wrapped into one beat, must be about 0.46.
        foreach (float t in s.engine2.branchTimes)
            Assert.Equal(Beat65 / 2, Mathf.Repeat(t - s.engine2.audioDelay, Beat65), 1);
        Assert.True(s.engine2.numOfBranchesPassed > 0);
        // The camera is shifted right while the second column shows, and comes back near 0 once it
        // is gone at 37 s.
        Assert.InRange(Camera.main.transform.position.x, 1.3f, 1.5f);
        Assert.Equal(0, Camera.main.transform.eulerAngles.z);

        Play.Run(23, true);
        Assert.False(s.bundleControl.secondBundle.activeSelf);
        Assert.InRange(Camera.main.transform.position.x, 0, 0.5f);

        Play.Run(6, true);
        // By 43 s the camera is rolled about half a turn; Play.Steer swaps A and D once the roll
        // passes 90 degrees.
        Assert.InRange(Camera.main.transform.eulerAngles.z, 179, 180);
        Assert.False(Play.Over);
        // With the roll, A turns the column +90 degrees, the reverse of its -90 in
        // KeysAndTouchesTurnTheColumn.
        Assert.Equal(90, Play.Turn(() => Engine.PressKey(KeyCode.A)), 0);
        Assert.DoesNotContain("NullReferenceException", Play.Log);
    }

    [Fact]
    public void SongBeatsBecomePlatformTimesAndAFileThatIsMissingGivesNone()
    {
        // Fourteen clicks every 0.5 s, at 0.51, 1.01, … 7.01 s, inside an 8 s file.
        float[] clicks = Enumerable.Range(1, 14).Select(k => k * 0.5f + 0.01f).ToArray();
        string song = Play.Clicks(8, clicks);
        GameScene s = Play.Load("GameMode=2", "FirstLaunch=1", "PathAudio=" + song);
        Play.Run(7.5f, true);
        // start is the level time at which song playback began; shift is the two offsets the
        // engine adds to each detected beat.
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
        // The pattern matches the log text as the game writes it.
        Assert.Matches("audio imoprted: .*song.wav", Play.Log);
        Assert.Empty(s.engine.branchTimes);
        Assert.Equal(0, s.engine.score);

        // An analyser with no engine still plays the song.
        s = Play.Load("GameMode=2", "FirstLaunch=1", "PathAudio=" + song);
        // With the analyser's engine removed, the song must still start.
        s.rhythm.engine = null;
        Play.Run(1);
        Assert.True(s.rhythm.source.isPlaying);
    }

    [Fact]
    public void SongBeatThatWasMissedIsInserted()
    {
        // Click 9, at 4.51 s, is left out of the track.
        float[] clicks = Enumerable.Range(1, 16).Where(k => k != 9).Select(k => k * 0.5f + 0.01f).ToArray();
        GameScene s = Play.Load("GameMode=2", "FirstLaunch=1", "PathAudio=" + Play.Clicks(9, clicks));
        Play.Run(8.5f, true);
        // The missing click is moved into level time the same way as above, and a platform is
        // still expected there.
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
        // The game mode pref is not set here. The first listed beat plus this shift gives
        // times[0], so the shift already takes away that first value of 1.
        float shift = s.engine.audioDelay + s.hardCodedTimes.offset - 1;
        Assert.Equal(1 + shift, times[0], 4);
        Assert.Equal(1.770553f + shift, times[1], 4);
        // The third time is smoothed. The second beat plus the mean of two neighbouring intervals,
        // 1.770553 + (0.770553 + 0.758994) / 2 ≈ 2.535327, is averaged with 2.536926, giving about
        // 2.536127 before the shift.
        Assert.Equal((1.770553f + (1.770553f - 1 + 3.29592f - 2.536926f) / 2 + 2.536926f) / 2 + shift, times[2], 4);
        int count = times.Count;

        // Two steered seconds must add between one and five times, spaced 0.4 s at the end.
        Play.Run(2, true);
        Assert.InRange(times.Count, count + 1, count + 5);
        Assert.Equal(0.4f, times[times.Count - 1] - times[times.Count - 2], 3);

        // While paused the list must not grow, and leaving to the menu must not grow it either.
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
        // Left keys turn the column -90 degrees and right keys +90.
        foreach (KeyCode key in new[] { KeyCode.A, KeyCode.LeftArrow, KeyCode.D, KeyCode.RightArrow })
        {
            Play.Load("FirstLaunch=1");
            Assert.Equal(key == KeyCode.A || key == KeyCode.LeftArrow ? -90 : 90, Play.Turn(() => Engine.PressKey(key)), 0);
        }

        foreach (float x in new[] { 200f, 900f })
        {
            Play.Load("FirstLaunch=1");
            // Set after Load, because Load resets the platform each time.
            Application.platform = RuntimePlatform.Android;
            // On Android neither the A key nor a touch at y 1800 turns the column.
            Assert.Equal(0, Play.Turn(() =>
            {
                Engine.PressKey(KeyCode.A);
                Engine.Touch(new Vector2(x, 1800));
            }), 0);
            // A touch at y 800 turns toward the screen half it lands in, split at x 540.
            Assert.Equal(x < 540 ? -90 : 90, Play.Turn(() => Engine.Touch(new Vector2(x, 800))), 0);
        }
    }

    [Fact]
    public void LandingMarkerShowsOnThePlatformBelowWithinJumpHeightElseIsParked()
    {
        GameScene s = Play.Load("FirstLaunch=1");
        bool shown = false, parked = false;
        // The condition always returns false, so all 6 s run and both states can be seen.
        Play.Run(6, true, () =>
        {
            Transform spot = s.ball.ballJumpDownSpot;
            // A height of -12 marks the marker as parked out of the way.
            if (spot.position.y == -12)
            {
                parked = true;
                return false;
            }
            shown = true;
            // When shown, it sits at the mesh height of the nearest platform, at most jumpHeight
            // below the ball, with a faint tint.
            Assert.Equal(s.engine.branches[0].FindChild("Mesh").position.y, spot.position.y, 3);
            Assert.InRange(s.ball.transform.position.y - spot.position.y, 0, s.ball.jumpHeight);
            Assert.InRange(spot.renderer.material.GetColor("_TintColor").a, 0, 0.3f);
            return false;
        });
        Assert.True(shown && parked);
    }

    [Fact]
    public void MissedPlatformLosesTheGame()
    {
        GameScene s = Play.Load("FirstLaunch=1");
        Dictionary<int, int> pointed = new Dictionary<int, int>();
        // No steering, so every platform that points away is missed; each platform's direction is
        // recorded while play lasts.
        Assert.True(Play.Run(30, false, () =>
        {
            if (s.engine.gameState != GameState.Lost)
                pointed[s.engine.branches[0].GetComponent<BranchScript>().branchId] = Play.Next(s.engine);
            return Play.Over;
        }));
        // The lowest id that pointed away ends the run, and the score is expected to be that id
        // plus one.
        int firstAway = pointed.Keys.OrderBy(id => id).First(id => pointed[id] != 0);
        Assert.Equal(firstAway + 1, s.engine.score);
        Assert.True(s.controls.gameOverCanvas.activeSelf);

        // Mood is set to colour 5 so its easing back to colour 0 can be seen.
        s.controls.moodColor = s.controls.moodColors[5];
        float pitch = s.engine.audio.pitch;
        Play.Run(3);
        Assert.Equal(s.controls.moodColors[0].b, s.controls.moodColor.b, 2);
        // After the loss the music slows below half its pitch and drops in volume, the menus slide
        // in and two ad calls are logged once each.
        Assert.InRange(s.engine.audio.pitch, 0, pitch / 2);
        Assert.InRange(s.engine.audio.volume, 0, 0.9f);
        Assert.Equal(200, s.controls.headerSpriteRect.anchoredPosition.y, 0);
        Assert.Equal(110, s.controls.gameOverSpriteRect.anchoredPosition.y, 0);
        Assert.Equal(s.engine.score.ToString(), s.controls.highScoreNum.text);
        Assert.Single(Regex.Matches(Play.Log, "CanShowAd"));
        Assert.Single(Regex.Matches(Play.Log, "AdFullScreenLoad"));
    }

    [Fact]
    public void BetterScoreIsStoredAndReportedForASignedInPlayer()
    {
        // A stored best of 1 is beaten, so the run's score is written to both keys.
        GameScene s = Play.Load("FirstLaunch=1", "HighScore=1");
        Assert.True(Play.Run(30, false, () => Play.Over));
        Play.Run(0.1f);
        Assert.Equal(s.engine.score, PlayerPrefs.GetInt("HighScore"));
        Assert.Equal(s.engine.score, PlayerPrefs.GetInt("LocalHighScore"));

        // A stored 100 is not beaten, so it stays and is shown.
        Play.Load("FirstLaunch=1", "HighScore=100");
        Assert.True(Play.Run(30, false, () => Play.Over));
        Play.Run(0.1f);
        Assert.Equal(100, PlayerPrefs.GetInt("HighScore"));
        Assert.Equal("100", Play.Scene.controls.highScoreNum.text);

        foreach (int stored in new[] { 50, 2 })
        {
            s = Play.Load("FirstLaunch=1", "HighScore=1", "ann_HighScore=" + stored);
            // Sign-in comes after Load, because Load signs out.
            Social.SignIn("ann");
            Assert.True(Play.Run(30, false, () => Play.Over));
            Play.Run(0.1f);
            // The stored per-user best of 50 or 2 is compared with the run's score, and the larger
            // one is reported and saved.
            int best = System.Math.Max(stored, s.engine.score);
            Assert.Equal(best, Social.leaderboards["YOUR_LEADERBOARD_ID"]);
            Assert.Equal(best, PlayerPrefs.GetInt("HighScore"));
            Assert.Equal(best, PlayerPrefs.GetInt("ann_HighScore"));
            Assert.Equal(0, PlayerPrefs.GetInt("LocalHighScore"));
        }
    }

    [Fact]
    public void PauseStopsTimeAndResumeReturnsTheStateBefore()
    {
        GameScene s = Play.Load("FirstLaunch=1");
        Play.Run(1.5f, true);
        // Escape pauses the game.
        Engine.PressKey(KeyCode.Escape);
        Play.Run(Play.Frame);
        float time = Time.timeSinceLevelLoad, music = s.engine.audio.time;
        // During the pause time, the level clock and the music position all stay frozen under a
        // dimmed overlay.
        Play.Run(2);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(time, Time.timeSinceLevelLoad);
        Assert.False(s.engine.audio.isPlaying);
        Assert.Equal(music, s.engine.audio.time);
        Assert.Equal(0.8f, s.controls.fadeOut.color.a, 3);
        Assert.True(s.controls.pauseCanvas.activeSelf);
        Assert.Equal(GameState.Paused, s.engine.gameState);

        // Resume restores time scale 1, Playing state, the GameState pref and the music.
        s.controls.ClickResume();
        Play.Run(0.5f, true);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(GameState.Playing, s.engine.gameState);
        Assert.Equal(1, PlayerPrefs.GetInt("GameState"));
        Assert.True(s.engine.audio.isPlaying);
        Assert.False(s.controls.pauseCanvas.activeSelf);

        // Going to the background also pauses, and Escape while paused returns to level 0.
        s.engineObject.SendMessage("AppEnterBackGround", "");
        Play.Run(0.1f);
        Assert.Equal(GameState.Paused, s.engine.gameState);
        Engine.PressKey(KeyCode.Escape);
        Play.Run(1);
        Assert.Equal(0, Application.loadedLevel);

        Play.Load("FirstLaunch=1");
        Assert.True(Play.Run(30, false, () => Play.Over));
        // Escape after a loss also returns to level 0.
        Engine.PressKey(KeyCode.Escape);
        Play.Run(1);
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact]
    public void TutorialFreezesUntilTheTapOnTheSideTheNextPlatformPointsTo()
    {
        // FirstLaunch=0 turns the tutorial on.
        GameScene s = Play.Load("FirstLaunch=0");
        foreach (float at in new[] { 2f, 3.4f })
        {
            // Controls state 5 is expected first at 2 s and then at 3.4 s, each within one frame.
            Assert.True(Play.Run(5, false, () => s.controls.gameState == 5));
            Assert.InRange(Time.timeSinceLevelLoad, at, at + Play.Frame);
            float ball = s.ball.transform.position.y;
            Play.Run(1);
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(ball, s.ball.transform.position.y);
            bool right = s.controls.tutorialRightTap.gameObject.activeSelf;
            Assert.NotEqual(right, s.controls.tutorialLeftTap.gameObject.activeSelf);
            // Only one tap hint shows. The right hint goes with a platform to the right (3) and
            // the left hint with one to the left (1).
            Assert.Equal(right ? 3 : 1, Play.Next(s.engine));
            if (right)
                s.controls.ClickRightTutorialTap();
            else
                s.controls.ClickLeftTutorialTap();
            // After the tap the next platform faces front and play resumes.
            Play.Run(0.4f);
            Assert.Equal(0, Play.Next(s.engine));
            Assert.Equal(GameState.Playing, s.engine.gameState);
        }
        Play.Run(1);
        Assert.False(Play.Over);
        // FirstLaunch stays 0 during play and becomes 1 only after leaving to the menu.
        Assert.Equal(0, PlayerPrefs.GetInt("FirstLaunch"));
        s.controls.ClickMenu();
        Play.Run(1);
        Assert.Equal(1, PlayerPrefs.GetInt("FirstLaunch"));
    }

    [Fact]
    public void LevelUpBlendsColoursChangesBackgroundsAndPlaysTheFlare()
    {
        // Forty-four clicks every 0.5 s in a 23 s track, enough to pass 33 platforms.
        float[] clicks = Enumerable.Range(1, 44).Select(k => k * 0.5f + 0.01f).ToArray();
        GameScene s = Play.Load("GameMode=2", "FirstLaunch=1", "PathAudio=" + Play.Clicks(23, clicks));
        Transform flare = s.ball.transform.FindChild("BallFlare"), platform = null;
        bool flared = false;
        Assert.True(Play.Run(40, true, () =>
        {
            // Keeps the platform at the front when the 32nd is passed, and notes whether the flare
            // plays from then on.
            if (s.engine.numOfBranchesPassed == 32 && platform == null)
                platform = s.engine.branches[0];
            flared |= s.engine.numOfBranchesPassed >= 32 && flare.animation.isPlaying;
            return s.engine.numOfBranchesPassed >= 33;
        }));
        // That platform's particles are turned on.
        Assert.True(platform.FindChild("Particles").gameObject.activeSelf);
        Assert.True(Play.Run(3, true, () => s.engine.currentLevel == 2));
        Play.Run(0.5f, true);
        Assert.True(flared);
        // After level 2 starts, the mood colour moves toward colour 1, the platform material
        // follows it and the backgrounds swap.
        Assert.Equal(s.controls.moodColors[1].r, s.controls.moodColor.r, 1);
        Assert.Equal(s.controls.moodColor.r, s.controls.branchMaterial.color.r, 3);
        Assert.True(s.engine.backgrounds[1].gameObject.activeSelf);
        Assert.False(s.engine.backgrounds[0].gameObject.activeSelf);
        Assert.DoesNotContain("CheckLevelUp", Play.Log);
        Assert.False(Play.Over);
    }

    [Fact]
    public void PathTurnsNeverToTheOppositeSideAndLateTheThirdPlatformTurns()
    {
        GameScene s = Play.Load("FirstLaunch=1");
        Dictionary<int, int> spawned = new Dictionary<int, int>();
        List<int> turnedAt = new List<int>();
        // Turns come at random once 64 platforms are passed, and nearly every jump after 144.
        Assert.True(Play.Run(200, true, () =>
        {
            // Records each platform's rotIndex when first seen. A later change must be on the
            // second platform and is logged with the number passed at that moment.
            foreach (Transform b in s.engine.branches)
            {
                BranchScript branch = b.GetComponent<BranchScript>();
                int index;
                if (!spawned.TryGetValue(branch.branchId, out index))
                    spawned[branch.branchId] = branch.rotIndex;
                else if (index != branch.rotIndex)
                {
                    turnedAt.Add(s.engine.numOfBranchesPassed);
                    Assert.Same(s.engine.branches[1], b);
                    spawned[branch.branchId] = branch.rotIndex;
                }
            }
            // Stops after 100 platforms once a turn has been seen, or on a loss.
            return s.engine.numOfBranchesPassed >= 100 && turnedAt.Count > 0 || Play.Over;
        }));
        Assert.False(Play.Over);
        int[] ids = spawned.Keys.OrderBy(id => id).ToArray();
        Assert.Contains(ids.Skip(1), id => spawned[id] != spawned[id - 1]);
        // Neighbouring ids must not differ by exactly 2, so 1 followed by 3 fails while 0 followed
        // by 3 passes.
        Assert.All(ids.Skip(1), id => Assert.NotEqual(2, System.Math.Abs(spawned[id] - spawned[id - 1])));
        Assert.All(turnedAt, passed => Assert.True(passed >= 64));
    }

    [Fact]
    public void MenuStoresTheScoreAndAgainRestarts()
    {
        GameScene s = Play.Load("FirstLaunch=1");
        Play.Run(2, true);
        int score = s.engine.score;
        // Leaving to the menu fades out for more than 0.3 s before level 0 loads, and the score is
        // saved.
        s.controls.ClickMenu();
        Play.Run(0.3f);
        Assert.Equal(1, Application.loadedLevel);
        Assert.InRange(s.controls.fadeOut.color.a, 0.5f, 1);
        Play.Run(0.3f);
        Assert.Equal(0, Application.loadedLevel);
        Assert.Equal(score, PlayerPrefs.GetInt("Score"));
        Assert.True(score > 0);

        s = Play.Load("FirstLaunch=1");
        Assert.True(Play.Run(30, false, () => Play.Over));
        // Again keeps the old scene for more than 0.6 s, then reloads level 1, which starts
        // playing with score 1.
        s.controls.ClickAgain();
        Play.Run(0.6f);
        Assert.Same(s, Play.Scene);
        Play.Run(0.2f);
        Assert.NotSame(s, Play.Scene);
        Assert.Equal(1, Application.loadedLevel);
        Play.Run(1);
        Assert.Equal(GameState.Playing, Play.Scene.engine.gameState);
        Assert.Equal("1", Play.Scene.controls.scoreText.text);
    }

    [Fact]
    public void RemoveAdsAsksTheStoreWhichAnswersUnpaidAndStoredRemovalHidesTheButtons()
    {
        GameScene s = Play.Load("FirstLaunch=1");
        Play.Run(0.1f);
        // The store's answer leaves the pref at 0 and the buttons shown.
        s.controls.ClickRemoveAds();
        Play.Run(0.1f);
        Assert.Contains("answers unpaid", Play.Log);
        Assert.Equal(0, PlayerPrefs.GetInt("AdsRemoved"));
        Assert.All(s.controls.buttonsToHideWhenAdsRemoved, b => Assert.True(b.gameObject.activeSelf));

        // A stored removal hides the buttons within 0.1 s.
        s = Play.Load("FirstLaunch=1", "AdsRemoved=1");
        Play.Run(0.1f);
        Assert.All(s.controls.buttonsToHideWhenAdsRemoved, b => Assert.False(b.gameObject.activeSelf));
    }

    [Fact]
    public void CameraEasesToZeroAndRisesAfterALoss()
    {
        Play.Load("FirstLaunch=1");
        Play.Run(0.1f);
        // The camera starts 2.5 to 3 units up, eases down to near 0 by 6 s, and rises 10 to 20
        // units after a loss.
        Assert.InRange(Camera.main.transform.position.y, 2.5f, 3);
        Play.Run(6, true);
        Assert.InRange(Camera.main.transform.position.y, 0, 0.2f);
        Assert.True(Play.Run(30, false, () => Play.Over));
        Play.Run(3);
        Assert.InRange(Camera.main.transform.position.y, 10, 20);
    }

    [Fact]
    public void SpawnerDropsCubesUpToMaxCount()
    {
        GameScene s = Play.Load("FirstLaunch=1");
        // Caps the spawner at three cubes.
        s.cubeBouncer.maxCount = 3;
        Play.Run(20);
        Transform cubes = s.cubeBouncer.cubeParent;
        // Twenty seconds must reach the cap and go no further. Each cube has an even scale of 1 to
        // 2, sits within 2 units sideways and starts 10 units above its parent.
        Assert.Equal(3, cubes.childCount);
        for (int i = 0; i < 3; i++)
        {
            Transform cube = cubes.GetChild(i);
            Assert.InRange(cube.localScale.x, 1, 2);
            Assert.Equal(cube.localScale.x, cube.localScale.y);
            Assert.InRange(cube.position.x - cubes.position.x, -2, 2);
            Assert.Equal(cubes.position.y + 10, cube.position.y);
        }
    }

    [Fact]
    public void PlaylistPlaysBackToBackFreesTheFirstAndAlternatesTheLastTwo()
    {
        GameScene s = Play.Load("FirstLaunch=1");
        // Checked every 10 s: Track0 once, then Track1 and Track2 in turn.
        foreach (string track in new[] { "Track0", "Track1", "Track2", "Track1", "Track2", "Track1", "Track2", "Track1", "Track2", "Track1" })
        {
            Assert.Equal(track, s.playlist.audio.clip.name);
            Assert.True(s.playlist.audio.isPlaying);
            Play.Run(10);
        }
        // The first clip's slot is emptied after it plays.
        Assert.Null(s.playlist.clips[0]);

        // With two clips the last one repeats.
        s = Play.Load("FirstLaunch=1");
        // With two clips, Track1 is still the one playing after 25 s.
        s.playlist.clips = new[] { s.playlist.clips[0], s.playlist.clips[1] };
        Play.Run(25);
        Assert.Equal("Track1", s.playlist.audio.clip.name);
        Assert.True(s.playlist.audio.isPlaying);
    }

    [Fact]
    public void CopiedTextMirrorsTheScore()
    {
        GameScene s = Play.Load("FirstLaunch=1");
        // The copy must match the score every frame for 3 s, and must not be "0" at the end.
        Play.Run(3, true, () =>
        {
            Assert.Equal(s.controls.scoreText.text, s.copiedText.text);
            return false;
        });
        Assert.NotEqual("0", s.copiedText.text);
    }
}
