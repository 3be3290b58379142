/*
 * Runs the player on a grid level. Each frame it reads keyboard, TV-remote or touch input and
 * turns it into a direction of -1, 0 or 1 per axis. It then moves the transform toward the world
 * position of grid cell (x, y). When a step ends, EnterCell decides whether to dig, consume, push,
 * teleport, use a terminal, exit, or just move on. Holding the look button stops walking and turns
 * the face toward the held direction, which can collect a neighbouring cell or, with no direction
 * held, start dropping a floppy. Face coroutines share angleX/angleY, fixedLookAround and
 * pushFaceVisible, and UpdateRotation eases toward those angles. Before Update gets past its level
 * check, level, movable and cameraController (made by AfterLevelBuild) must all be set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    [HideInInspector]
    public LevelController level;

    /// <summary>
    /// World units per second the transform moves toward its target cell, scaled by speedFactor.
    /// </summary>
    public float speed = 4;
    /// <summary>
    /// Used both as the SmoothDampAngle smoothing time in UpdateRotation and as the wait in
    /// ShowPushFace and ShowHam before the avatar is swapped.
    /// </summary>
    public float rotationDelay = 0.08f;
    /// <summary>
    /// Yaw in degrees for sideways motion: lastSideAngle = -input[0] * sideAngle, so moving right
    /// (+1) with the default gives -80.
    /// </summary>
    public float sideAngle = 80;

    [HideInInspector]
    public float speedFactor = 1f;

    /// <summary>
    /// Grid coordinates of the cell the player logically holds; GetAbsolutePosition maps them to
    /// world space, and Update slides the transform there.
    /// </summary>
    public int x;
    public int y;

    /// <summary>
    /// Current direction per axis (-1, 0 or 1), written by UpdateInput after it resolves conflicts
    /// between the axes; EnterCell always steps by this array.
    /// </summary>
    int[] input = new int[2];
    /// <summary>
    /// Shared all-zero direction that EnableInput(false) installs as inputOverride to stop walking.
    /// </summary>
    int[] inputZero = new int[]{ 0, 0 };

    /// <summary>
    /// Raw per-axis direction from the previous frame, before conflicts are resolved; UpdateInput
    /// uses it to see which axis was pressed most recently.
    /// </summary>
    int[] previousRawInput = new int[2];

    public Animator hamAnimator;
    public Transform rotationTransform;
    public SkinnedMeshRenderer hamShapes;

    public GameObject hamAwatar;
    public GameObject smileAwatar;

    public Material smileMaterial;
    public Material pushMaterial;
    public Material smileLeft;
    public Material smileRight;
    public Material smileUp;
    public Material smileDown;
    public Material smileDrop;

    [Space]
    public Renderer smileRenderer;
    public ParticleSystem leftSweat;
    public ParticleSystem rightSweat;
    public OverlayFlash infotronConsumeFlash;

    [Space]
    public AnimationCurve teleportScaleCurve;
    [Space]
    public AnimationCurve teleportMovingCurve;
    [Space]
    public AnimationCurve teleportRotationCurve;

    [Space]
    public AnimationCurve terminalScaleCurve;

    [Space]
    public AnimationCurve exitLightCurve;
    [Space]
    public AnimationCurve exitScaleCurve;

    public ScrollingTexture terminalCodeScrolling;

    public Gradient trailGradient;
    public Gradient zonkEmission;

    Transform playerTransform;

    [HideInInspector]
    public PlayerPlaceholder movable;

    [HideInInspector]
    public CameraController cameraController;

    /// <summary>
    /// When non-null, Update moves with this instead of input; PushMovable sets it to inputZero so
    /// the player does not walk on by itself during a push.
    /// </summary>
    int[] inputOverride = null;

    /// <summary>
    /// False only while a normal step plays the ham walk; EndHam ignores calls unless this is true.
    /// </summary>
    bool stopHamAnimation = true;

    /// <summary>
    /// True while the look button (or a touch double tap) is held; CanApplyMove refuses every step
    /// while it is set.
    /// </summary>
    bool canLookAround = false;

    enum FixedLookAround { None, Left, Right, Up, Down };
    /// <summary>
    /// The direction the face is currently showing; Update compares it with this frame's direction
    /// to tell a held look from a change.
    /// </summary>
    FixedLookAround fixedLookAround = FixedLookAround.None;

    int hamShapesCount;
    float angleX;
    float angleY;
    /// <summary>
    /// Last sideways yaw, kept so ShowHam and ShowPushFace still face the last horizontal direction
    /// after vertical moves.
    /// </summary>
    float lastSideAngle;

    bool killed = false;
    /// <summary>
    /// EnterCell refuses to occupy any cell before this time; it is set to the sliding finish time
    /// of a pushable that was not stable.
    /// </summary>
    float disableOccupyUntil;

    [HideInInspector]
    public bool disableMoving = false;

    [HideInInspector]
    public bool exited = false;

    [HideInInspector]
    public bool gravity = false;

    /// <summary>
    /// Time the look face was last shown; CollectByLook fires once Time.time passes lookFaceTime +
    /// delayBeforeCollectByLook while the same direction stays held.
    /// </summary>
    float lookFaceTime;
    float delayBeforeCollectByLook;

    /// <summary>
    /// 0 means no floppy drop is scheduled; otherwise it is the time after which
    /// StartDroppingFloppy may begin.
    /// </summary>
    float timeWhenDropFloppy = 0;
    /// <summary>
    /// Drop being prepared; set back to null when it is cancelled or handed to tickingFloppy at the
    /// start of its countdown.
    /// </summary>
    FloppyDrop floppyDrop = null;
    /// <summary>
    /// Set once a drop starts, so that only one drop happens per look session; cleared when look
    /// mode ends.
    /// </summary>
    bool disableFloppyDrop = false;
    /// <summary>
    /// Last floppy whose countdown started; AbandonOtherCells leaves a dropped floppy in its cell
    /// instead of an empty cell.
    /// </summary>
    FloppyDrop tickingFloppy = null;

    public AudioSource leftAudio;
    public AudioSource rightAudio;
    public AudioSource topAudio;
    public AudioSource bottomAudio;
    public AudioSource ambientAudio;

    /// <summary>
    /// Parallel to spatialAudioTransforms: an index found by GetNearestPosition on the transforms
    /// selects the matching source.
    /// </summary>
    AudioSource[] spatialAudioSources;
    Transform[] spatialAudioTransforms;

    public GameObject soundObject;

    /// <summary>
    /// Falling rock or enemy found in the cell just entered under the level's freeze flags; Update
    /// checks it every frame until the player comes within one grid spacing.
    /// </summary>
    Movable freezedKiller = null;

    /// <summary>
    /// Incremented on every push, so that a finishing push hides the push face only if no newer
    /// push has begun.
    /// </summary>
    int pushRockSeq = 0;
    double lastPushTime = 0;

    /// <summary>
    /// Screen position and time of the previous touch start, used to detect a double tap.
    /// </summary>
    Vector2 touchOrigin;
    float touchOriginTime;
    /// <summary>
    /// True while look mode was switched on by a double tap; keyboard Jump state stops overriding
    /// canLookAround until Jump is actually pressed.
    /// </summary>
    bool spaceKeyOverrideByTouch = false;
    /// <summary>
    /// Set when TV look mode ends; all directions are suppressed until every touch is lifted.
    /// </summary>
    bool waitForUntouch = false;

    /// <summary>
    /// Up to three normalized touch points; the swipe direction is measured from the oldest one.
    /// </summary>
    List<Vector2> touchTrail = new List<Vector2>();

    bool pushFaceVisible = false;

    void Awake()
    {
        // The order of these four sources defines the indices shared with spatialAudioTransforms.
        spatialAudioSources = new AudioSource[] {
            leftAudio, rightAudio, topAudio, bottomAudio
        };
        spatialAudioTransforms = new Transform[spatialAudioSources.Length];
        for (int i = 0; i < spatialAudioTransforms.Length; i++)
            spatialAudioTransforms[i] = spatialAudioSources[i].gameObject.transform;

        playerTransform = transform;
        // Cached so EndHam can zero every blend shape.
        hamShapesCount = hamShapes.sharedMesh.blendShapeCount;
    }

    void Start()
    {
        HideSweat();

        // Ham and push faces start out turned sideways by sideAngle.
        lastSideAngle = sideAngle;

        GetComponentInChildren<Breathing>().SetActive(true);

        // Ambient sound plays only when effects are audible and music is muted.
        if (GameController.sfxVolume > 0 && GameController.musicVolume == 0)
            ambientAudio.Play();

        // The hint shows after five seconds if the player is standing on the hint cell by then.
        if (level.hasHint)
            StartCoroutine(StartupHint());
    }

    float currentAngleVelocityX;
    float currentAngleVelocityY;

    bool collectingByLook = false;

    void Update()
    {
        // Nothing happens while the game is paused.
        if (Time.timeScale == 0)
            return;

        if (!level)
            return;

        UpdateInput();

        if (!disableMoving)
        {
            Vector3 absPosition = GetAbsolutePosition();
            Vector3 currentPosition = playerTransform.position;

            // During a push the zero override wins, so the player stops at the grid position
            // instead of walking on.
            var movement = inputOverride ?? input;

            // With gravity, an open cell below cancels look mode so the player can fall.
            if (gravity && canLookAround && y > 0 && level[x, y - 1].CanBeOccupied(false, false))
            {
                canLookAround = false;
            }

            cameraController.SetZoomed(canLookAround);

            // Look mode takes effect only once the transform has reached its grid position, so a
            // step in progress always finishes first.
            if (canLookAround && absPosition == currentPosition)
            {
                var newLookAround = GetLookAround(movement);

                if (fixedLookAround == newLookAround)
                {
                    // Holding the same direction long enough tries to collect the neighbouring
                    // cell by looking at it.
                    if (newLookAround != FixedLookAround.None && 
                        lookFaceTime < Time.time - delayBeforeCollectByLook)
                    {
                        CollectByLook(movement);
                    }

                    // Standing in look mode with no direction and at least one floppy consumed:
                    // the first frame schedules a drop 1 second ahead, and a later frame starts
                    // it, once.
                    if (newLookAround == FixedLookAround.None && !disableFloppyDrop && level.floppiesConsumed > 0)
                    {
                        if (timeWhenDropFloppy == 0)
                        {
                            timeWhenDropFloppy = Time.time + 1f;
                        }
                        else if (Time.time > timeWhenDropFloppy)
                        {
                            if (floppyDrop == null)
                            {
                                StartCoroutine(StartDroppingFloppy());
                            }
                        }
                    }
                }
                else
                {
                    // The direction changed: release shows the smile, and a new direction shows
                    // the matching look face.
                    if (newLookAround == FixedLookAround.None)
                    {
                        StartCoroutine(
                            ShowSmile()
                        );
                    }
                    else
                    {
                        StartCoroutine(ShowLookFace());
                    }
                }

                // Any look direction cancels a pending floppy drop and its timer.
                if (newLookAround != FixedLookAround.None)
                {
                    CancelDroppingFloppy();
                }
            }
            else
            {
                // Leaving look mode restores the smile at once and resets the floppy-drop state so
                // a new session can drop again.
                if (fixedLookAround != FixedLookAround.None)
                {
                    StartCoroutine(
                        ShowSmile(instant: true)
                    );
                }

                if (floppyDrop != null)
                    CancelDroppingFloppy();
                timeWhenDropFloppy = 0;
                disableFloppyDrop = false;

                // A new step starts only when the player rests exactly on the grid position.
                if (absPosition == currentPosition && CanApplyMove(movement))
                {
                    AbandonOtherCells();
                    EnterCell(ref currentPosition);
                }

                // EnterCell may have changed x/y, so the target is read again.
                absPosition = GetAbsolutePosition();

                // Each axis (0 = x, 1 = y) moves toward the target, and a sign flip means it
                // overshot. Example: target 2, position 1.95, step 0.1 gives 2.05, so the sign
                // goes from +1 to -1 and the step is done. If the direction is still held and the
                // next move is allowed, EnterCell chains the next step and keeps the overshoot for
                // smooth motion. Otherwise, or under gravity, the position snaps to the target.
                for (int a = 0; a < 2; a++)
                {
                    if (absPosition[a] != currentPosition[a])
                    {
                        float s = Mathf.Sign(absPosition[a] - currentPosition[a]);
                        currentPosition[a] += s * speedFactor * speed * Time.deltaTime;
                        var s2 = Mathf.Sign(absPosition[a] - currentPosition[a]);
                        if (s2 != s)
                        {
                            stopHamAnimation = true;
                            AbandonOtherCells();
                            if (movement[a] == 0 || gravity || !CanApplyMove(movement))
                                currentPosition[a] = absPosition[a];
                            else
                                EnterCell(ref currentPosition);
                        }
                    }
                }
            }

            playerTransform.position = currentPosition;

            // A frozen killer within one grid spacing acts now: an enemy runs its own collision
            // check, and anything else kills the player in the current cell.
            if (freezedKiller != null && freezedKiller.gameObject && Vector3.Distance(freezedKiller.gameObject.transform.position, currentPosition) < level.gridSpacing)
            {
                if (freezedKiller is Enemy)
                {
                    (freezedKiller as Enemy).CheckCollision();
                }
                else
                {
                    Kill(level[x, y]);
                }
            }
        }

        // Camera and face rotation keep updating even when movement is disabled, for example
        // during the exit animation.
        cameraController.Update();
        UpdateRotation();
    }

    public Vector3 GetAbsolutePosition()
    {
        return level.GetAbsolutePosition(x, y);
    }

    /// <summary>
    /// Decides whether a step in the given direction may start; it does not change any state.
    /// </summary>
    bool CanApplyMove(int[] input)
    {
        // Look mode and a collect in progress block every step.
        if (collectingByLook || canLookAround)
            return false;

        // With gravity, a step into ground (digging) or an open cell below (falling) is allowed
        // even with no direction held. The target cell is bounds-checked only in this branch.
        if (gravity)
        {
            var xx = x + input[0];
            var yy = y + input[1];

            if (xx >= 0 && yy >= 0 &&  xx < level.width && yy < level.height && level[xx, yy].isGround)
                return true;

            if (y > 0 && level[x, y - 1].CanBeOccupied(false, false))
                return true;
        }

        // Without gravity, no direction means no step.
        if (input[0] == 0 && input[1] == 0)
            return false;

        var nx = x + input[0];
        var ny = y + input[1];

        if (nx < 0 || ny < 0 || nx >= level.width || ny >= level.height)
            return false;

        Cell cell = level[nx, ny];

        if (cell.isEmpty)
            return true;

        if (cell.isGround)
            return true;

        if (cell is Teleport && (cell as Teleport).CanApplyMove(input))
            return true;

        if (cell is Terminal && (cell as Terminal).CanApplyMove())
            return true;

        // Exit cells always accept the step; EnterExit then decides between winning and the
        // locked-door animation.
        if (cell.gadget == Gadget.Exit)
            return true;

        return false;
    }

    /// <summary>
    /// Performs a step into the cell at (x, y) + input, or reacts to what blocks it. Callers check
    /// CanApplyMove first. When the player does not move, currentPosition is snapped back to the
    /// grid, except for teleports.
    /// </summary>
    void EnterCell(ref Vector3 currentPosition)
    {
        // Each step clears any previous frozen killer.
        freezedKiller = null;

        var nx = x + input[0];
        var ny = y + input[1];

        Cell newCell = level[nx, ny];

        // With gravity, falling into an open cell below wins over a sideways step into a cell that
        // is not ground, and no animation or other handling runs.
        if (gravity && y > 0 && !newCell.isGround)
        {
            Cell under = level[x, y - 1];
            if (under.CanBeOccupied(false, false))
            {
                x = under.x;
                y = under.y;
                under.Occupy(movable);
                return;
            }
        }

        // Teleport clears this flag, since PerformTeleport controls the position itself.
        bool resetPosition = true;

        IPushable pushable = newCell.movable as IPushable;
        IConsumable consumable = newCell.movable as IConsumable;

        Teleport teleport = newCell as Teleport;
        Terminal terminal = newCell as Terminal;

        // Rocks count as frozen killers only while unstable (falling or sliding); enemies always
        // count.
        if (level.freezeZonks && newCell.movable is Rock && !newCell.movable.IsStable())
        {
            freezedKiller = newCell.movable;
        }

        if (level.freezeEnemies && newCell.movable is Enemy)
        {
            freezedKiller = newCell.movable;
        }

        stopHamAnimation = false;
        bool occupy = true;

        // Digging can kill the player (Kill sets killed); a dead player does not occupy the cell.
        if (newCell.isGround)
        {
            newCell.Dig(input, 0f, false);
            if (killed)
                occupy = false;
        }

        if (Time.time < disableOccupyUntil)
        {
            stopHamAnimation = true;
            occupy = false;
        }

        // A consumable is eaten and entered only when stable or already consumed; otherwise it
        // blocks the step.
        if (consumable != null)
        {
            if (consumable.IsStableOrConsumed())
            {
                consumable.Consume();
            }
            else
            {
                occupy = false;
                stopHamAnimation = true;
            }
        }

        // An explosion that is producing gems blocks the step.
        if (newCell.movable is Explosion && (newCell.movable as Explosion).isGem)
        {
            occupy = false;
            stopHamAnimation = true;
        }

        // Pushing is skipped when the target holds a frozen killer. A stable object is pushed
        // sideways, or along either axis if it implements IPushableAllAxis. An unstable one blocks
        // occupation until its slide ends.
        if (pushable != null && freezedKiller == null)
        {
            stopHamAnimation = true;
            occupy = false;

            bool stable = (pushable as Movable).IsStable();
            if (stable)
            {
                if (newCell.y == y || pushable is IPushableAllAxis)
                    StartCoroutine(PushMovable(newCell));
            }

            if (!stable)
            {
                disableOccupyUntil = (pushable as Movable).slidingFinishTime;
            }
        }

        // Entering a teleport hands control to the teleport coroutine unless the player already
        // died.
        if (teleport != null)
        {
            resetPosition = false;
            stopHamAnimation = true;
            occupy = false;
            
            if (!killed)
                StartCoroutine(teleport.PerformTeleport(input));
        }

        if (terminal != null)
        {
            stopHamAnimation = true;
            occupy = false;
            terminal.Interact();
        }

        if (newCell.gadget == Gadget.Exit)
        {
            stopHamAnimation = true;
            occupy = false;
            StartCoroutine(EnterExit(newCell));
        }

        // Only here does the player take the cell; the hint check runs after every real move.
        if (occupy)
        {
            x = newCell.x;
            y = newCell.y;
            newCell.Occupy(movable);

            if (level.hasHint)
                TryShowHint();
        }
        else if (resetPosition)
        {
            currentPosition = GetAbsolutePosition();
        }

        // The walk animation and sideways yaw play only for a real move or a fall into dug ground.
        if (!stopHamAnimation)
        {
            if (input[0] != 0)
                lastSideAngle = -input[0] * sideAngle;

            if (!killed)
                StartCoroutine(ShowHam());
        }
    }

    /// <summary>
    /// Pushes the movable in cell one cell further in the same direction. It waits briefly and
    /// keeps waiting while the target stays blocked and the same direction is held. If the
    /// direction changes, it gives up. When it succeeds, it moves the player into cell and drags
    /// the object one grid spacing ahead each frame while Update moves the player.
    /// </summary>
    IEnumerator PushMovable(Cell cell)
    {
        pushRockSeq++;

        // Direction of the push is the offset from the player to the pushed cell, e.g. (1, 0) when
        // pushing right.
        int directionX = cell.x - x;
        int directionY = cell.y - y;

        // The push always starts from the exact grid position.
        playerTransform.position = GetAbsolutePosition();

        if (input[0] != 0)
            lastSideAngle = -input[0] * sideAngle;

        StartCoroutine(ShowPushFace());

        // The direction at push start, compared later to detect when the player turns away.
        int input_0 = input[0];
        int input_1 = input[1];

        EnableInput(false);

        bool interrupted = false;

        Movable pushed = cell.movable as IPushable as Movable;

        // More than 0.1 s since the last push ended means this is a fresh push rather than a
        // chained one; only then does the object shake first.
        bool pushedLongTimeAgo = Time.time - lastPushTime > 0.1f;

        if (pushed != null && pushed.IsStable() && pushedLongTimeAgo)
        {
            pushed.ShakeBeforePush();
        }

        // A change of direction during the initial wait marks the push as interrupted.
        yield return WaitBeforeRockPush(() => {
            interrupted = true;
        });

        bool makeSound = true;

        // Each frame checks that the cell beyond is free and that the object is still there and
        // stable. While it is blocked and the direction is held, the loop waits; if the direction
        // changes, it gives up. The push sound plays once: when the push can go ahead, or for a
        // fresh push even if it is blocked.
        while (true) 
        {
            bool shouldInterrupt = false;

            if (!level[cell.x + directionX, cell.y + directionY].CanBeOccupied(false, false))
                shouldInterrupt = true;

            pushed = cell.movable as IPushable as Movable;

            if (pushed == null)
            {
                interrupted = true;
                break;
            }

            if (!pushed.IsStable())
            {
                shouldInterrupt = true;
            }

            if (makeSound && !interrupted)
            {
                if (!shouldInterrupt || pushedLongTimeAgo)
                {
                    Utils.PlayOneShot(
                        GetNearestAudio(pushed.gameObject),
                        level.prefabs.zonkPush
                    );
                }
                makeSound = false;
            }

            if (shouldInterrupt)
            {
                if (input_0 == input[0] && input_1 == input[1])
                {
                    yield return null;
                }
                else
                {
                    interrupted = true;
                    break;
                }
            }
            else
                break;
        }

        if (pushed != null)
            pushed.RemoveShaker();

        // A push that was given up restores the smile and walking.
        if (interrupted)
        {
            StartCoroutine(HidePushFace());
            EnableInput(true);
            yield break;
        }

        // The start position is kept for the rotation fraction below.
        Vector3 playerPositionBefore = GetAbsolutePosition();

        // The player takes the pushed cell first, and the object is then placed into the cell
        // beyond.
        x = cell.x;
        y = cell.y;
        cell.Occupy(movable);

        EnableInput(false);

        level[x + directionX, y + directionY].Occupy(pushed);

        GetNearestAudio(pushed.gameObject).PlayOneShot(level.prefabs.zonkRoll);

        // Update keeps moving the player transform (the zero override makes it stop at the
        // target). The object stays one grid spacing ahead, and IRotateOnPush objects turn by the
        // fraction of the x distance covered.
        while (GetAbsolutePosition() != playerTransform.position)
        {
            var p = pushed.gameObject.transform.position;
            pushed.gameObject.transform.position = new Vector3(
                playerTransform.position.x + level.gridSpacing * directionX,
                playerTransform.position.y + level.gridSpacing * directionY,
                p.z);

            if (pushed is IRotateOnPush)
            {
                float l = Mathf.InverseLerp(playerPositionBefore.x, GetAbsolutePosition().x, playerTransform.position.x);
                pushed.gameObject.transform.localRotation = Utils.Slerp360(directionX, l);
            }

            yield return null;
        }
        {
            var p2 = pushed.gameObject.transform.position;
            pushed.gameObject.transform.position = new Vector3(
                GetAbsolutePosition().x + level.gridSpacing * directionX,
                GetAbsolutePosition().y + level.gridSpacing * directionY,
                p2.z);
        }

        pushed.gameObject.transform.localRotation = Quaternion.identity;

        // Walking is re-enabled without EnableInput, and any speed change is reset.
        inputOverride = null;
        speedFactor = 1f;

        pushed.TryFall();

        lastPushTime = Time.time;

        // With the direction still held, a 0.4 s cooldown follows; the face is hidden only if no
        // newer push started meanwhile.
        int prevPushRockSeq = pushRockSeq;

        if (input_0 == input[0] && input_1 == input[1])
            yield return new WaitForSeconds(0.4f); // cool down (required when interrupt)
        else
            yield return null;

        if (prevPushRockSeq == pushRockSeq)
        {
            StartCoroutine(HidePushFace());
        }
    }

    /// <summary>
    /// Waits 0.2 s after a recent push (within 0.1 s) and 0.25 s otherwise. It calls interruption
    /// and stops early if the direction changes.
    /// </summary>
    IEnumerator WaitBeforeRockPush(System.Action interruption)
    {
        var timeStart = Time.time;
        int input_0 = input[0];
        int input_1 = input[1];

        float waitFor = (Time.time - lastPushTime < 0.1f) ? 0.2f : 0.25f;

        while (Time.time - timeStart < waitFor)
        {
            if (input_0 != input[0] || input_1 != input[1])
            {
                interruption();
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Releases every cell the player's movable still holds besides its current one, e.g. the cell
    /// left behind by a chained step. The loop runs over a copy, so changes to occupiedCells during
    /// it do not disturb it.
    /// </summary>
    void AbandonOtherCells()
    {
        Cell current = level[x, y];
        var occupiedCells = movable.occupiedCells.ToArray();

        for (int i = 0; i < occupiedCells.Length; i++)
        {
            if (occupiedCells[i] != current && occupiedCells[i].movable == movable)
            {
                // The cell where the ticking floppy was started gets a dropped floppy object, with
                // its reveal model, instead of just being abandoned.
                if (tickingFloppy && tickingFloppy.ticking && occupiedCells[i] == tickingFloppy.cell)
                {
                    tickingFloppy.cell.Occupy(new FloppyDropped(level));
                    tickingFloppy.cell.movable.gameObject = Instantiate(level.prefabs.floppyReveal, level.transform);
                    tickingFloppy.cell.isEmpty = false;
                    tickingFloppy.cell.isDestructible = true;
                    tickingFloppy.cell.AlignToGrid();
                }
                else {
                    occupiedCells[i].Abandon(movable);
                }
            }
        }
    }

    /// <summary>
    /// Converts pixels to fractions of the screen per axis; the touch thresholds below (0.03 to
    /// 0.5) use these units.
    /// </summary>
    Vector2 ScreenToNormal(Vector2 v)
    {
        return new Vector2( v.x / Screen.width, v.y / Screen.height );
    }

    /// <summary>
    /// Builds input for this frame from keyboard, TV remote and touch. The early returns at a
    /// multi-touch end and at a large touch jump leave input as it was last frame.
    /// </summary>
    void UpdateInput()
    {
        // These locals hide the grid-coordinate fields for the rest of the method.
        int x = 0;
        int y = 0;

        var lastCanLookAround = canLookAround;

        float h = Input.GetAxisRaw("Horizontal");
        float v = Input.GetAxisRaw("Vertical");

        // Only the stronger keyboard axis is kept, and a tie keeps vertical; CompareTo turns the
        // value into -1, 0 or 1.
        if (Mathf.Abs(h) > Mathf.Abs(v))
        {
            v = 0;
        }
        else
        {
            h = 0;
        }

        x = h.CompareTo(0);
        y = v.CompareTo(0);

        bool spaceKeyDown = Input.GetButton("Jump");

        // A real Jump press takes look control back from touch.
        if (spaceKeyOverrideByTouch && spaceKeyDown)
            spaceKeyOverrideByTouch = false;

        if (!spaceKeyOverrideByTouch)
            canLookAround = spaceKeyDown;

        // On TV, look mode follows the remote button alone; releasing it sets waitForUntouch.
        if (level.isTV)
        {
            canLookAround = Input.GetKey(KeyCode.JoystickButton14); // TV remote control
            
            if (!canLookAround && lastCanLookAround)
            {
                waitForUntouch = true;
            }
        }

        if (level.isMobile && !level.isTV)
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.touches[0];

                // The frame is skipped when the first touch ends while others remain.
                if (touch.phase == TouchPhase.Ended && Input.touchCount > 1)
                    return;

                // A new touch within 0.25 s and 0.1 screen units of the previous touch start
                // counts as a double tap and turns on look mode.
                if (touch.phase == TouchPhase.Began)
                {
                    var touchOriginNormal = ScreenToNormal(touch.position);
                    var moveFromOrigin = Vector2.Distance(ScreenToNormal(touchOrigin), touchOriginNormal);
                    var passedTime = Time.time - touchOriginTime;

                    if (passedTime < 0.25f && moveFromOrigin < 0.1f)
                    {
                        spaceKeyOverrideByTouch = true;
                        canLookAround = true;
                    }

                    touchOrigin = touch.position;
                    touchOriginTime = Time.time;

                    touchTrail.Clear();
                    touchTrail.Add(touchOriginNormal);
                }
                else
                {
                    if (touchTrail.Count > 0)
                    {
                        var touchPositionNormal = ScreenToNormal(touch.position);

                        // Lifting the finger ends look mode only if touch started it.
                        if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
                        {
                            if (spaceKeyOverrideByTouch)
                                canLookAround = false;
                        }

                        // A trail point is added after 0.04 units of movement, and only the last
                        // three are kept. A jump of more than 0.5 units restarts the trail and
                        // gives no direction this frame.
                        if (touch.phase == TouchPhase.Moved)
                        {
                            var currentTrail = touchTrail[touchTrail.Count - 1];
                            var currentTrailDistance = Vector2.Distance(currentTrail, touchPositionNormal);

                            if (currentTrailDistance > 0.04f)
                            {
                                touchTrail.Add(touchPositionNormal);
                                if (touchTrail.Count > 3)
                                    touchTrail.RemoveAt(0);
                            }

                            if (currentTrailDistance > 0.5f)
                            {
                                touchTrail.Clear();
                                touchTrail.Add(touchPositionNormal);
                                return;
                            }
                        }

                        // Direction runs from the oldest trail point to the finger, with a dead
                        // zone of 0.05 in look mode and 0.03 otherwise, along the dominant axis
                        // only.
                        if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                        {
                            var diff = touchPositionNormal - touchTrail[0];
                            var diffDistance = Vector2.Distance(touchTrail[0], touchPositionNormal);

                            if (canLookAround)
                            {
                                if (diffDistance < 0.05f)
                                    diff = Vector2.zero;
                            }
                            else
                            {
                                if (diffDistance < 0.03f)
                                    diff = Vector2.zero;
                            }

                            if (Mathf.Abs(diff.x) > Mathf.Abs(diff.y))
                            {
                                x = diff.x.CompareTo(0);
                            }
                            else
                            {
                                y = diff.y.CompareTo(0);
                            }
                        }
                    }
                }
            }
        }

        if (waitForUntouch)
        {
            if (Input.touchCount == 0)
            {
                waitForUntouch = false;
            }
            else
            {
                x = 0;
                y = 0;
            }
        }

        // On TV in look mode, a touch that stays within 0.1 units of its start gives no direction.
        if (canLookAround && level.isTV && Input.touchCount > 0)
        {
            Touch touch = Input.touches[0];

            if (touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved)
            {
                var moveFromOrigin = Vector2.Distance(ScreenToNormal(touchOrigin), ScreenToNormal(touch.position));

                if (level.isTV && moveFromOrigin < 0.1f) // for Ouya
                {
                    x = 0;
                    y = 0;
                }
            }
        }

        int inputX = x;
        int inputY = y;

        // When both axes are set, the newly pressed one wins. If x was 0 last frame, y is dropped;
        // if y was 0, x is dropped. If both were already set, the axes that input already used are
        // kept.
        if (inputX != 0 && inputY != 0)
        {
            if (previousRawInput[0] == 0 || previousRawInput[1] == 0)
            {
                if (previousRawInput[0] == 0)
                    inputY = 0;
                else
                    inputX = 0;
            }
            else
            {
                if (input[0] == 0)
                    inputX = 0;
                if (input[1] == 0)
                    inputY = 0;
            }
        }

        input[0] = inputX;
        input[1] = inputY;

        // The raw values are stored before the conflict check so the next frame can see which axis
        // is new.
        previousRawInput[0] = x;
        previousRawInput[1] = y;
    }

    public void AfterLevelBuild()
    {
        cameraController = new CameraController(level);
    }

    /// <summary>
    /// Ends the ham animation only when no walk is in progress: it disables the animator, zeros all
    /// blend shapes and shows the smile unless the push face is up.
    /// </summary>
    public void EndHam()
    {
        if (stopHamAnimation)
        {
            hamAnimator.enabled = false;
            for (int a = 0; a < hamShapesCount; a++)
                hamShapes.SetBlendShapeWeight(a, 0);
            if (!pushFaceVisible)
                StartCoroutine(ShowSmile(instant: true));
        }
    }

    /// <summary>
    /// Resets the look angles and look state immediately, then swaps in the smile avatar with
    /// material (the default smile if null) one frame later, or in the same frame if instant.
    /// </summary>
    public IEnumerator ShowSmile(bool instant = false, Material material = null)
    {
        if (material == null)
            material = smileMaterial;

        angleX = 0;
        angleY = 0;
        fixedLookAround = FixedLookAround.None;

        HideSweat();

        if (!instant)
            yield return null;

        smileRenderer.material = material;

        pushFaceVisible = false;

        hamAwatar.SetActive(false);
        smileAwatar.SetActive(true);
    }

    /// <summary>
    /// Faces the last sideways direction and shows the push face after rotationDelay. Another face
    /// coroutine clearing pushFaceVisible in the meantime cancels it.
    /// </summary>
    IEnumerator ShowPushFace()
    {
        angleX = 0;
        angleY = lastSideAngle;
        pushFaceVisible = true;

        yield return new WaitForSeconds(rotationDelay);

        if (!pushFaceVisible)
            yield break;

        smileRenderer.material = pushMaterial;

        // Sweat follows the sign of the yaw: pushing right gives lastSideAngle -80, so the left
        // particles play.
        if (angleY < 0)
            leftSweat.Play();
        if (angleY > 0)
            rightSweat.Play();

        hamAwatar.SetActive(false);
        smileAwatar.SetActive(true);
    }

    IEnumerator HidePushFace()
    {
        if (pushFaceVisible)
            yield return ShowSmile();
    }

    /// <summary>
    /// Mirrors ShowPushFace: it claims the face by clearing pushFaceVisible and yields to any push
    /// face started during the delay.
    /// </summary>
    IEnumerator ShowHam()
    {
        angleX = 0;
        angleY = lastSideAngle;
        pushFaceVisible = false;

        HideSweat();

        yield return new WaitForSeconds(rotationDelay);

        if (pushFaceVisible)
            yield break;

        hamAnimator.enabled = true;

        smileAwatar.SetActive(false);
        hamAwatar.SetActive(true);
    }

    /// <summary>
    /// Tilts the face 30 degrees toward the held direction, e.g. up (input[1] = 1) gives angleX 30,
    /// and picks the matching look material on the next frame.
    /// </summary>
    public IEnumerator ShowLookFace()
    {
        lookFaceTime = Time.time;
        fixedLookAround = GetLookAround(input);
        angleY = 30 * -input[0];
        angleX = 30 * input[1];

        if (input[0] != 0)
            lastSideAngle = -input[0] * sideAngle;

        HideSweat();

        yield return null;

        if (fixedLookAround == FixedLookAround.Left)
            smileRenderer.material = smileLeft;
        if (fixedLookAround == FixedLookAround.Right)
            smileRenderer.material = smileRight;
        if (fixedLookAround == FixedLookAround.Up)
            smileRenderer.material = smileUp;
        if (fixedLookAround == FixedLookAround.Down)
            smileRenderer.material = smileDown;

        pushFaceVisible = false;

        hamAwatar.SetActive(false);
        smileAwatar.SetActive(true);
    }

    /// <summary>
    /// Takes effect only once: it returns false if the player is already dead or has exited, so
    /// later hits cause no second explosion.
    /// </summary>
    public bool Kill(Cell cell, bool produceGems = false)
    {
        if (killed || exited)
            return false;

        killed = true;

        CancelDroppingFloppy();

        level.Explode(cell, produceGems);
        level.GameOver();

        return true;
    }

    /// <summary>
    /// Eases the look angles toward angleX/angleY; a NaN yaw is reset to 0 along with its velocity.
    /// </summary>
    void UpdateRotation()
    {
        Vector3 localEulerAngles = rotationTransform.localEulerAngles;

        localEulerAngles.x = Mathf.SmoothDampAngle(localEulerAngles.x, angleX, ref currentAngleVelocityX, rotationDelay);
        localEulerAngles.y = Mathf.SmoothDampAngle(localEulerAngles.y, angleY, ref currentAngleVelocityY, rotationDelay);

        if (float.IsNaN(localEulerAngles.y))
        {
            localEulerAngles.y = 0;
            currentAngleVelocityY = 0;
        }

        rotationTransform.localEulerAngles = localEulerAngles;
    }

    public void EnableInput(bool enable)
    {
        if (enable)
            inputOverride = null;
        else
            inputOverride = inputZero;
    }

    /// <summary>
    /// Horizontal wins over vertical when both are set.
    /// </summary>
    FixedLookAround GetLookAround(int[] input)
    {
        if (input[0] < 0)
            return FixedLookAround.Left;
        if (input[0] > 0)
            return FixedLookAround.Right;
        if (input[1] > 0)
            return FixedLookAround.Up;
        if (input[1] < 0)
            return FixedLookAround.Down;

        return FixedLookAround.None;
    }

    /// <summary>
    /// The collectingByLook flag blocks overlapping collects until the cell's coroutine calls back
    /// to clear it.
    /// </summary>
    public bool CollectByLook(int[] input = null)
    {
        if (collectingByLook)
            return false;

        Cell cell = GetCollectedCellByLook(input);

        if (cell == null)
            return false;

        if (cell.CanCollectByLook())
        {
            collectingByLook = true;
            StartCoroutine(cell.CollectByLook(() => collectingByLook = false));
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the neighbouring cell in the look direction, or null outside look mode or with no
    /// direction; with no array passed, the current input is used.
    /// </summary>
    public Cell GetCollectedCellByLook(int[] input = null)
    {
        if (!canLookAround || fixedLookAround == FixedLookAround.None)
            return null;

        if (input == null)
            input = this.input;

        if (input[0] == 0 && input[1] == 0)
            return null;

        return level[x + input[0], y + input[1]];
    }

    void HideSweat()
    {
        leftSweat.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        rightSweat.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }

    /// <summary>
    /// If the level can be exited, it runs the exit animation once. Otherwise it plays the
    /// locked-door sound and animation, and stepping in again is ignored while that animator is
    /// enabled, for about a second.
    /// </summary>
    IEnumerator EnterExit(Cell cell)
    {
        if (level.canExit)
        {
            if (!exited)
            {
                cell.isDestructible = false;

                yield return AnimateExit(cell);
            }
        }
        else
        {
            Animator anim = cell.gameObject.GetComponentInChildren<Animator>();
            if (!anim.enabled)
            {
                Utils.PlayOneShot(GetNearestAudio(cell.gameObject), 0.5f,
                    level.prefabs.lockedDoorClip);

                anim.enabled = true;
                anim.Rebind();

                yield return new WaitForSeconds(1f);
                anim.enabled = false;
            }
        }
    }

    /// <summary>
    /// Sets disableMoving and exited first, so Kill now returns false and Update stops moving the
    /// player. It starts the effects and fades the music, then shrinks, spins and shifts the player
    /// envelope toward the exit before calling WinGame.
    /// </summary>
    IEnumerator AnimateExit(Cell cell)
    {
        disableMoving = true;
        exited = true;

        yield return null;

        Transform scaleTransform = GameObject.FindGameObjectWithTag("PlayerEnvelope").transform;

        var pos = GetAbsolutePosition();
        var exitParticles = Instantiate(level.prefabs.exitEvaporate, pos, Quaternion.identity, level.transform);
        Destroy(exitParticles, 3f);

        var fireworks = Instantiate(level.prefabs.fireworks);
        fireworks.GetComponentInChildren<Fireworks>().level = level;
        Destroy(fireworks, 10f);

        MusicSingleton.Instance.musicFader.targetVolume = 0;
        StartCoroutine(MusicSingleton.Instance.musicFader.Fade(1f));

        float angle = 0;
        Vector2 dir = Vector2.zero;

        // Angle and offset depend on which side the exit lies, e.g. an exit to the right gives 270
        // degrees and direction (1, 0).
        if (cell.x == x)
        {
            if (cell.y < y)
            {
                angle = 180; 
                dir = new Vector2(0, -1);
            }
            if (cell.y > y)
            {
                angle = 0;
                dir = new Vector2(0, 1);
            }
        }

        if (cell.y == y)
        {
            if (cell.x < x)
            {
                angle = 90;
                dir = new Vector2(-1, 0);
            }
            if (cell.x > x)
            {
                angle = 270;
                dir = new Vector2(1, 0);
            }
        }

        Utils.PlayOneShot(topAudio, 0.8f, level.prefabs.flourishClip);

        exitParticles.transform.localEulerAngles = new Vector3(0, 0, angle);

        // The animation lasts until the last key of the scale curve.
        float duration = exitScaleCurve.keys[exitScaleCurve.keys.Length - 1].time;
        {
            float t = 0;

            while (t < duration)
            {
                float scale = exitScaleCurve.Evaluate(t);

                scaleTransform.localScale = Vector3.one * scale;
                scaleTransform.localRotation = Utils.Slerp360(-1, 1 - scale, 0.75f, 0.15f, 1);
                // The offset grows toward the exit as the scale shrinks, up to 0.4 at scale 0.
                scaleTransform.localPosition = dir * ((1 - scale) * 0.4f);

                yield return null;

                t += Time.deltaTime;
            }
        }

        level.WinGame();
    }

    /// <summary>
    /// Spawns the floppy at the player's cell, shows the drop face for about a second, then starts
    /// its countdown on the cell captured at the start. After each wait it stops if
    /// CancelDroppingFloppy has cleared floppyDrop.
    /// </summary>
    IEnumerator StartDroppingFloppy()
    {
        if (floppyDrop != null)
            yield break;

        var cell = level[x, y];

        this.floppyDrop = Instantiate(level.prefabs.floppyDrop, GetAbsolutePosition(), Quaternion.identity, level.gameObject.transform).GetComponent<FloppyDrop>();

        level.ShowFloppyCount();

        disableFloppyDrop = true;

        yield return ShowSmile(false, smileDrop);

        if (this.floppyDrop == null)
            yield break;

        yield return new WaitForSeconds(1);

        if (this.floppyDrop == null)
            yield break;

        yield return ShowSmile(false);

        if (this.floppyDrop == null)
            yield break;

        level.FloppyDropped();

        this.floppyDrop.StartCountdown(cell);
        tickingFloppy = this.floppyDrop;
        this.floppyDrop = null;
    }

    /// <summary>
    /// Always clears the timer; a drop in progress is cancelled and the smile comes back.
    /// </summary>
    void CancelDroppingFloppy()
    {
        timeWhenDropFloppy = 0;

        if (floppyDrop == null)
            return;

        floppyDrop.Cancel();
        floppyDrop = null;
        StartCoroutine(ShowSmile());
    }

    public AudioSource GetNearestAudio(GameObject obj)
    {
        return GetNearestAudio(obj.transform.position);
    }

    public AudioSource GetNearestAudio(Vector3 pos)
    {
        return spatialAudioSources[GetNearestPosition(pos, spatialAudioTransforms)];
    }

    /// <summary>
    /// Index of the transform nearest to the given point; the first wins on ties, and the result is
    /// 0 for an empty array.
    /// </summary>
    public int GetNearestPosition(Vector3 according, Transform[] trs)
    {
        int index = 0;
        float distance = float.MaxValue;

        for (int i = 0; i < trs.Length; i++)
        {
            var d = Vector3.Distance(trs[i].position, according);
            if (d < distance)
            {
                distance = d;
                index = i;
            }
        }

        return index;
    }

    /// <summary>
    /// Shows the hint only while the player stands on the level's hint cell.
    /// </summary>
    void TryShowHint()
    {
        if (x == level.data.hint.x && y == level.data.hint.y)
        {
            level.ShowHint();
        }
    }

    IEnumerator StartupHint()
    {
        yield return new WaitForSeconds(5);
        TryShowHint();
    }
}
