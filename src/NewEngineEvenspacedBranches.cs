/*
 * Drives a rhythm platformer tower. It keeps a queue of branch platforms stacked at fixed height
 * steps under branchParent, and a matching queue of beat times in branchTimes that other
 * components fill. Each FixedUpdate, StartNewJump consumes the front beat and branch once that
 * beat's time arrives and hands the following beat to the ball. RotateTree and ClimbTree then ease
 * the parent's yaw and height, NewBranch refills the branch queue, and CheckLevelUp fades colors
 * and backgrounds as the passed-branch count nears each level index. PostProcessBeats and
 * StartNewLevelInPlayMode edit the beat queue from outside by smoothing, adding or skipping beats.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class NewEngineEvenspacedBranches : MonoBehaviour
{

    public GameObject branch;
    public Transform tree;
    public BallEngineEqualspacedBranches ball;
    public DetermineRhythmEqualspacedBranches determineRhythm;
    public ControllsAndGUI controls;

    /// <summary>
    /// The branch most recently dequeued, the one the ball just left. It stays alive until the next
    /// removal, so ClimbTree, CheckLevelUp and OccasionallyRotateThe3rdBranch can still read its
    /// height, rotation and mesh.
    /// </summary>
    Transform lastRemovedBranch;
    public Transform branchParent;
    /// <summary>
    /// Height the parent settles on after a jump, lowered by branchHeightOffset for each branch
    /// passed: an offset of 2 with 5 branches passed gives -10.
    /// </summary>
    float targetBranchParentHeight;
    [HideInInspector]
    public int numOfBranchesPassed;
    /// <summary>
    /// Number of branches NewBranch keeps queued ahead of the ball.
    /// </summary>
    public int numOfBranches;
    public float rotSpeed;
    float targetRotation;

    public float branchHeightOffset;

    public float analyzerOffset;
    public AudioSource source;
    public float audioDelay;
    public int score, highScore;

    public bool branchesOnStraightLine;

    /// <summary>
    /// Branch queue in the same order as branchTimes. StartNewJump dequeues the front of both
    /// together, so index i of one matches index i of the other.
    /// </summary>
    public List<Transform> branches;

    /// <summary>
    /// Upcoming beat times in seconds since level load. Entry 0 ends the current jump and entry 1
    /// is the landing after it. PlayModeTimesProvider and PlayModeTimesProviderHardCodedTimes fill
    /// it.
    /// </summary>
    [HideInInspector]
    public List<float> branchTimes;

    /// <summary>
    /// Recent beat times that PostProcessBeats analyses; StartNewJump trims the oldest ones.
    /// </summary>
    [HideInInspector]
    public List<float> branchTimesForPostProc;

    /// <summary>
    /// Branch counts at which each level begins, with index 0 being the starting level. After the
    /// last entry, color changes repeat every afterMaxLevelUpTimeIndex branches.
    /// </summary>
    [HideInInspector]
    public List<int> levelUpTimeIndexes;
    bool playingTutorial;

    /// <summary>
    /// Period, in branches, of the repeating color change once all listed levels are done.
    /// </summary>
    private int afterMaxLevelUpTimeIndex = 32;

    /// <summary>
    /// True while the post-final-level color window is open, so the level advances exactly once
    /// when the window closes.
    /// </summary>
    bool inColorChangeWindow;
    [HideInInspector]
    public int currentLevel;

    /// <summary>
    /// Beat time at which the current jump started, that is, the last consumed beat; ClimbTree and
    /// the flare delay measure the jump interval from it. Start sets it to ten times audioDelay, so
    /// the pre-first-jump formula in ClimbTree gets a denominator of -9 times audioDelay.
    /// </summary>
    float lastTimeTheSpeedChanged;

    /// <summary>
    /// Lets CheckLevelUp hide lastRemovedBranch's mesh once per level transition; it is re-armed
    /// after each level advance.
    /// </summary>
    private bool lateLevelUpdate = true;

    /// <summary>
    /// Vertical scroll offsets that ClimbTree advances in proportion to climb progress, kept in [0,
    /// 1).
    /// </summary>
    Vector2 texOffset1;
    Vector2 texOffset2;

    /// <summary>
    /// When set, Start does not schedule StartAudio for this engine.
    /// </summary>
    public bool thisIsEngine2;

    [HideInInspector]
    public GameState gameState;

    public float moodSmoother;

    public List<Transform> stuffToDisableOnOldPlatforms;

    /// <summary>
    /// Background images cycled by level, always indexed modulo their count.
    /// </summary>
    public Image[] backgrounds;

    /// <summary>
    ///  Rotation index of the branches being spawned. It changes now and then
    ///  so the path turns, while keeping it readable/predictable for the player.
    /// </summary>
    private int rotIndex = 1;
    /// <summary>
    /// Rotation index before the latest turn. A new rotIndex may be neither equal to it nor
    /// opposite to it (a difference of 2).
    /// </summary>
    private int oldRotIndex;
    /// <summary>
    /// Starting value of changeRotRand; higher values make turns come sooner.
    /// </summary>
    public float chanceOfBranchRotation = 0.7f;
    /// <summary>
    /// Turn accumulator: NewBranch adds a random amount to it for each branch and turns the path
    /// when it passes 1.
    /// </summary>
    private float changeRotRand;
    /// <summary>
    /// Tolerance on beat intervals; PostProcessBeats overwrites it with 20% of the measured beat
    /// interval.
    /// </summary>
    public float beatErrorAllowance = 0.05f;



    void Awake()
    {
        // Created in Awake, which Unity runs before any Start, so beat providers can append to the
        // list from their own Start.
        branchTimes = new List<float>();
    }

    void Start()
    {
        // 0 means it was never played before, do the tutorial.
        playingTutorial = PlayerPrefs.GetInt("FirstLaunch", 0) == 0;

        oldRotIndex = rotIndex;
        branches = new List<Transform>();

        branchTimesForPostProc = new List<float>();

        numOfBranchesPassed = 0;

        // Branch counts that start levels 0 to 7. The first entry is passed over at once by the
        // currentLevel increment below.
        levelUpTimeIndexes = new List<int>(){
            0, 34, 66, 82, 114, 145, 177, 209
        };


        targetRotation = 0;
        changeRotRand = chanceOfBranchRotation;


        float delay = 0.2f;
        if (!thisIsEngine2)
        {
            // Starts the music at audioDelay minus analyzerOffset minus 0.2 seconds after load;
            // for example, 3 - 0.5 - 0.2 gives 2.3 s.
            Invoke("StartAudio", audioDelay - analyzerOffset - delay);
        }

        // Fills the branch queue before the first FixedUpdate.
        NewBranch();

        targetBranchParentHeight = 0;
        branchParent.position = new Vector3(branchParent.position.x, branchHeightOffset, 0);

        UnityEngine.Random.seed = DateTime.Now.Millisecond;

        lastTimeTheSpeedChanged = audioDelay * 10;


        texOffset1 = new Vector2(0, 0);
        texOffset2 = new Vector2(0, 0);
        score = 0;

        // Applies the level 0 colors, then moves currentLevel to 1, so CheckLevelUp first targets
        // the level that starts at branch 34.
        controls.moodColor = controls.moodColors[currentLevel];
        controls.moodBallColor = controls.moodBallColors[currentLevel];

        currentLevel++;

        // apply the mood graphics once at the start
        controls.UpdateMood();

        if (playingTutorial)
        {
            Debug.Log("playing tutorial");
        }
    }

    void FixedUpdate()
    {
        // Order matters here. The jump dequeues the passed beat and branch first, so the climb,
        // the refill and the level check all see the updated queues and count.
        StartNewJump();
        RotateTree();
        ClimbTree();
        NewBranch();
        CheckLevelUp();

        // Draws each queued beat time in the Scene view as a horizontal line whose z is the
        // milliseconds since that beat, negative for beats still ahead.
        for (int i = 0; i < branchTimes.Count; i++)
        {
            float z = (Time.timeSinceLevelLoad - branchTimes[i]) * 1000;


            Vector3 a = new Vector3(0, 0, z);
            Vector3 b = new Vector3(4000, 0, z);
            Debug.DrawLine(a, b, Color.white);


        }
    }


    /// <summary>
    ///  This is the level up function which appears to the user with an
    ///  arrow, ball & triangle leveling up.
    /// 
    ///  This function changes the colors of the triangle, ball & backgrounds
    ///  when it's time to level up, and then controls some other
    ///  graphic effects and turns them off when appropriate.
    /// </summary>
    void CheckLevelUp()
    {

        /// <summary>
        ///  If the game was lost, set the mood back to the 
        ///  first colors:
        /// </summary>
        if (gameState == GameState.Lost)
        {
            // While the game is lost, colors ease back to level 0 by moodSmoother each step
            // instead of jumping.
            controls.moodColor = Color.Lerp(controls.moodColor, controls.moodColors[0], moodSmoother);
            controls.moodBallColor = Color.Lerp(controls.moodBallColor, controls.moodBallColors[0], moodSmoother);
            controls.UpdateMood();
        }
        else
        {
            /// <summary>
            ///  This if condition only applies once all levels are complete
            /// </summary>
            if (currentLevel >= levelUpTimeIndexes.Count)
            {
                /// <summary>
                /// The idea is to change color in a peroidic way
                /// this if condition would be true every 32 beats if 
                /// the Modulo of the last index +/- branches can be divided by 32
                /// When this happens the colors change according to the current level
                /// </summary>
                if ((numOfBranchesPassed - levelUpTimeIndexes[levelUpTimeIndexes.Count - 1]) % afterMaxLevelUpTimeIndex <= 1 || (numOfBranchesPassed - levelUpTimeIndexes[levelUpTimeIndexes.Count - 1]) % afterMaxLevelUpTimeIndex >= afterMaxLevelUpTimeIndex - 1)
                {
                    // Example with the last level index at 209: counts 240, 241 and 242 give
                    // remainders 31, 0 and 1 and fall inside the window. At 243 the remainder is
                    // 2, so the else branch closes the window and advances currentLevel. Colors
                    // are indexed modulo the level count, so moodColors must hold at least as many
                    // entries as levelUpTimeIndexes.
                    controls.moodColor = Color.Lerp(controls.moodColor, controls.moodColors[(currentLevel - 1) % levelUpTimeIndexes.Count], moodSmoother);
                    controls.moodBallColor = Color.Lerp(controls.moodBallColor, controls.moodBallColors[(currentLevel - 1) % levelUpTimeIndexes.Count], moodSmoother);
                    controls.UpdateMood();

                    // Shows the previous level's background and fades the current-level slot
                    // toward transparent, starting from the previous background's color.
                    backgrounds[(currentLevel - 1) % backgrounds.Length].gameObject.SetActive(true);
                    backgrounds[currentLevel % backgrounds.Length].color = Color.Lerp(backgrounds[(currentLevel - 1) % backgrounds.Length].color, new Color(1, 1, 1, 0), moodSmoother);

                    inColorChangeWindow = true;
                }
                else if (inColorChangeWindow)
                {
                    // Runs once per window: hides the current background and moves to the next
                    // level, so the next window uses the next colors.
                    backgrounds[(currentLevel) % backgrounds.Length].gameObject.SetActive(false);

                    currentLevel++;
                    inColorChangeWindow = false;
                }

            }
            else
            {
                // On the level's own branch, the new background is set fully opaque and the
                // one-time mesh hide is disarmed.
                if (numOfBranchesPassed == levelUpTimeIndexes[currentLevel])
                {
                    lateLevelUpdate = false;
                    backgrounds[(currentLevel) % backgrounds.Length].color = Color.white;
                }

                // One branch past the level index, the old background is hidden and cleared, the
                // level advances and the per-level flags are re-armed.
                if (numOfBranchesPassed >= levelUpTimeIndexes[currentLevel] + 1)
                {
                    backgrounds[(currentLevel - 1) % backgrounds.Length].gameObject.SetActive(false);
                    backgrounds[(currentLevel - 1) % backgrounds.Length].color = new Color(1, 1, 1, 0);

                    currentLevel++;

                    lateLevelUpdate = true;
                    flareAnimated = false;

                }
                else if (numOfBranchesPassed >= levelUpTimeIndexes[currentLevel] - 1)
                {
                    // Example for the level at 34: the flare is scheduled at 32, colors fade
                    // during 33 and 34, and the level advances at 35. Mood colors are indexed
                    // without modulo here; this branch runs only while currentLevel is below
                    // levelUpTimeIndexes.Count.
                    controls.moodColor = Color.Lerp(controls.moodColor, controls.moodColors[(currentLevel)], moodSmoother);
                    controls.moodBallColor = Color.Lerp(controls.moodBallColor, controls.moodBallColors[(currentLevel)], moodSmoother);

                    if (lateLevelUpdate)
                    {
                        // Hides the mesh of the branch just left, once per transition.
                        // lastRemovedBranch exists only after the first jump.
                        lastRemovedBranch.FindChild("Mesh").GetComponent<MeshRenderer>().enabled = false;
                        lateLevelUpdate = false;
                    }

                    backgrounds[(currentLevel) % backgrounds.Length].gameObject.SetActive(true);
                    backgrounds[(currentLevel) % backgrounds.Length].color = Color.Lerp(backgrounds[currentLevel % backgrounds.Length].color, Color.white, moodSmoother);

                    controls.UpdateMood();
                }
                else if (numOfBranchesPassed >= levelUpTimeIndexes[currentLevel] - 2 && !flareAnimated)
                {
                    // Two branches before the level, the ball's flare is scheduled within the
                    // current jump; a 0.5 s jump interval gives a 0.41 s delay. It is skipped when
                    // oldPlatform is set.
                    if (!oldPlatform)
                    {
                        // The flare comes at 0.82 of the current jump.
                        Invoke("BallAnimateFlare", (branchTimes[0] - lastTimeTheSpeedChanged) * 0.82f);
                        flareAnimated = true;
                    }
                }
            }
        }



    }

    /// <summary>
    /// Limits the flare to one schedule per level; it is cleared when the level advances.
    /// </summary>
    private bool flareAnimated;

    void BallAnimateFlare()
    {
        ball.LevelUp();
    }


    void StartAudio()
    {
        // Starting playback is what moves the state to Playing, which is stored in PlayerPrefs and
        // mirrored to controls as an int.
        audio.Play();

        gameState = GameState.Playing;
        PlayerPrefs.SetInt("GameState", (int)gameState);
        controls.gameState = (int)gameState;
    }

    /// <summary>
    /// When set, level-ups skip the ball flare animation.
    /// </summary>
    public bool oldPlatform;

    private void StartNewJump()
    {
        // The ball needs the beat after the current one as its landing time, so at least two
        // queued beats are required.
        if (branchTimes.Count < 2)
            return;

        if (gameState == GameState.Lost)
            return;

        // After the first jump, the check looks one fixed step ahead, so the jump starts on the
        // physics step nearest the beat rather than one step late.
        if (Time.timeSinceLevelLoad + (numOfBranchesPassed == 0 ? 0 : Time.fixedDeltaTime) >= branchTimes[0])
        {
            ball.StartNewJump(branchTimes[1]);

            // Score counts the branch being left and is taken before the count advances.
            score = numOfBranchesPassed + 1;

            int numOfBranchesInOneJump = 1;
            // Counts how many height steps the next branch sits above the current one. This is
            // usually 1, and more where StartNewLevelInPlayMode removed branches from the queue:
            // an offset of 1 with heights 5 and 8 gives 3. The 0.1 margin absorbs float error.
            while (branches[1].position.y > branches[0].position.y + numOfBranchesInOneJump * branchHeightOffset + 0.1f)
            {
                numOfBranchesInOneJump++;
            }

            numOfBranchesPassed += numOfBranchesInOneJump;
			targetBranchParentHeight = -1 * numOfBranchesPassed * branchHeightOffset;

            #region faster speed
            // The consumed beat becomes the start of the next jump interval for ClimbTree and the
            // flare delay.
            lastTimeTheSpeedChanged = branchTimes[0];
            #endregion

            // Drops the oldest post-processing time once more than eight are held.
            if (branchTimesForPostProc.Count > 8)
                branchTimesForPostProc.RemoveAt(0);

            branchTimes.RemoveAt(0);


            // Dequeues the branch together with its beat, keeping times and branches aligned.
            RemoveBranch();

            OccasionallyRotateThe3rdBranch();
        }
    }

    

    /// <summary>
    /// With 80% chance after four branches, this may turn branches[1] a quarter turn; how often
    /// depends on progress. It needs at least three queued branches and a lastRemovedBranch.
    /// </summary>
    private void OccasionallyRotateThe3rdBranch()
    {
        if (UnityEngine.Random.value < 0.8f && numOfBranchesPassed > 4)
        {
            int thisBranchRotInd = lastRemovedBranch.GetComponent<BranchScript>().rotIndex;
            int nextBranchRotInd = branches[0].GetComponent<BranchScript>().rotIndex;
            int thirdBranchRotInd = branches[1].GetComponent<BranchScript>().rotIndex;
            int fourthBranchRotInd = branches[2].GetComponent<BranchScript>().rotIndex;

            // Progress gates: no turns before 64 branches. Before 82, a turn happens only when the
            // branch just left and the next one share a rotation. Before 112, half of the
            // mismatched cases are skipped, and before 144, half of all cases.
            if (numOfBranchesPassed < 64)
            {
                return;
            }

            if (numOfBranchesPassed < 82 && thisBranchRotInd != nextBranchRotInd)
            {
                return;
            }

            if (UnityEngine.Random.value < 0.5f && numOfBranchesPassed < 112 && thisBranchRotInd != nextBranchRotInd)
            {
                return;
            }

            if (UnityEngine.Random.value < 0.5f && numOfBranchesPassed < 144)
            {
                return;
            }

            List<bool> availableRotations = new List<bool>();

            // right and left are the neighbouring rotation indices of that branch, wrapped into 1
            // to 4: index 1 gives right 4 and left 2, and index 4 gives right 3 and left 1.
            int right = thirdBranchRotInd - 1;
            right = right == 5 ? 1 : right;
            right = right == 0 ? 4 : right;

            int left = thirdBranchRotInd + 1;
            left = left == 5 ? 1 : left;
            left = left == 0 ? 4 : left;

            // A direction is allowed only if the new index is not opposite (a difference of 2) to
            // the branch before or after it. Example: with indices 2, 1, 1 for branches 0 to 2,
            // right is 4, which is opposite to 2, so only left (index 2) is allowed and
            // RotateBranch(false) is called.
            if (Mathf.Abs(right - nextBranchRotInd) != 2 && Mathf.Abs(right - fourthBranchRotInd) != 2)
            {
                availableRotations.Add(true);
            }

            if (Mathf.Abs(left - nextBranchRotInd) != 2 && Mathf.Abs(left - fourthBranchRotInd) != 2)
            {
                availableRotations.Add(false);
            }

            if (availableRotations.Count > 0)
            {
                // Picks one allowed direction at random; if neither is allowed, the branch stays
                // as it is.
                int rInd = UnityEngine.Random.Range(0, availableRotations.Count);
                bool rotDirection = availableRotations[rInd];
                branches[1].GetComponent<BranchScript>().RotateBranch(rotDirection);
            }

        }
    }

    void ClimbTree()
    {

        // While playing, the parent's height is computed from the time within the current beat
        // interval rather than eased, so the climb stays locked to the beat.
        if (gameState != GameState.Lost && gameState != GameState.Paused && gameState != GameState.InMainMenu)
        {
            Vector3 pos = branchParent.position;

            float t = 0;
            // Before the first jump, t reaches 0 at audioDelay, with a denominator of -9 times
            // audioDelay from the initial lastTimeTheSpeedChanged; for example, audioDelay 2 at
            // time 0 gives t = 0.111.
            if (numOfBranchesPassed == 0)
            {
                t = (Time.timeSinceLevelLoad - audioDelay) / (audioDelay - lastTimeTheSpeedChanged);
                pos.y = targetBranchParentHeight + t * branchHeightOffset;

            }
            else
            {
                // t is the fraction of the jump interval still left: 1 at the start and 0 on the
                // beat. Example: beats at 10.0 and 10.5 at time 10.25 give t = 0.5, so with a
                // height gap of 2 the parent sits 1 above its target.
                t = (branchTimes[0] - Time.timeSinceLevelLoad) / (branchTimes[0] - lastTimeTheSpeedChanged);
                pos.y = targetBranchParentHeight + t * (branches[0].position.y - lastRemovedBranch.position.y);
            }

            // Scroll speed follows t, so it is fastest at the start of a jump; Repeat wraps the
            // offsets into [0, 1).
            texOffset1.y = Mathf.Repeat(Mathf.Lerp(texOffset1.y, texOffset1.y + t * 0.5f * Time.deltaTime, 0.1f), 1);
            texOffset2.y = Mathf.Repeat(Mathf.Lerp(texOffset2.y, texOffset2.y + t * 2f * Time.deltaTime, 0.1f), 1);


            branchParent.position = pos;
        }
        else
        {
            // When lost, paused or in the menu, the parent eases to its target while the audio's
            // pitch and volume fade toward zero, pitch faster than volume.
            Vector3 pos = branchParent.position;
            pos.y = Mathf.Lerp(pos.y, targetBranchParentHeight, 0.1f);
            branchParent.position = pos;

            audio.pitch = Mathf.Lerp(audio.pitch, 0, 0.03f);
            audio.volume = Mathf.Lerp(audio.volume, 0, 0.005f);
        }
    }

    void RotateTree()
    {
        Vector3 eulerAngles = branchParent.eulerAngles;
        // Eases the yaw toward targetRotation by rotSpeed times the step. LerpAngle takes the
        // short way round, so a target of -90 from 0 turns 90 degrees.
        eulerAngles.y = Mathf.LerpAngle(eulerAngles.y, targetRotation, rotSpeed * Time.fixedDeltaTime);
        if (branchParent.eulerAngles.y > 360 || branchParent.eulerAngles.y < 0)
        {
            eulerAngles.y = Mathf.Repeat(eulerAngles.y, 360);
            targetRotation = Mathf.Repeat(targetRotation, 360);
        }
        branchParent.eulerAngles = eulerAngles;

    }

    #region NewBranch
    /// <summary>
    /// Spawns branches until the queue holds numOfBranches. Each one is placed branchHeightOffset
    /// above the last queued branch (the first at height 0) and faces the direction set by
    /// rotIndex.
    /// </summary>
    public void NewBranch()
    {
        while (branches.Count < numOfBranches)
        {
            float newBranchHeight = branches.Count != 0 ? branchHeightOffset + branches[branches.Count - 1].position.y : 0;
            GameObject go = Instantiate(branch, new Vector3(branchParent.position.x, newBranchHeight, 0), Quaternion.identity) as GameObject;

            BoxCollider branchCollider = go.transform.GetChild(0).GetComponent<BoxCollider>();
            Vector3 colliderVector = branchCollider.size;
            // Collider thickness grows with play time: 0.007 at the start, 0.014 after 120 s,
            // capped at 0.015 from about 137 s.
            colliderVector.y = Mathf.Min(Time.timeSinceLevelLoad / 120f * 0.007f + 0.007f, 0.015f);
            branchCollider.size = colliderVector;
            colliderVector = branchCollider.center;
            // Centering at half the height keeps the collider's bottom at the branch origin while
            // it grows upward.
            colliderVector.y = branchCollider.size.y / 2;
            branchCollider.center = colliderVector;

            // The first two queued branches keep the current rotation. The tutorial cases go by
            // queue size, which during the first fill is the number of branches spawned so far.
            if (!branchesOnStraightLine && branches.Count > 1)
            {
                if (playingTutorial && branches.Count == 2)
                {
                    oldRotIndex = rotIndex;
                    // In the tutorial, the third branch turns a quarter either way, the fourth
                    // keeps that turn and the fifth turns back to index 1.
                    rotIndex = UnityEngine.Random.value < 0.5f ? 2 : 4;
                }
                else if (playingTutorial && branches.Count == 3)
                {
                    Debug.Log("3rd branch");
                }
                else if (playingTutorial && branches.Count == 4)
                {
                    oldRotIndex = rotIndex;
                    rotIndex = 1;
                }
                else
                {
                    UnityEngine.Random.seed = DateTime.Now.Millisecond + branches.Count;
                    // The added amount is drawn from [0, current value), so the accumulator at
                    // most doubles per branch. From 0.7, a draw above 0.3 (chance 4/7) turns the
                    // path at this branch.
                    float rotRandAdd = UnityEngine.Random.Range(0f, changeRotRand);
                    changeRotRand += rotRandAdd;
                    if (changeRotRand > 1)
                    {
                        oldRotIndex = rotIndex;
                        UnityEngine.Random.seed = DateTime.Now.Millisecond;
                        do
                        {
                            // Range with int bounds excludes 5, so the index is 1 to 4. The loop
                            // rejects the same and the opposite index, leaving the two quarter
                            // turns.
                            rotIndex = UnityEngine.Random.Range(1, 5);
                        } while (rotIndex - oldRotIndex == 2 || oldRotIndex - rotIndex == 2 || oldRotIndex == rotIndex);
                        changeRotRand = chanceOfBranchRotation;
                    }
                }
            }

            // Adds the parent's current yaw so the new branch keeps its direction relative to the
            // branches already placed on the rotated tree.
            switch (rotIndex)
            {
                case 1:
                    go.transform.eulerAngles = new Vector3(0, 0 + branchParent.eulerAngles.y, 0);
                    break;
                case 2:
                    go.transform.eulerAngles = new Vector3(0, 90 + branchParent.eulerAngles.y, 0);
                    break;
                case 3:
                    go.transform.eulerAngles = new Vector3(0, 180 + branchParent.eulerAngles.y, 0);
                    break;
                case 4:
                    go.transform.eulerAngles = new Vector3(0, 270 + branchParent.eulerAngles.y, 0);
                    break;
            }

            // Position along the whole path: 10 branches passed and 5 queued gives id 15.
            go.GetComponent<BranchScript>().branchId = numOfBranchesPassed + branches.Count;
            go.GetComponent<BranchScript>().rotIndex = rotIndex;
            go.transform.parent = branchParent;
            branches.Add(go.transform);

            // Only a branch spawned into an empty queue gets its collider enabled here.
            if (branches.Count == 1)
            {
                branches[0].GetChild(0).collider.enabled = true;
            }
        }
    }
    #endregion
    /// <summary>
    /// In game mode 1, while beat times are queued, skips platforms and their beat times that fall
    /// after timeOfStart from now, to make room for the next level's start.
    /// </summary>
    public void StartNewLevelInPlayMode(int numOfBranchesSkipped, float timeOfStart)
    {
        // Acts only in game mode 1 and only while beats are queued.
        if (PlayerPrefs.GetInt("GameMode") == 1 && branchTimes.Count > 0)
        {
            int loopCounter = 0;
            int counter = 0;
            // Finds the first queued beat at or after timeOfStart seconds from now; earlier beats
            // and their branches are kept.
            for (; counter < branchTimes.Count && timeOfStart + Time.timeSinceLevelLoad > branchTimes[counter]; counter++)
            {


            }
            if (counter == branchTimes.Count)
            {
                Debug.Log("Woah! it's too early to ask for a new level start!");
                Debug.Log("The Last branchTime: " + branchTimes[counter - 1] + " || the time asked for new level: " + timeOfStart + Time.timeSinceLevelLoad);

            }
            else
            {
                Debug.Log("Removing " + (counter) + " branches ahead");

            }

            // Each skip removes one beat and four branches at that index. Later branches keep
            // their heights, so StartNewJump counts the gap as a multi-step jump. The branch queue
            // must hold at least counter plus four entries per skip.
            while (loopCounter < numOfBranchesSkipped)
            {

                if (branchTimes.Count > counter)
                {

                    branchTimes.RemoveAt(counter);
                }
                Destroy(branches[counter].gameObject);
                branches.RemoveAt(counter);
                Destroy(branches[counter].gameObject);
                branches.RemoveAt(counter);
                Destroy(branches[counter].gameObject);
                branches.RemoveAt(counter);
                Destroy(branches[counter].gameObject);
                branches.RemoveAt(counter);

                loopCounter++;
            }
        }

    }

    /// <summary>
    /// Dequeues the front branch, disabling its collider and keeping it as lastRemovedBranch; the
    /// previous one is destroyed after 2 seconds. The queue must not be empty.
    /// </summary>
    public void RemoveBranch()
    {

        if (lastRemovedBranch != null)
            Destroy(lastRemovedBranch.gameObject, 2);
        branches[0].GetChild(0).collider.enabled = false;
        lastRemovedBranch = branches[0];
        branches.RemoveAt(0);
    }

    public void RotateTree(bool left)
    {
        if (left)
        {
            targetRotation -= 90;
        }
        else
        {
            targetRotation += 90;
        }
    }

    /// <summary>
    /// Checks the last eight post-processing times for a steady beat. If one is found, it repairs
    /// the tail of both time lists by re-centering one misplaced beat and filling in one or two
    /// missed beats. Both lists are indexed from their own ends, so their tails are taken to match.
    /// </summary>
    public void PostProcessBeats()
    {
        if (branchTimesForPostProc.Count < 8)
            return;

        // crochet starts as the first interval of the window, and the allowance is 20% of it.
        int counter = branchTimesForPostProc.Count - 7;
        bool rhythmContinuedWell = true;
        float crochet = (branchTimesForPostProc[counter + 1] - branchTimesForPostProc[counter]);
        float lastCrochet = (branchTimesForPostProc[branchTimesForPostProc.Count - 2] - branchTimesForPostProc[branchTimesForPostProc.Count - 3]);
        beatErrorAllowance = crochet * 0.2f;
        for (int i = branchTimesForPostProc.Count - 7; i < branchTimesForPostProc.Count - 4; i++)
        {
            float delta = (branchTimesForPostProc[i + 1] - branchTimesForPostProc[i]);
            // Example: intervals 0.50, 0.52 and 0.48 give a mean of 0.50, then 0.51, then 0.50.
            // Only intervals that are too long break the check.
            if (Mathf.Abs(delta) < crochet + beatErrorAllowance)
            {
                // Running mean over the intervals taken so far.
                crochet = crochet + (delta - crochet) / (i - counter + 1);

            }
            else
            {
                rhythmContinuedWell = false;
                break;
            }
        }

        if (rhythmContinuedWell)
        {
            Debug.Log("OK Beat: " + Mathf.Abs(branchTimesForPostProc[branchTimesForPostProc.Count - 2] - branchTimesForPostProc[branchTimesForPostProc.Count - 4] - 2 * crochet));
            // Re-centers a beat when its two neighbours are two beats apart but it is off by more
            // than half the allowance. Example: with a beat of 0.5 and times 10.0, 10.6 and 11.0,
            // the span is 1.0 and the last interval 0.4, so 10.6 moves to 10.5.
            if (Mathf.Abs(branchTimesForPostProc[branchTimesForPostProc.Count - 2] - branchTimesForPostProc[branchTimesForPostProc.Count - 4] - 2 * crochet) <= 2 * beatErrorAllowance && Mathf.Abs(lastCrochet - crochet) > beatErrorAllowance / 2f && branchTimes.Count > 3)
            {
                branchTimes[branchTimes.Count - 3] = (branchTimes[branchTimes.Count - 2] + branchTimes[branchTimes.Count - 4]) / 2;
                branchTimesForPostProc[branchTimesForPostProc.Count - 3] = (branchTimesForPostProc[branchTimesForPostProc.Count - 2] + branchTimesForPostProc[branchTimesForPostProc.Count - 4]) / 2;
                Debug.Log("FIX beat at: " + branchTimes[branchTimes.Count - 3]);
            }

            #region addbeat
            // A last interval of about two beats means one beat was missed. The insert puts A+c
            // between A and B, and the next line moves B to A+2c: with A at 10, B at 11.0 and c at
            // 0.5, the tail becomes 10, 10.5, 11.0.
            if (Mathf.Abs(lastCrochet - 2 * crochet) <= 2.5f * beatErrorAllowance && branchTimes.Count > 3)
            {

                string beatTimeList = string.Empty;
                for (int i = 0; i < branchTimes.Count; i++)
                {
                    beatTimeList += String.Format("{0} ", branchTimes[i]);
                }

                Debug.Log(beatTimeList); //LOG
                branchTimes.Insert(branchTimes.Count - 2, crochet + branchTimes[branchTimes.Count - 3]);
                branchTimes[branchTimes.Count - 2] = crochet + branchTimes[branchTimes.Count - 3];
                branchTimesForPostProc.Insert(branchTimesForPostProc.Count - 2, crochet + branchTimesForPostProc[branchTimesForPostProc.Count - 3]);
                branchTimesForPostProc[branchTimesForPostProc.Count - 2] = crochet + branchTimesForPostProc[branchTimesForPostProc.Count - 3];
                lastCrochet = branchTimesForPostProc[branchTimesForPostProc.Count - 2] - branchTimesForPostProc[branchTimesForPostProc.Count - 3];
                // If the repaired interval is shorter than determineRhythm.previousFrameBeatTime,
                // the editor is paused and the inserted beat is removed again.
                if (lastCrochet < determineRhythm.previousFrameBeatTime)
                {
                    Debug.Log("Removing beat! watch out!");
                    Debug.Break();
                    branchTimes.RemoveAt(branchTimes.Count - 2);
                }
                Debug.Log("ADD beat: " + branchTimes[branchTimes.Count - 3]);

                string beatTimeListEnd = string.Empty;
                for (int i = 0; i < branchTimes.Count; i++)
                {
                    beatTimeListEnd += String.Format("{0} ", branchTimes[i]);
                }
                Debug.Log(beatTimeListEnd); //LOG
            }


            // About three beats means two were missed. Two inserts and a shift turn A, B into A,
            // A+c, A+2c, A+3c; for example, 10 and 11.5 become 10, 10.5, 11.0, 11.5 with c at 0.5.
            if (Mathf.Abs(lastCrochet - 3 * crochet) <= 3.5f * beatErrorAllowance && branchTimes.Count > 3)
            {

                branchTimes.Insert(branchTimes.Count - 2, crochet + branchTimes[branchTimes.Count - 3]);
                branchTimes.Insert(branchTimes.Count - 2, crochet + branchTimes[branchTimes.Count - 3]);
                branchTimes[branchTimes.Count - 2] = crochet + branchTimes[branchTimes.Count - 3];
                branchTimesForPostProc.Insert(branchTimesForPostProc.Count - 2, crochet + branchTimesForPostProc[branchTimesForPostProc.Count - 3]);
                branchTimesForPostProc.Insert(branchTimesForPostProc.Count - 2, crochet + branchTimesForPostProc[branchTimesForPostProc.Count - 3]);
                branchTimesForPostProc[branchTimesForPostProc.Count - 2] = crochet + branchTimesForPostProc[branchTimesForPostProc.Count - 3];
                lastCrochet = branchTimesForPostProc[branchTimesForPostProc.Count - 2] - branchTimesForPostProc[branchTimesForPostProc.Count - 3];
                if (lastCrochet < determineRhythm.previousFrameBeatTime)
                {
                    Debug.Log("Removing beat! watch out!");
                    Debug.Break();
                    branchTimes.RemoveAt(branchTimes.Count - 2);
                }

                Debug.Log("ADD 2 beats: " + branchTimes[branchTimes.Count - 3]);

                string beatTimeListEnd = string.Empty;
                for (int i = 0; i < branchTimes.Count; i++)
                {
                    beatTimeListEnd += String.Format("{0} ", branchTimes[i]);
                }
                Debug.Log(beatTimeListEnd); //LOG
            }
            #endregion
        }
    }

}
