using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Feeds the engines beat times from a tempo list, keeping the list timeAdvance seconds ahead, and
/// switches level audio and tempo about 30 s into a track.
/// </summary>
public class PlayModeTimesProvider : MonoBehaviour
{

    public NewEngineEvenspacedBranches engine;
    public NewEngineEvenspacedBranches engine2;
    public BundleControl bundleControl;

    bool Bundle2Initialized;

    float beatTime;
    float beatTimer;

    /// <summary>
    /// How far ahead beats are scheduled; after Start it becomes the largest whole-beat time not
    /// above 5 s.
    /// </summary>
    float timeAdvance = 5;

    List<float> levelBPM;

    int indBPM;

    /// <summary>
    /// an index for changing audio bacause the problem of coupling
    /// both audio clips and bpm changes sperately
    /// </summary>
    int indAudio = 1;


    public List<AudioClip> levelAudios;

    public AudioSource levelUp;
    // Set once the level-up sound has played for the current track.
    bool levelUpPlayed;
    

    // Use this for initialization
    void Start()
    {

        engine.audio.clip = audio.clip;

        /// <summary>
        /// Instantiate the list of bpm indexes
        /// this is also bad coupling
        /// </summary>
        levelBPM = new List<float>() { 65, 65, 130, 130,65,65 };

        beatTime = 60/levelBPM[indBPM];
        float i = 0;
        for (; i * beatTime <= timeAdvance; i++)
        {
            engine.branchTimes.Add(engine.audioDelay + i * beatTime);
        }

        if (bundleControl != null)
        {
            Invoke("Bundle2Start", bundleControl.timeToStartSecondBundle - engine2.audioDelay - 0.5f);
        }

        // The loop ends one step past the last added beat, so this steps back to it.
        i--;
        timeAdvance = i * beatTime;
    }



    void Bundle2Start()
    {
        
        if(!bundleControl.secondBundle.activeSelf)
        {
            bundleControl.secondBundle.SetActive(true);
        }

        float i = 0;
        while (i * beatTime <= timeAdvance + 0.1f)
        {
            // The second engine's beats fall halfway between the first engine's, aligned to the
            // current beat grid.
            engine2.branchTimes.Add(engine2.audioDelay + i * beatTime + beatTime / 2 + Time.timeSinceLevelLoad - Time.timeSinceLevelLoad % beatTime);
            i++;
            Debug.Log(engine2.audioDelay + i * beatTime + beatTime / 2 + Time.timeSinceLevelLoad - Time.timeSinceLevelLoad % beatTime);

        }


        Bundle2Initialized = true;
    }

    // Update is called once per frame
    void Update()
    {

        beatTime = 60 / levelBPM[indBPM];

        // One beat is added each time a full beat has passed, corrected by the time overshot past
        // it.
        if (beatTimer > beatTime)
        {
            beatTimer -= beatTime;
            engine.branchTimes.Add(Time.timeSinceLevelLoad - beatTimer + engine.audioDelay + timeAdvance);
            if (engine2 != null && Bundle2Initialized)
            {
                engine2.branchTimes.Add(Time.timeSinceLevelLoad - beatTimer + beatTime / 2 + engine2.audioDelay + timeAdvance);
            }

        }

        beatTimer += Time.deltaTime;


        // change the audio file and get ready for the beginning of bundle 2

        if (!IsInvoking("ChangeAudio") && engine.audio.time + engine.audioDelay + timeAdvance - 2 * (60 / levelBPM[indBPM]) > 30)
        {
            Invoke("ChangeAudio", engine.audio.clip.length - engine.audio.time);
            StartNewLevelTransition(engine.audioDelay + timeAdvance - 5.25f * (60 / levelBPM[indBPM]));
            Debug.Log("invoking in: " + (engine.audio.clip.length - engine.audio.time));
            Debug.Log("Next Level");
        }

        if (indBPM < indAudio && engine.audio.time + engine.audioDelay + timeAdvance > 30)
        {
            ChangeBPM();
        }

        if(!levelUpPlayed && engine.audio.time + 2 > engine.audio.clip.length)
        {
            levelUp.PlayOneShot(levelUp.clip);
            levelUpPlayed = true;
        }
    }

    /// <summary>
    /// Moves on to the next bpm of the level list.
    /// The bpm changes are coupled to the audio changes
    /// through indAudio.
    /// </summary>
    void ChangeBPM()
    {
        indBPM++;
    }

    /// <summary>
    /// Switches the engine to the next level audio
    /// and plays it.
    /// </summary>
    void ChangeAudio()
    {         

        engine.audio.clip = levelAudios[indAudio];
        engine.audio.Play();
        indAudio++;
        levelUpPlayed = false;
    }

    /// <summary>
    ///  Removes the upcoming branches at the start of a new level.
    /// </summary>
    /// <param name="timeOfStart"></param>
    void StartNewLevelTransition(float timeOfStart)
    {
        
        engine.StartNewLevelInPlayMode(1, timeOfStart);
        if (engine2 != null)
        {
            engine2.StartNewLevelInPlayMode(1, timeOfStart + beatTime / 2);

        }
    }

}
