/*
 * Drives the ball's vertical motion so that each landing falls on a time taken from the engine's
 * branch landing times. FixedUpdate reads a game state shared through PlayerPrefs. While the state
 * is Starting, the ball eases toward the front branch until more than one landing time exists;
 * StartNewJump then sizes a parabola that spans exactly the time left until the next landing.
 * OnTriggerEnter records the branch that was hit and sets touchedBranch, which StartNewJump needs
 * before it will launch another jump; a loser box sets the lost state instead. Update places a
 * landing marker under the ball on the branch it is above.
 */
using UnityEngine;

public class BallEngineEqualspacedBranches : MonoBehaviour
{
    public NewEngineEvenspacedBranches engine;

    public float jumpHeight;
    /// <summary>
    /// Apex height above ballOffset and the matching gravity, both set in StartNewJump and read by
    /// the flight formula in FixedUpdate.
    /// </summary>
    float curJumpHeight;
    float g;
    /// <summary>
    /// Counts down from jumpTime: positive while rising, zero at the apex, negative while falling,
    /// and the jump ends at minus jumpTime.
    /// </summary>
    [HideInInspector]
    public float timer;
    float previousFramePos;

    Transform branchJumped;
    SpriteRenderer branchJumpedGlow;
    public Material branchJumpedMat;

    Transform ballFlare;
    public Transform ballJumpDownSpot;
    RaycastHit hit;
    Color ballJumpDownSpotColor;
    public LayerMask mask;

    int resetBranchIndex;
    public float resetTime;
    float notTouchedBranchTimer;

    Vector3 jumpDownPos;

    bool oldPlatform = false;
    bool firstJump = true;

    [HideInInspector]
    public float jumpTime = 1f;
    public float ballOffset = 0.4f;
    public float landingHeight = .6f;
    public float ballJumpSmoother = 0.1f;

    bool touchedBranch = true;
    public bool TouchedBranch
    {
        get
        {
            return touchedBranch;
        }
    }

    void Start()
    {
        // Each start resets the shared state, so FixedUpdate waits for landing times before the
        // first jump.
        PlayerPrefs.SetInt("GameState", (int)GameState.Starting);
        previousFramePos = transform.position.y;
        jumpDownPos = transform.position;
        ballJumpDownSpotColor = ballJumpDownSpot.renderer.material.GetColor("_TintColor");
        ballJumpDownSpotColor.a = 1;
        // LevelUp plays this child's animation.
        ballFlare = transform.FindChild("BallFlare");
    }

    void Update()
    {
        // Once the ball rises above the front branch, that branch becomes the target for the
        // marker and the landing clamp, even before any trigger fires.
        if (transform.position.y > engine.branches[0].position.y)
        {
            branchJumped = engine.branches[0].FindChild("Mesh");
            branchJumpedGlow = engine.branches[0].FindChild("Glow").GetComponent<SpriteRenderer>();
        }

        if (branchJumped)
        {
            if (transform.position.y > 0 && Physics.Raycast(transform.position, Vector3.down, out hit, 10, mask) && hit.distance < jumpHeight)
            {
                if (hit.point.y < transform.position.y)
                {
                    jumpDownPos.y = branchJumped.position.y;
                    ballJumpDownSpot.position = jumpDownPos;
                    // The marker fades with distance: a hit at 0.8 takes 0.8/8 + 0.7 = 0.8 off the
                    // mood colour's alpha, and from 2.4 onward the clamp takes off the full 1.
                    ballJumpDownSpot.renderer.material.SetColor("_TintColor", engine.controls.moodBallColorOpaque - new Color(0, 0, 0, Mathf.Clamp01(hit.distance / 8 + .7f)));
                }
                else
                {
                    // With no close hit below the ball, the marker is parked at y = -12.
                    jumpDownPos.y = -12;
                    ballJumpDownSpot.position = jumpDownPos;
                }
            }
            else
            {
                jumpDownPos.y = -12;
                ballJumpDownSpot.position = jumpDownPos;
            }
        }
        else
        {
            // The marker is also parked there before any branch is known.
            jumpDownPos.y = -12;
            ballJumpDownSpot.position = jumpDownPos;
        }
    }

    void FixedUpdate()
    {
        // "GameState" is shared through PlayerPrefs: Starting while waiting, Playing while jumping.
        if (PlayerPrefs.GetInt("GameState") == (int)GameState.Starting)
        {
            // At least two landing times are needed before launching toward the first one; until
            // then the ball eases ballJumpSmoother of the gap per step toward one unit above the
            // front branch.
            if (engine.branchTimes.Count > 1)
            {
                StartNewJump(engine.branchTimes[0]);
                PlayerPrefs.SetInt("GameState", (int)GameState.Playing);
            }
            else
            {
                Vector3 temp = transform.position;
                temp.y = Mathf.Lerp(temp.y, (engine.branches[0].position + Vector3.up).y, ballJumpSmoother);
                transform.position = temp;
            }
        }

        else if (PlayerPrefs.GetInt("GameState") == (int)GameState.Finished)
        {
            //resting properly on platform
            Vector3 temp = transform.position;
            // Same easing, toward ballOffset.
            temp.y = Mathf.Lerp(temp.y, ballOffset, ballJumpSmoother);
            transform.position = temp;
        }
        else
        {
            if (engine.gameState == GameState.Lost)
            {
                // After a loss the ball stops in place, and the landing clamp and previousFramePos
                // update below are skipped.
                return;
            }

            timer -= Time.fixedDeltaTime;
            Vector3 t = transform.position;
            // With g = 2h/T², y is ballOffset at t = T, h + ballOffset at t = 0, and ballOffset
            // again at t = -T; for example, T = 0.5 and h = 2 give g = 16 and an apex 2 units
            // above ballOffset.
            t.y = curJumpHeight - (timer * timer) * g / 2 + ballOffset;
            transform.position = t;
        }

        previousFramePos = transform.position.y;

        // After a branch is touched and the fall is a quarter of jumpTime past the apex, the ball
        // is held no lower than landingHeight above that branch's parent, so it rests on the
        // branch.
        if (touchedBranch && timer < -jumpTime / 4)
        {
            float targetHeight = landingHeight + branchJumped.parent.position.y;
            if (transform.position.y < targetHeight)
            {
                Vector3 temp = transform.position;
                temp.y = targetHeight;
                transform.position = temp;
            }
        }

    }

    public void StartNewJump(float nextLandingTime) // passed argument is next time landing should occur relative to start time
    {
        if (touchedBranch)
        {
            jumpTime = (nextLandingTime - Time.timeSinceLevelLoad) / 2; //one half of what is left between the current time and the next landing
            timer = jumpTime;
            // The first jump rises half as high as the others.
            if (firstJump)
            {
                curJumpHeight = jumpHeight / 2;
                // This gravity makes the ball fall exactly curJumpHeight over timer seconds.
                g = 2 * curJumpHeight / (timer * timer);
                firstJump = false;
            }
            else
            {
                curJumpHeight = jumpHeight;
                g = 2 * curJumpHeight / (timer * timer);
            }

            // Further StartNewJump calls are ignored until a branch trigger sets the flag again;
            // ResetTouchedBranch runs at the apex and re-enables the front branch's collider.
            touchedBranch = false;


            Invoke("ResetTouchedBranch", jumpTime);
            if (branchJumped != null)
            {
                branchJumped.renderer.material = branchJumpedMat;
                if (!engine.oldPlatform)
                {
                    branchJumpedGlow.color = new Color(0, 0, 0, 0);
                    // The bounds check keeps the level-up index in range; particles appear when
                    // the count of passed branches is two below it.
                    if (engine.currentLevel < engine.levelUpTimeIndexes.Count &&
                        engine.numOfBranchesPassed == engine.levelUpTimeIndexes[engine.currentLevel] - 2)
                    {
                        branchJumped.parent.FindChild("Particles").gameObject.SetActive(true);
                    }
                }
            }

        }
        else
        {
            // A jump request made during flight is not queued; it only sets this timer.
            notTouchedBranchTimer = 1;
        }

    }


    public void LevelUp()
    {
        // This guard stops repeated calls from restarting a flare that is already playing.
        if (!ballFlare.animation.isPlaying)
        {
            ballFlare.animation.Play();
        }
    }

    void ResetTouchedBranch()
    {
        // Re-enables the first child collider of the front branch so it can trigger again.
        engine.branches[0].GetChild(0).collider.enabled = true;
        touchedBranch = false;
    }

    void ResetGameState()
    {
        PlayerPrefs.SetInt("GameState", (int)GameState.Playing);
    }

    void OnTriggerEnter(Collider col)
    {
        // Only the first branch contact in each jump counts, and disabling that collider stops
        // repeat triggers.
        if (col.tag == "branch" && !touchedBranch)
        {
            touchedBranch = true;
            col.enabled = false;
            branchJumped = col.transform.parent.FindChild("Mesh");
            branchJumpedGlow = col.transform.parent.FindChild("Glow").GetComponent<SpriteRenderer>();
        }
        else if (col.tag == "looserBox")
        {
            // The loss is written to all three places that hold game state, so FixedUpdate, the
            // engine and the controls all see it.
            PlayerPrefs.SetInt("GameState", (int)GameState.Lost);
            engine.gameState = GameState.Lost;
            engine.controls.gameState = (int)GameState.Lost;
        }



    }
}
