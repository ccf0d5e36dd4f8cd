/*
 * Drives the player ball: forward speed along z, a lane index 0 to 6 mapped to fixed x positions,
 * and the reactions to boost and obstacle triggers. Arrow keys, joystick buttons 4 and 5, and
 * swipes change the lane and start MoveToLane. MoveToLane slides x over 0.2 s while FixedUpdate
 * stops writing x, and FixedUpdate snaps x to the lane once the slide ends. Boosts raise the
 * target speed, flash boostView and add a life; obstacles reset the speed and remove a life. Both
 * life changes go through short cooldowns, and physics and input act only while the controller's
 * isPlaying is true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
    public float initialVelocity;

    public float velocityStep;

    public float minVelocity;

    public float maxVelocity;

    public CanvasGroup boostView;

    public CanvasGroup obstacleView;

    public BallsGrid ballsGrid;

    private GameController gameController;

    private CameraController vcam;

    private SoundEffectsManager soundEffectsManager;

    private Rigidbody rb;

    /// <summary>
    /// Index into possiblePlayerXValues; 3 is the centre lane at x 0.
    /// </summary>
    private int lane = 3;

    private float[] possiblePlayerXValues = new float[] { -3.9f, -2.6f, -1.3f, 0.0f, 1.3f, 2.6f, 3.9f };

    [HideInInspector]
    public float currentZVelocity;

    /// <summary>
    /// The speed that currentZVelocity eases toward. Each boost adds velocityStep, and an obstacle
    /// resets it to initialVelocity.
    /// </summary>
    private float toSetVelocity;

    /// <summary>
    /// Counts boosts taken since the last obstacle hit and is passed to the camera's speed noise.
    /// </summary>
    private float velocityLevel;

    private float velocityAccelerationPerSecond;

    private bool transformXLocked;

    /// <summary>
    /// Each MoveToLane run takes the next value as its id, so only the newest run keeps moving and
    /// unlocks x.
    /// </summary>
    private int laneMoves;

    private bool shouldFadeBoost;

    private bool shouldUnfadeBoost;

    private bool shouldFadeObstacle;

    [HideInInspector]
    public bool shouldUnfadeObstacle;

    private bool canRemoveLife = true;

    private bool canGetLife = true;

    void Start()
    {
        GameObject gameControllerGameObject = GameObject.FindWithTag("GameController");
        if (gameControllerGameObject != null)
        {
            gameController = gameControllerGameObject.GetComponent<GameController>();
        }

        GameObject vcamGameObject = GameObject.FindWithTag("VCam");
        if (vcamGameObject != null)
        {
            vcam = vcamGameObject.GetComponent<CameraController>();
        }

        GameObject soundEffectsManagerGameObject = GameObject.FindWithTag("SoundEffectsManager");
        if (soundEffectsManagerGameObject != null)
        {
            soundEffectsManager = soundEffectsManagerGameObject.GetComponent<SoundEffectsManager>();
        }

        rb = GetComponent<Rigidbody>();

        currentZVelocity = initialVelocity;
        toSetVelocity = currentZVelocity;
        // Speed changes by three velocitySteps per second. For example, with velocityStep 2 one
        // boost's +2 is reached in about 1/3 s.
        velocityAccelerationPerSecond = velocityStep * 3.0f;
        transformXLocked = false;
        shouldFadeBoost = false;
        shouldUnfadeBoost = false;
        shouldFadeObstacle = false;
        shouldUnfadeObstacle = false;

        SetMaterial();
    }

    void FixedUpdate()
    {
        // While playing, only Y position is frozen, which replaces any other constraints. When not
        // playing, all constraints are lifted.
        if (gameController.isPlaying)
        {
            // Position
            rb.constraints = RigidbodyConstraints.FreezePositionY;

            // Z
            if (currentZVelocity < toSetVelocity)
            {
                // The limits are checked against the current speed, not the target, so speed can
                // pass maxVelocity or minVelocity by one step before easing stops. Inside
                // FixedUpdate, Time.deltaTime returns the fixed timestep.
                if (currentZVelocity <= maxVelocity)
                {
                    currentZVelocity += velocityAccelerationPerSecond * Time.deltaTime;
                }
            }

            if (currentZVelocity > toSetVelocity)
            {
                if (currentZVelocity >= minVelocity)
                {
                    currentZVelocity -= velocityAccelerationPerSecond * Time.deltaTime;
                }
            }

            rb.velocity = new Vector3(rb.velocity.x, rb.velocity.y, currentZVelocity);

            // X
            if (transformXLocked == false)
            {
                // Snapping to the lane centre each physics step also lands the ball exactly after
                // MoveToLane, whose last Lerp stops short of t / dur = 1.
                if (transform.position.x != possiblePlayerXValues[lane])
                {
                    this.transform.position = new Vector3(possiblePlayerXValues[lane], this.transform.position.y, this.transform.position.z);
                }
            }
            else
            {
                // While MoveToLane owns x, sideways velocity is zeroed so physics does not push
                // against the coroutine.
                rb.velocity = new Vector3(0.0f, rb.velocity.y, currentZVelocity);
            }
        }
        else
        {
            rb.constraints = RigidbodyConstraints.None;
        }
    }

    void Update()
    {
        if (gameController.isPlaying)
        {
            // Keyboard
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.JoystickButton4))
            {
                // The lane changes at once, so a second press during a move targets the next lane,
                // and the newer coroutine carries on from the current x.
                if (lane > 0)
                {
                    lane--;
                    StartCoroutine(MoveToLane(possiblePlayerXValues[lane], 0.2f));
                }
            }

            if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.JoystickButton5))
            {
                if (lane < 6)
                {
                    lane++;
                    StartCoroutine(MoveToLane(possiblePlayerXValues[lane], 0.2f));
                }
            }

            // Swipe
            DetectSwipe();
        }

        // These run even when not playing. Unfade is checked before fade, so the handoff to fading
        // starts in the same frame.
        CheckIfShouldUnfadeBoost();
        CheckIfShouldFadeBoost();

        CheckIfShouldUnfadeObstacle();
        CheckIfShouldFadeObstacle();
    }

    void DetectSwipe()
    {
        // Screen
        if (SwipeManager.swipeDirection == Swipe.Left)
        {
            if (lane > 0)
            {
                lane--;
                StartCoroutine(MoveToLane(possiblePlayerXValues[lane], 0.2f));
            }
        }

        if (SwipeManager.swipeDirection == Swipe.Right)
        {
            if (lane < 6)
            {
                lane++;
                StartCoroutine(MoveToLane(possiblePlayerXValues[lane], 0.2f));
            }
        }
    }

    /// <summary>
    /// Eases x from its current value to target over dur seconds and pushes z ahead by
    /// currentZVelocity / 5.5 over the same time; at speed 11 that is 2 units.
    /// </summary>
    IEnumerator MoveToLane(float target, float dur)
    {
        float t = 0.0f;
        float start = this.transform.position.x;
        float startZ = this.transform.position.z;
        int move = ++laneMoves;

        transformXLocked = true;

        // A newer lane change takes the ball over from this one.
        while (t < dur && move == laneMoves)
        {
            Vector3 pos = this.transform.position;
            pos.x = Mathf.Lerp(start, start + (target - start), t / dur);
            pos.z = Mathf.Lerp(startZ, startZ + (currentZVelocity / 5.5f), t / dur);
            this.transform.position = pos;

            yield return null;
            t += Time.deltaTime;
        }

        // A run that was overtaken leaves the lock to the newer one.
        if (move == laneMoves)
        {
            transformXLocked = false;
        }
    }

    void CheckIfShouldFadeBoost()
    {
        if (shouldFadeBoost)
        {
            if (boostView.alpha > 0.0f)
            {
                boostView.alpha -= 1.5f * Time.deltaTime;
            }

            if (boostView.alpha <= 0.0f)
            {
                shouldFadeBoost = false;
            }
        }
    }

    /// <summary>
    /// Raises alpha at 14 per second to 0.7 (about 0.05 s), then hands over to the fade, which
    /// lowers it at 1.5 per second (about 0.47 s).
    /// </summary>
    void CheckIfShouldUnfadeBoost()
    {
        if (shouldUnfadeBoost)
        {
            if (boostView.alpha < 0.7f)
            {
                boostView.alpha += 14.0f * Time.deltaTime;
            }

            if (boostView.alpha >= 0.7f)
            {
                shouldUnfadeBoost = false;
                shouldFadeBoost = true;
            }
        }
    }

    void CheckIfShouldFadeObstacle()
    {
        if (shouldFadeObstacle)
        {
            if (obstacleView.alpha > 0.0f)
            {
                obstacleView.alpha -= 1.5f * Time.deltaTime;
            }

            if (obstacleView.alpha <= 0.0f)
            {
                shouldFadeObstacle = false;
            }
        }
    }

    /// <summary>
    /// The same flash as the boost view, but peaking at 0.5, so the fade back to 0 takes about 0.33
    /// s.
    /// </summary>
    void CheckIfShouldUnfadeObstacle()
    {
        if (shouldUnfadeObstacle)
        {
            if (obstacleView.alpha < 0.5f)
            {
                obstacleView.alpha += 14.0f * Time.deltaTime;
            }

            if (obstacleView.alpha >= 0.5f)
            {
                shouldUnfadeObstacle = false;
                shouldFadeObstacle = true;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Obstacle hits count whether or not the game is playing, and a hit inside the life
        // cooldown still resets the speed.
        if (other.tag == "Obstacle")
        {
            toSetVelocity = initialVelocity;
            velocityLevel = 0.0f;
            vcam.StopSpeedNoise();
            StartCoroutine(removeLife());
        }

        // Every boost raises speed and flashes the view; only the life gain is limited by the 0.2
        // s cooldown.
        if (other.tag == "Boost")
        {
            if (gameController.isPlaying)
            {
                shouldUnfadeBoost = true;
                toSetVelocity += velocityStep;
                velocityLevel += 1.0f;
                vcam.StartSpeedNoise(velocityLevel);
                StartCoroutine(addLife());
                soundEffectsManager.PlayBoostSound();
            }
        }
    }

    /// <summary>
    /// Hits within 1.5 s of a counted hit are ignored; a blocked call ends at once.
    /// </summary>
    IEnumerator removeLife()
    {
        if (canRemoveLife)
        {
            gameController.removeLife();
            canRemoveLife = false;
            yield return new WaitForSeconds(1.5f);
            canRemoveLife = true;
        }
    }

    IEnumerator addLife()
    {
        if (canGetLife)
        {
            gameController.setNewLife();
            canGetLife = false;
            yield return new WaitForSeconds(0.2f);
            canGetLife = true;
        }
    }

    /// <summary>
    /// The saved "ball" choice is 1-based with a default of 1, so a stored 1 reads balls[0].
    /// </summary>
    public void SetMaterial()
    {
        Renderer rend = GetComponent<Renderer>();
        int selectedBall = PlayerPrefs.GetInt("ball", 1);
        rend.material = ballsGrid.balls[selectedBall - 1].material;
    }
}
