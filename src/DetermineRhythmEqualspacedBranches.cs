/*
 * Detects beats in the playing track once per physics step and feeds them to the engine. Each step
 * it reads a 512-bin and an 8192-bin spectrum of one source and compares each low coarse bin with
 * its matching fine bin; avgDev is the mean absolute deviation of those differences from their
 * square-root-weighted mean. A beat is recorded when avgDev exceeds devCoef times a slow average
 * of itself. Game mode 2 first loads the track from the "PathAudio" key; mode 1 plays the assigned
 * clip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DetermineRhythmEqualspacedBranches : MonoBehaviour
{
	public NewEngineEvenspacedBranches engine;

	private float[] curSamples;

	private List<float[]> samples;

	private int offset;

	public AudioSource source;

	private string path;

	private int timer;

	private float avgDev;

	private float curDev;

	private List<beat> beats;

	public int numOfBeatTimes;

	private int indexOfTheLastRegisteredBeat;

	public float previousFrameBeatTime = 0.1f;

	private float previousFrameBeatTimer;

	private float devCoef = 2f;

	public float devCoefDeclineCoefInitial = 1f;

	private float devCoefDeclineCoef = 1f;

	public float devCoefDeclineSpeed = 0.1f;

	private bool started;

	private float avgavgDev = 0.05f;

	private float beatTime = 0.3f;

	private float lastDeltaT;

	private float newDeltaT;

	private float deltaTOffset = 0.03f;

	private AudioClip clipForAnalysis;

	private AudioClip clipForPlaying;

	private bool isSet;

	private int gameMode;

	private float startImportTime;

	private float endImportTime;

	private void Start()
	{
		this.beats = new List<beat>();
		this.offset = 0;
		this.samples = new List<float[]>();
		// samples[0] holds 8192 bins and samples[1] 512, so fine bin i*16 matches coarse bin i.
		this.samples.Add(new float[8192]);
		this.samples.Add(new float[512]);
		this.curSamples = new float[512];
		this.gameMode = PlayerPrefs.GetInt("GameMode");
		if (PlayerPrefs.GetInt("GameMode") == 2)
		{
			base.StartCoroutine("LoadMusic");
		}
		else if (PlayerPrefs.GetInt("GameMode") == 1)
		{
			this.source.Play();
		}
		// The engine's audio source gets the same clip; in mode 2 LoadMusic sets it again once
		// loaded.
		if (this.engine != null)
		{
			this.engine.audio.clip = this.source.clip;
		}
	}

	private IEnumerator LoadMusic()
	{
		this.startImportTime = Time.realtimeSinceStartup;
		WWW www = new WWW(PlayerPrefs.GetString("PathAudio"));
		yield return www;
		// One clip serves both analysis and playback; isSet is true only when the download had no
		// error, but the source plays either way.
		this.clipForPlaying = this.clipForAnalysis = www.GetAudioClip(false, true);
		this.source.clip = this.clipForAnalysis;
		if (this.engine != null)
		{
			this.engine.audio.clip = this.clipForPlaying;
		}
		this.source.Play();
		this.isSet = www.error == null;
		this.endImportTime = Time.realtimeSinceStartup;
		print("audio imoprted: " + www.error);
		print("time spent on importing: " + (this.endImportTime - this.startImportTime));
	}

	private void FixedUpdate()
	{
		// Both reads take channel 0 with a rectangular window at the same moment, differing only
		// in resolution.
		this.source.GetSpectrumData(this.samples[0], 0, FFTWindow.Rectangular);
		this.source.GetSpectrumData(this.samples[1], 0, FFTWindow.Rectangular);
		for (int i = 0; i < this.samples[0].Length - 1; i++)
		{
			Debug.DrawLine(new Vector3(0f, 0f, i), new Vector3(0f, this.samples[0][i] * 5000f, i), Color.magenta);
		}
		for (int i = 0; i < this.samples[1].Length - 1; i++)
		{
			Debug.DrawLine(new Vector3(2000f, 0f, i), new Vector3(2000f, this.samples[1][i] * Mathf.Pow(i, 0.5f) * 500f, i), Color.red);
		}
		float avgDiff = 0f;
		// Only the lower 256 coarse bins are used; for i = 10 the fine bin is 160. Empty coarse
		// bins add nothing but still count in the divide by 256.
		for (int i = 0; i < this.samples[1].Length / 2; i++)
		{
			if (this.samples[1][i] > 0f)
			{
				avgDiff += (this.samples[1][i] - this.samples[0][i * (this.samples[0].Length / this.samples[1].Length)]) * Mathf.Pow(i, 0.5f);
			}
			Debug.DrawLine(new Vector3(4000f, 0f, i), new Vector3(4000f, (this.samples[1][i] - this.samples[0][i * (this.samples[0].Length / this.samples[1].Length)]) * i * 100f, i), Color.green);
		}
		avgDiff /= this.samples[1].Length / 2;
		this.avgDev = 0f;
		for (int i = 0; i < this.samples[1].Length / 2; i++)
		{
			// Adds the mean absolute deviation from the average difference.
			this.avgDev += ((this.samples[1][i] - this.samples[0][i * (this.samples[0].Length / this.samples[1].Length)] <= avgDiff) ? (avgDiff - (this.samples[1][i] - this.samples[0][i * (this.samples[0].Length / this.samples[1].Length)])) : (this.samples[1][i] - this.samples[0][i * (this.samples[0].Length / this.samples[1].Length)] - avgDiff));
		}
		this.avgDev /= this.samples[1].Length / 2;
		// avgavgDev moves 1/100 of the way toward avgDev each step, starting from 0.05.
		this.avgavgDev += (this.avgDev - this.avgavgDev) / 100f;
		// devCoef decays faster when avgDev is high and slower as it grows: fixedDeltaTime 0.02,
		// avgDev 0.01, speed 0.1 and devCoef 2 take off about 0.0000033.
		this.devCoef -= Time.fixedDeltaTime * Mathf.Max(0.005f, this.avgDev) * this.devCoefDeclineSpeed / (this.devCoef * 3f);
		Debug.Log(this.devCoef);
		Debug.DrawLine(new Vector3(4000f, this.devCoef * Mathf.Max(0.01f, this.avgavgDev) * 3000f, 0f), new Vector3(4000f, this.devCoef * Mathf.Max(0.01f, this.avgavgDev) * 3000f, 1000f), Color.cyan);
		Debug.DrawLine(new Vector3(4000f, this.avgDev * 3000f, 0f), new Vector3(4000f, this.avgDev * 3000f, 1000f), Color.yellow);
		// With devCoef 2 and avgavgDev 0.05 the threshold is 0.1; avgavgDev is floored at 0.01
		// here but not in strength.
		if (this.avgDev > this.devCoef * Mathf.Max(0.01f, this.avgavgDev))
		{
			this.devCoefDeclineCoef = this.devCoefDeclineCoefInitial;
			this.beats.Add(new beat
			{
				time = Time.timeSinceLevelLoad,
				strength = this.avgDev - this.devCoef * this.avgavgDev
			});
			// Reset to 2 so the next beat again needs a large deviation.
			this.devCoef = 2f;
			if (this.engine != null)
			{
				this.indexOfTheLastRegisteredBeat = this.beats.Count - 1;
				// Beat times are shifted by the engine's audioDelay and analyzerOffset before
				// PostProcessBeats runs.
				this.engine.branchTimes.Add(Time.timeSinceLevelLoad + this.engine.audioDelay + this.engine.analyzerOffset);
				this.engine.branchTimesForPostProc.Add(Time.timeSinceLevelLoad + this.engine.audioDelay + this.engine.analyzerOffset);
				this.engine.PostProcessBeats();
				this.previousFrameBeatTimer = 0f;
			}
		}
		// At most one oldest beat is dropped per step; the index is decremented so it still points
		// at the same beat.
		if (this.beats.Count > this.numOfBeatTimes)
		{
			this.indexOfTheLastRegisteredBeat--;
			this.beats.RemoveAt(0);
		}
		this.previousFrameBeatTimer += Time.fixedDeltaTime;
		for (int i = 0; i < this.beats.Count; i++)
		{
			// Each beat's age in milliseconds sets the z of its debug line.
			float z = (Time.timeSinceLevelLoad - this.beats[i].time) * 1000f;
			Debug.DrawLine(new Vector3(0f, 0f, z), new Vector3(4000f, 0f, z), Color.blue);
		}
	}
}
