/*
 * Loads a game scene through Play, sets engine state directly, runs frames and checks the result:
 * one test repairs missed beats in a hand-made list of times, the other steps levels past the last
 * one.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The rules that the jobs rest on, where a job's own test does not reach them.
public class RuleTests
{
    [Fact]
    public void BeatRepairInsertsOneOrTwoBeatsAtTheMeanOfTheSteadyIntervals()
    {
        // Intervals 0.5, 0.58 and 0.56 average 0.5467; the last gap holds one or two missed beats.
        foreach (int missed in new[] { 1, 2 })
        {
            GameScene s = Play.Load("GameMode=2", "FirstLaunch=1", "PathAudio=none");
            Play.Run(Play.Frame);
            // With missed = 2 the gap is 3 × 0.5467 = 1.6401, so the next beat lands at 4.8401.
            float gap = (missed + 1) * 0.5467f;
            float[] times = { 0, 0.5f, 1, 1.5f, 2.08f, 2.64f, 3.2f, 3.2f + gap, 3.2f + gap + 0.55f };
            s.engine.branchTimesForPostProc.AddRange(times);
            s.engine.branchTimes.AddRange(times);
            s.engine.PostProcessBeats();

            List<float> result = s.engine.branchTimes;
            // The inserted beats follow the beat at index 6 (3.2), so each one sits a further
            // 0.5467 along.
            Assert.Equal(times.Length + missed, result.Count);
            for (int i = 0; i <= missed; i++)
                Assert.Equal(3.2f + i * 0.5467f, result[6 + i], 3);
        }
    }

    [Fact]
    public void AfterTheLastLevelTheColoursCycleEvery32Platforms()
    {
        GameScene s = Play.Load("FirstLaunch=1");
        NewEngineEvenspacedBranches e = s.engine;
        Play.Run(1.5f, true);
        e.currentLevel = 8;
        foreach (int passed in new[] { 209 + 32, 209 + 63 })
        {
            int score = e.score;
            // Waits up to one second for the score to rise before setting the count of passed
            // platforms.
            Assert.True(Play.Run(1, true, () => e.score > score));
            e.numOfBranchesPassed = passed;
            Play.Run(0.6f, true);
            // Mood colours cycle through 8 entries and backgrounds through 4, both indexed from
            // currentLevel − 1.
            Color target = s.controls.moodColors[(e.currentLevel - 1) % 8];
            Assert.Equal(target.r, s.controls.moodColor.r, 1);
            Assert.True(e.backgrounds[(e.currentLevel - 1) % 4].gameObject.activeSelf);
            int level = e.currentLevel;
            // Three more passed platforms must raise the level by exactly one.
            e.numOfBranchesPassed = passed + 3;
            Play.Run(0.1f, true);
            Assert.Equal(level + 1, e.currentLevel);
        }
        Assert.False(Play.Over);
    }
}
