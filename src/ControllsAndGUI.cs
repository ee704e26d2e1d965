/*
 * Runs the in-level controls and interface: during play it turns taps or keys into tree rotations
 * on the engine component of the same object, and it handles pausing, resuming, game over,
 * restarting, returning to the menu and the first-launch tutorial. The current state lives in the
 * int gameState, copied into the engine's gameState and the "GameState" PlayerPrefs key, which
 * TogglePause reads back to know what to resume. One fadeOut image and one fadeOutTimer serve
 * every fade; Update picks the fade from the starting, restarting and gameState flags in that
 * order, while OnGUI slides the banners and records scores on loss.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

[RequireComponent(typeof(NewEngineEvenspacedBranches))]
public class ControllsAndGUI : MonoBehaviour
{
	private TreeRotation nextRotation;

	private Rect leftRect;

	private Rect rightRect;

	private NewEngineEvenspacedBranches gameEngine;

	private BallEngineEqualspacedBranches ball;

	public DetermineRhythmEqualspacedBranches rhythm;

	private GameState prePauseState;

	[HideInInspector]
	public int gameState;

	private bool restarting;

	/// <summary>
	/// True from Start until EndStart runs fadeOutTime seconds later; while set, Update runs the
	/// fade-in.
	/// </summary>
	private bool starting;

	public Image fadeOut;

	public Image totalFadeOut;

	public float fadeOutTime;

	/// <summary>
	/// Seconds into the current fade; the value -0.01 marks no fade running.
	/// </summary>
	private float fadeOutTimer;

	public GUISkin mySkin;

	/// <summary>
	/// Once true, the game-over ad calls in OnGUI are skipped; TogglePause also sets it when
	/// pausing.
	/// </summary>
	private bool adBound;

	/// <summary>
	/// Set only when a new high score is saved, so OnGUI saves it at most once per loss.
	/// </summary>
	private bool scoreReported;

	public RectTransform headerSpriteRect;

	public RectTransform gameOverSpriteRect;

	private Vector2 activeGameHeaderPos;

	private Vector2 hiddenGameHeaderPos;

	private Vector2 activeGameOverPos;

	private Vector2 hiddenGameOverPos;

	public Text scoreText;

	public Color moodColor;

	public List<Color> moodColors;

	public Color moodBallColor;

	public Color moodBallColorOpaque;

	public List<Color> moodBallColors;

	public Material bgSpriteMat;

	public Button pauseButton;

	public Button resumeButton;

	public Button menuPausedButton;

	public Button againButton;

	public Button menuGameOverButton;

	public Image highScoreImage;

	public Text highScoreNum;

	private int highScore;

	public GameObject pauseCanvas;

	public GameObject gameOverCanvas;

	public Image cylinderMat;

	public Material spectroMat;

	public Material dotMat;

	public Material branchMaterial;

	public Material branchGlow;

	public Material branchParticlesMaterial;

	public Light[] lights;

	public Material ballMaterial;

	public Material ballGlow;

	public Material ballReflect;

	public Material ballEdge;

	public Material ballRingsMaterial;

	public Material ballParticles;

	public SpriteRenderer ballFlare;

	public Material textMaterial;

	public Material banerMaterial;

	public AudioClip beep;

	public AudioClip click;

	public AudioSource sfxPlayer;

	public float headerSwapSpeed = 0.1f;

	private AsyncOperation asyncLevelLoad;

	public Transform[] buttonsToHideWhenAdsRemoved;

	private bool playingTutorial;

	public Button tutorialRightTap;

	public Button tutorialLeftTap;

	/// <summary>
	/// Counts tutorial pauses shown; at 2, OnDestroy marks the first launch as done.
	/// </summary>
	private int tutorialTapCount;

	private void Start()
	{
		this.gameEngine = base.transform.GetComponent<NewEngineEvenspacedBranches>();
		this.ball = this.gameEngine.ball;
		// Touch zones in screen pixels with the origin at bottom-left: each covers half the width
		// and the lower 7/8 of the height, so a tap in the top eighth rotates nothing.
		this.leftRect = new Rect(0f, 0f, Screen.width / 2, Screen.height * 7 / 8);
		this.rightRect = new Rect(Screen.width / 2, 0f, Screen.width / 2, Screen.height * 7 / 8);
		this.fadeOut.color = new Color(0f, 0f, 0f, 1f);
		this.fadeOut.color = new Color(0f, 0f, 0f, 0f);
		this.starting = true;
		base.Invoke("EndStart", this.fadeOutTime);
		this.nextRotation = TreeRotation.NONE;
		// The header's visible y is fixed at 27 and its scene position serves as the hidden one;
		// the game-over banner does the reverse, rising from its scene position to y 110.
		this.activeGameHeaderPos = this.headerSpriteRect.anchoredPosition;
		this.activeGameHeaderPos.y = 27f;
		this.hiddenGameHeaderPos = this.headerSpriteRect.anchoredPosition;
		this.hiddenGameOverPos = this.gameOverSpriteRect.anchoredPosition;
		this.activeGameOverPos = this.hiddenGameOverPos;
		this.activeGameOverPos.y = 110f;
		this.gameState = (int)GameState.Starting;
		PlayerPrefs.SetInt("GameState", this.gameState);
		this.highScore = PlayerPrefs.GetInt("HighScore", 0);
		this.pauseCanvas.SetActive(false);
		this.gameOverCanvas.SetActive(false);
		this.gameOverCanvas.GetComponent<Canvas>().sortingOrder = 60;
		// Buttons in buttonsToHideWhenAdsRemoved are hidden when "AdsRemoved" is 1;
		// HideRemoveAdButtons repeats this check later.
		if (PlayerPrefs.GetInt("AdsRemoved", 0) == 1)
		{
			foreach (Transform button in this.buttonsToHideWhenAdsRemoved)
			{
				button.gameObject.SetActive(false);
			}
		}
		this.tutorialLeftTap.gameObject.SetActive(false);
		this.tutorialRightTap.gameObject.SetActive(false);
		// The tutorial runs until OnDestroy sets "FirstLaunch" to 1.
		this.playingTutorial = (PlayerPrefs.GetInt("FirstLaunch", 0) == 0);
		MoPubAndroid.requestInterstitalAd("YOUR_MOPUB_AD_UNIT_ID");
	}

	private void OnDestroy()
	{
		// Only after both tutorial pauses were reached is the tutorial marked done; leaving
		// earlier replays it next launch.
		if (this.tutorialTapCount >= 2)
		{
			PlayerPrefs.SetInt("FirstLaunch", 1);
		}
	}

	private void Update()
	{
		// Gameplay input is read only in Playing or Finished, and not while the tutorial runs,
		// which uses its own buttons.
		if (this.gameState == (int)GameState.Playing || this.gameState == (int)GameState.Finished)
		{
			if (!this.playingTutorial)
			{
				this.DetectInputs();
			}
		}
		// Escape goes to the menu when paused or lost and otherwise calls ClickPause, which does
		// nothing during a tutorial pause.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (this.gameState != (int)GameState.Paused && this.gameState != (int)GameState.Lost)
			{
				this.ClickPause();
			}
			else
			{
				this.LoadMainMenu();
			}
		}
		if (this.starting)
		{
			Color color = this.fadeOut.color;
			// Alpha is computed before the timer advances; with fadeOutTime 1, after 0.25 s it is
			// 0.75.
			color.a = (this.fadeOutTime - this.fadeOutTimer) / this.fadeOutTime;
			this.fadeOut.color = color;
			this.fadeOutTimer += Time.deltaTime;
		}
		else if (this.restarting)
		{
			this.gameOverCanvas.GetComponent<Canvas>().sortingOrder = 45;
			Color color = this.fadeOut.color;
			// Alpha rises from 0 to 1 while the banner moves linearly back to its hidden spot;
			// with fadeOutTime 0.7, at 0.35 s alpha is 0.5 and the banner is halfway.
			color.a = this.fadeOutTimer / this.fadeOutTime;
			this.fadeOut.color = color;
			this.totalFadeOut.color = Color.Lerp(this.totalFadeOut.color, Color.black, 0.1f);
			this.fadeOutTimer += Time.deltaTime;
			this.gameOverSpriteRect.anchoredPosition = this.activeGameOverPos + (this.hiddenGameOverPos - this.activeGameOverPos) * (this.fadeOutTimer / this.fadeOutTime);
		}
		else if (this.gameState == (int)GameState.Paused || this.gameState == (int)GameState.Lost)
		{
			Color color = this.fadeOut.color;
			// Dim is capped at 0.8 and driven by unscaled time, so it advances even with timeScale
			// at 0.
			color.a = Mathf.Min(this.fadeOutTimer / this.fadeOutTime, 0.8f);
			this.fadeOut.color = color;
			this.fadeOutTimer += Time.unscaledDeltaTime;
		}
		else if (this.fadeOutTimer > -0.01f)
		{
			// TogglePause sets the timer to 0 on resume; Min keeps alpha from rising, so from 0.8
			// with fadeOutTime 1 it holds 0.8 until 0.2 s, then falls to 0.
			Color color = this.fadeOut.color;
			color.a = Mathf.Min((this.fadeOutTime - this.fadeOutTimer) / this.fadeOutTime, color.a);
			this.fadeOut.color = color;
			this.fadeOutTimer += Time.deltaTime;
			if (this.fadeOutTimer > this.fadeOutTime)
			{
				this.fadeOutTimer = -0.01f;
			}
		}
		else
		{
			this.fadeOutTimer = -0.01f;
		}
		this.scoreText.text = this.gameEngine.score.ToString();
		// The game pauses for hints at 2 s and 3.4 s of level time; timeSinceLevelLoad stands
		// still while timeScale is 0, so paused time does not count.
		if (this.playingTutorial)
		{
			if (Time.timeSinceLevelLoad >= 2f && this.tutorialTapCount < 1)
			{
				this.fadeOut.color = new Color(0f, 0f, 0f, 0.1f);
				base.audio.Pause();
				Time.timeScale = 0f;
				this.tutorialTapCount++;
				this.gameState = (int)GameState.TutorialPaused;
				this.gameEngine.gameState = GameState.TutorialPaused;
				PlayerPrefs.SetInt("GameState", this.gameState);
				// The hint shown depends on the first branch's y rotation: above 260 degrees the
				// right-tap button, otherwise the left.
				if (this.gameEngine.branches[0].eulerAngles.y > 260f)
				{
					this.tutorialRightTap.gameObject.SetActive(true);
				}
				else
				{
					this.tutorialLeftTap.gameObject.SetActive(true);
				}
			}
			else if (Time.timeSinceLevelLoad >= 3.4f && this.tutorialTapCount < 2)
			{
				this.fadeOut.color = new Color(0f, 0f, 0f, 0.1f);
				base.audio.Pause();
				Time.timeScale = 0f;
				this.tutorialTapCount++;
				this.gameState = (int)GameState.TutorialPaused;
				this.gameEngine.gameState = GameState.TutorialPaused;
				PlayerPrefs.SetInt("GameState", this.gameState);
				if (this.gameEngine.branches[0].eulerAngles.y > 260f)
				{
					this.tutorialRightTap.gameObject.SetActive(true);
				}
				else
				{
					this.tutorialLeftTap.gameObject.SetActive(true);
				}
				this.playingTutorial = false;
			}
		}
	}

	/// <summary>
	/// Tints the assigned materials, lights and sprites from moodColor and moodBallColor, so call
	/// it after setting them. Subtracting a Color lowers alpha: with moodColor alpha 1, branch glow
	/// and particles get 0.25 and dots 0.2. Materials are referenced directly, so the change
	/// reaches every renderer using them.
	/// </summary>
	public void UpdateMood()
	{
		this.moodBallColorOpaque = this.moodBallColor;
		this.moodBallColorOpaque.a = 1f;
		this.branchParticlesMaterial.SetColor("_TintColor", this.moodColor - new Color(0f, 0f, 0f, 0.75f));
		this.branchGlow.SetColor("_TintColor", this.moodColor - new Color(0f, 0f, 0f, 0.75f));
		this.branchMaterial.color = this.moodColor;
		this.cylinderMat.color = this.moodColor - new Color(0f, 0f, 0f, 0.1f);
		this.spectroMat.color = this.moodColor - new Color(0f, 0f, 0f, 0.65f);
		this.dotMat.color = this.moodColor - new Color(0f, 0f, 0f, 0.8f);
		this.bgSpriteMat.color = this.moodColor;
		this.ballMaterial.color = this.moodBallColor;
		this.ballFlare.color = this.moodBallColor + new Color(0.2f, 0.2f, 0.2f, 0.3f);
		Color color = this.moodBallColor;
		color.a = 0.05f;
		this.ballParticles.SetColor("_TintColor", color);
		this.ballRingsMaterial.color = this.moodBallColorOpaque;
		this.ballGlow.SetColor("_TintColor", this.moodBallColor);
		this.ballReflect.SetColor("_TintColor", this.moodBallColor - new Color(0f, 0f, 0f, 0.1f));
		this.ballEdge.color = this.moodBallColorOpaque;
		this.textMaterial.color = this.moodBallColorOpaque;
		this.banerMaterial.color = this.moodColor;
		foreach (Light light in this.lights)
		{
			// Color.gray is 0.5 on each channel, so every light gets moodColor darkened by 0.5 per
			// channel.
			light.color = this.moodColor - Color.gray;
		}
	}

	private void AdFullScreenLoad()
	{
		XCodeBinding.AdFullScreenLoad();
	}

	private void OnGUI()
	{
		// During a restart the IMGUI layer fades from opaque to clear and stops taking input.
		if (this.restarting)
		{
			Color color = GUI.color;
			color.a = (this.fadeOutTime - this.fadeOutTimer) / this.fadeOutTime;
			GUI.color = color;
			GUI.enabled = false;
		}
		if (this.gameState == (int)GameState.Starting || this.gameState == (int)GameState.Playing || this.gameState == (int)GameState.Finished)
		{
			// A fixed-fraction Lerp closes headerSwapSpeed of the remaining gap per call: with
			// 0.1, a header 100 units away is 90 away after one call.
			this.headerSpriteRect.anchoredPosition = Vector2.Lerp(this.headerSpriteRect.anchoredPosition, this.activeGameHeaderPos, this.headerSwapSpeed);
		}
		else if (this.gameState == (int)GameState.Lost)
		{
			// Ad calls are made once per loss; the full-screen load runs a second later unless
			// LoadMainMenu or ClickAgain cancels it.
			if (!this.adBound)
			{
				XCodeBinding.CanShowAd(true);
				base.Invoke("AdFullScreenLoad", 1f);
				this.adBound = true;
				XCodeBinding.AdFooterLoad(this.adBound);
			}
			this.headerSpriteRect.anchoredPosition = Vector2.Lerp(this.headerSpriteRect.anchoredPosition, this.hiddenGameHeaderPos, this.headerSwapSpeed);
			this.gameOverSpriteRect.anchoredPosition = Vector2.Lerp(this.gameOverSpriteRect.anchoredPosition, this.activeGameOverPos, this.headerSwapSpeed);
			this.highScoreImage.gameObject.SetActive(true);
			if (!this.scoreReported)
			{
				// Scores are saved only when they beat "HighScore"; otherwise scoreReported stays
				// false and the label is rewritten on each call with the stored best.
				if (this.gameEngine.score > PlayerPrefs.GetInt("HighScore", 0))
				{
					if (Social.localUser.authenticated)
					{
						// Signed-in players report and save the larger of this score and their
						// "<userName>_HighScore": with "HighScore" 30, score 40 against a saved 55
						// reports 55 and writes 55 to both keys.
						int savedUserScore = PlayerPrefs.GetInt(Social.localUser.userName + "_HighScore", 0);
						int bestScore = this.gameEngine.score;
						if (this.gameEngine.score > savedUserScore)
						{
							bestScore = this.gameEngine.score;
						}
						else
						{
							bestScore = savedUserScore;
						}
						Social.ReportScore(bestScore, "YOUR_LEADERBOARD_ID", delegate(bool res)
						{
							Debug.Log(res);
						});
						PlayerPrefs.SetInt(Social.localUser.userName + "_HighScore", bestScore);
						PlayerPrefs.SetInt("HighScore", bestScore);
					}
					else
					{
						PlayerPrefs.SetInt("HighScore", this.gameEngine.score);
						PlayerPrefs.SetInt("LocalHighScore", this.gameEngine.score);
					}
					this.gameEngine.highScore = this.gameEngine.score;
					this.highScore = this.gameEngine.score;
					this.scoreReported = true;
				}
				this.highScoreNum.text = this.highScore.ToString();
			}
			if (!this.gameOverCanvas.activeSelf)
			{
				this.gameOverCanvas.SetActive(true);
			}
		}
		else if (this.gameState == (int)GameState.Paused)
		{
			this.headerSpriteRect.anchoredPosition = Vector2.Lerp(this.headerSpriteRect.anchoredPosition, this.hiddenGameHeaderPos, this.headerSwapSpeed / 2f);
		}
	}

	private void ReportScoreFailed(string message)
	{
	}

	public void HideRemoveAdButtons()
	{
		if (PlayerPrefs.GetInt("AdsRemoved", 0) == 1)
		{
			foreach (Transform button in this.buttonsToHideWhenAdsRemoved)
			{
				button.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Ends a tutorial pause: clears the dim, plays the audio again, restores time and makes the
	/// rotation the hint shows.
	/// </summary>
	public void ClickRightTutorialTap()
	{
		this.fadeOut.color = new Color(0f, 0f, 0f, 0f);
		base.audio.Play();
		Time.timeScale = 1f;
		this.RotateTree(false);
		this.tutorialRightTap.gameObject.SetActive(false);
		this.gameState = (int)GameState.Playing;
		this.gameEngine.gameState = GameState.Playing;
		PlayerPrefs.SetInt("GameState", this.gameState);
	}

	public void ClickLeftTutorialTap()
	{
		this.fadeOut.color = new Color(0f, 0f, 0f, 0f);
		base.audio.Play();
		Time.timeScale = 1f;
		this.RotateTree(true);
		this.tutorialLeftTap.gameObject.SetActive(false);
		this.gameState = (int)GameState.Playing;
		this.gameEngine.gameState = GameState.Playing;
		PlayerPrefs.SetInt("GameState", this.gameState);
	}

	public void ClickPause()
	{
		// Blocked during a tutorial pause so only the hint buttons can end it.
		if (this.gameState != (int)GameState.TutorialPaused)
		{
			this.PlayBeep();
			this.TogglePause();
		}
	}

	public void AppEnterBackGround(string arg)
	{
		// Only active play is paused on backgrounding. The inner check for Paused can never fail
		// after this test.
		if (this.gameState == (int)GameState.Playing || this.gameState == (int)GameState.Starting || this.gameState == (int)GameState.Finished)
		{
			if (this.gameState != (int)GameState.Paused)
			{
				this.headerSpriteRect.anchoredPosition = this.hiddenGameHeaderPos;
				this.TogglePause();
				// Set after TogglePause, which resets the timer to -0.01; starting at 0.8 of
				// fadeOutTime shows the full 0.8 dim at once.
				this.fadeOutTimer = this.fadeOutTime * 0.8f;
				Color color = this.fadeOut.color;
				color.a = 0.8f;
				this.fadeOut.color = color;
			}
		}
	}

	private void MakeSureAudioIsPausedBliad(string arg)
	{
		base.audio.Pause();
	}

	public void ClickResume()
	{
		this.PlayBeep();
		this.resumeButton.animation.Play();
		this.TogglePause();
	}

	public void ClickRemoveAds()
	{
		this.PlayBeep();
		// Purchase starts only if the manager exists and no removal is in progress ("AdsRemoving"
		// 0).
		if (InAppManager.Instance != null && PlayerPrefs.GetInt("AdsRemoving", 0) == 0)
		{
			InAppManager.Instance.RemoveAdsAction(base.transform);
		}
	}

	public void ClickRestore()
	{
	}

	public void ClickMenu()
	{
		this.PlayClick();
		this.LoadMainMenu();
	}

	/// <summary>
	/// Fades out and switches to scene 0: the load starts now with activation held back and may
	/// finish once _LoadMainMenu runs after 0.5 s.
	/// </summary>
	private void LoadMainMenu()
	{
		if (base.IsInvoking("AdFullScreenLoad"))
		{
			base.CancelInvoke("AdFullScreenLoad");
		}
		this.menuPausedButton.animation.Play();
		this.menuGameOverButton.animation.Play();
		this.restarting = true;
		this.fadeOutTimer = 0f;
		PlayerPrefs.SetInt("Score", this.gameEngine.score);
		// Leaving from pause first goes to InMainMenu so TogglePause takes its menu branch, keeping
		// audio silent instead of resuming play.
		if (this.gameState == (int)GameState.Paused)
		{
			this.gameState = (int)GameState.InMainMenu;
			this.gameEngine.gameState = GameState.InMainMenu;
			this.TogglePause();
		}
		// StartCoroutine runs StartLoadingMenu up to its first yield at once, so asyncLevelLoad is
		// set before _LoadMainMenu reads it.
		base.StartCoroutine("StartLoadingMenu");
		this.fadeOutTime = 0.5f;
		base.Invoke("_LoadMainMenu", this.fadeOutTime);
	}

	private void _LoadMainMenu()
	{
		this.gameEngine.branchTimes.Clear();
		PlayerPrefs.SetInt("GameState", (int)GameState.InMainMenu);
		this.asyncLevelLoad.allowSceneActivation = true;
	}

	private IEnumerator StartLoadingMenu()
	{
		this.asyncLevelLoad = Application.LoadLevelAsync(0);
		this.asyncLevelLoad.allowSceneActivation = false;
		yield return this.asyncLevelLoad;
	}

	public void ClickAgain()
	{
		this.PlayClick();
		if (base.IsInvoking("AdFullScreenLoad"))
		{
			base.CancelInvoke("AdFullScreenLoad");
		}
		this.againButton.animation.Play();
		this.RestartLevel();
		if (InAppManager.Instance != null)
		{
			InAppManager.Instance.stateChanged = true;
		}
	}

	private void PlayBeep()
	{
		this.sfxPlayer.PlayOneShot(this.beep);
	}

	private void PlayClick()
	{
		this.sfxPlayer.PlayOneShot(this.click);
	}

	/// <summary>
	/// Three cases: resume from Paused, silence audio while leaving for the menu, or pause from any
	/// other state.
	/// </summary>
	public void TogglePause()
	{
		if (this.gameState == (int)GameState.Paused)
		{
			// timeScale is restored before the Invoke below, because Invoke delays run on scaled
			// time and would not fire at 0.
			Time.timeScale = 1f;
			// Music does not resume if the game was paused while still starting.
			if (this.prePauseState != GameState.Starting)
			{
				this.gameEngine.audio.Play();
			}
			PlayerPrefs.SetInt("GameState", (int)this.prePauseState);
			this.gameState = (int)this.prePauseState;
			this.gameEngine.audio.volume = 1f;
			this.gameEngine.gameState = this.prePauseState;
			// Timer 0 starts Update's fade of the dim back to clear.
			this.fadeOutTimer = 0f;
			this.pauseButton.gameObject.SetActive(true);
			base.Invoke("_HidePauseCanvas", 0.2f);
		}
		else if (this.gameState == (int)GameState.InMainMenu)
		{
			Time.timeScale = 1f;
			this.gameEngine.audio.Pause();
			this.gameEngine.audio.volume = 0f;
			this.fadeOutTimer = 0.5f;
			base.Invoke("_HidePauseCanvas", 0.2f);
		}
		else
		{
			this.adBound = true;
			Time.timeScale = 0f;
			this.gameEngine.audio.Pause();
			this.gameEngine.audio.volume = 0f;
			this.gameEngine.gameState = GameState.Paused;
			// Read before the key is overwritten with Paused below; swapping the order would make
			// resume return to Paused.
			this.prePauseState = (GameState)PlayerPrefs.GetInt("GameState");
			this.gameState = (int)GameState.Paused;
			PlayerPrefs.SetInt("GameState", (int)GameState.Paused);
			this.fadeOutTimer = -0.01f;
			this.pauseButton.gameObject.SetActive(false);
			this.pauseCanvas.SetActive(true);
		}
	}

	private void _HidePauseCanvas()
	{
		this.pauseCanvas.SetActive(false);
		this.resumeButton.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	public void RestartLevel()
	{
		this.restarting = true;
		this.fadeOutTimer = 0f;
		this.fadeOutTime = 0.7f;
		base.Invoke("_RestartLevel", this.fadeOutTime);
	}

	private void _RestartLevel()
	{
		Application.LoadLevel(1);
	}

	private void EndStart()
	{
		this.fadeOut.color = new Color(0f, 0f, 0f, 0f);
		this.starting = false;
	}

	/// <summary>
	/// Touch platforms use only the first touch, on the frame it begins; others use A or Left Arrow
	/// for left and D or Right Arrow for right.
	/// </summary>
	private void DetectInputs()
	{
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player)
		{
			if (Input.touchCount == 0)
			{
				return;
			}
			Vector2 touchPosition = Input.GetTouch(0).position;
			if (Input.GetTouch(0).phase != TouchPhase.Began)
			{
				return;
			}
			if (this.leftRect.Contains(touchPosition))
			{
				this.RotateTree(true);
			}
			if (this.rightRect.Contains(touchPosition))
			{
				this.RotateTree(false);
			}
		}
		else
		{
			if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
			{
				this.RotateTree(true);
			}
			if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
			{
				this.RotateTree(false);
			}
		}
	}

	/// <summary>
	/// Maps a screen side to the engine's flag by camera roll: at z 0, left passes true and right
	/// false; at z 180 the sides swap.
	/// </summary>
	private void RotateTree(bool left)
	{
		if (left)
		{
			this.gameEngine.RotateTree(Camera.main.transform.eulerAngles.z < 90f);
		}
		else
		{
			this.gameEngine.RotateTree(Camera.main.transform.eulerAngles.z > 90f);
		}
	}

	private enum TreeRotation
	{
		NONE,
		LEFT,
		RIGHT
	}
}
