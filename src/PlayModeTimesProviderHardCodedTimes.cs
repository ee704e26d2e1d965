/*
 * Feeds an engine a fixed table of beat times. Start copies the table, prepends a beat at 1 s, and
 * smooths each inner beat toward a position predicted from its neighbours. It then shifts every
 * beat by the engine's audioDelay plus offset and hands the list to the engine as its branchTimes.
 * When fillTheEngineWithBeats is set, Update keeps appending beats at endBPM after the last queued
 * one, except while paused or in the menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayModeTimesProviderHardCodedTimes : MonoBehaviour
{

    public NewEngineEvenspacedBranches engine;

    float[] beats = new float[] {
        1.770553f,
        2.536926f,
        3.29592f,
        4.030993f,
        4.803419f,
        5.579989f,
        6.231123f,
        7.014776f,
        7.806252f,
        8.537029f,
        9.231022f,
        9.974737f,
        10.75474f,
        11.52046f,
        12.25348f,
        12.98364f,
        13.76313f,
        14.44671f,
        15.21103f,
        15.939f,
        16.72198f,
        17.45823f,
        18.18202f,
        18.8943f,
        19.65498f,
        20.40331f,
        21.13817f,
        21.87016f,
        22.64997f,
        23.3502f,
        24.09836f,
        24.79821f,
        25.53556f,
        26.24983f,
        26.97799f,
        27.69811f,
        28.41387f,
        29.11961f,
        29.79789f,
        30.52188f,
        31.19785f,
        31.92012f,
        32.52195f,
        33.19388f,
        33.84637f,
        34.56582f,
        35.18987f,
        35.83014f,
        36.51011f,
        37.11825f,
        37.73812f,
        38.36155f,
        38.97451f,
        39.62171f,
        40.22586f,
        40.84574f,
        41.45454f,
        42.07399f,
        42.66206f,
        43.23866f,
        43.84162f,
        44.41364f,
        45.00163f,
        45.62552f,
        46.1737f,
        46.7868f,
        47.33051f,
        47.90569f,
        48.44625f,
        49.04953f,
        49.61465f,
        50.16143f,
        50.72207f,
        51.2979f,
        51.77385f,
        52.24645f,
        52.73748f,
        53.35379f,
        53.90174f,
        54.45006f,
        54.96972f,
        55.46218f,
        55.94173f,
        56.4616f,
        56.97367f,
        57.46192f,
        57.94148f,
        58.466f,
        58.95836f,
        59.4977f,
        59.97351f,
        60.44136f,
        60.94148f,
        61.4298f,
        61.90542f,
        62.36222f,
        62.81387f,
        63.27744f,
        63.7416f,
        64.20515f,
        64.69358f,
        65.15759f,
        65.61779f,
        66.05396f,
        66.50942f,
        66.95413f,
        67.44524f,
        67.84557f,
        68.32957f,
        68.76128f,
        69.18192f,
        69.61938f,
        70.06525f,
        70.51407f,
        70.95737f,
        71.38135f,
        71.79748f,
        72.2611f,
        72.68096f,
        73.08596f,
        73.48923f,
        73.91846f,
        74.30516f,
        74.70638f,
        75.09785f,
        75.51411f,
        75.94138f,
        76.33791f,
        76.74929f,
        77.14497f,
        77.56099f,
        77.94102f,
        78.34109f,
        78.7092f,
        79.14915f,
        79.50217f,
        79.8932f,
        80.30662f,
        80.63734f,
        81.06094f,
        81.46197f,
        81.81802f,
        82.19296f,
        82.55714f,
        82.96503f,
        83.30942f,
        83.71799f};

    List<float> beatTimes;

    /// <summary>
    /// Extra shift in seconds applied to every beat.
    /// </summary>
    public float offset;

    float beatTime;
    float beatTimer;


    /// <summary>
    /// Tempo for beats appended after the table, spaced 60/endBPM seconds apart; for example, 120
    /// gives 0.5 s.
    /// </summary>
    public float endBPM;

    public bool fillTheEngineWithBeats;


    // Use this for initialization
    void Start()
    {

        beatTimes = new List<float>(beats);

        // A leading beat at 1 s; after the shift below, it lands exactly at audioDelay plus
        // offset.
        beatTimes.Insert(0, 1);



        // Smooths in place: each inner beat becomes the mean of itself and the prediction from the
        // previous, already smoothed, beat plus the mean of its two adjacent intervals. Example:
        // for 1.0, 2.0, 3.2, 4.0 at index 2, the prediction is 2.0 + (1.0 + 0.8) / 2 = 2.9, giving
        // 3.05. The first two beats and the last beat stay as they are.
        for (int i = 2; i < beatTimes.Count - 1; i++)
        {
            beatTimes[i] = ((beatTimes[i - 1] + ((beatTimes[i - 1] - beatTimes[i - 2]) + (beatTimes[i + 1] - beatTimes[i]) ) / 2) + beatTimes[i]) / 2;

        }

        for (int i = 0; i < beatTimes.Count; i++)
        {
         beatTimes[i] += engine.audioDelay + offset - 1   ;
        }

        // The engine now works on this list directly, replacing the one it created in Awake.
        engine.branchTimes = beatTimes;

        beatTime = 60 / endBPM;

    }

    // Update is called once per frame
    void Update()
    {

        // While appending is off, paused or in the menu, beatTimer does not advance either.
        if (!fillTheEngineWithBeats || engine.gameState == GameState.Paused || engine.gameState == GameState.InMainMenu)
            return;
        if (beatTimer > beatTime)
        {
            beatTimer -= beatTime;
            // Each new beat is one beatTime after the last queued one, so spacing stays even if
            // Update runs late; subtracting beatTime keeps the leftover time. The engine's list
            // must not be empty.
            engine.branchTimes.Add(engine.branchTimes[engine.branchTimes.Count - 1] + beatTime);
        }

        beatTimer += Time.deltaTime;
    }

}
