/*
 * Base for objects that live on the level grid. A movable is tied to the grid through
 * occupiedCells, which holds one cell at rest and more while the object crosses between cells;
 * IsStable depends on that count and on velocity. TryFall decides whether a resting object starts
 * falling or slides off a slidable base. Falling objects are listed in level.fallingMovables and
 * move through ApplyGravity, and Land ends a fall by exploding, continuing into another fall or
 * slide, or playing impact effects. Destroy releases the cells it owns and removes or hides the
 * game object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Movable
{
    public GameObject gameObject;
    /// <summary>
    /// Vertical speed in world units per second, negative while falling. A value of zero is part of
    /// the stability test.
    /// </summary>
    public float velocity;

    protected LevelController level;

    const float gravity = 17f;

    public bool explodeOnLand;
    public bool explodeWhenHitByMovable;
    public bool explodeWhenHitByExplosion;

    public bool destroyed;

    public float slidingFinishTime;
    public bool isSliding;
    public float slidingStage;
    public Cell lastSlidingBaseCell;

    /// <summary>
    /// Cells currently held by this object. Index 0 is treated as its base cell by TryFall, Land
    /// and Slide.
    /// </summary>
    public List<Cell> occupiedCells = new List<Cell>(3);

    public TrailController trail;

    public GameObject dynamicAudioPriorityGameObject;
    public DynamicAudioPriority dynamicAudioPriority;

    public bool delayFirstFall;
    /// <summary>
    /// Zero means no delay is pending. Otherwise falls are held back until Time.time reaches this
    /// value.
    /// </summary>
    private float delayFallUntilTime;

    public Movable(LevelController level)
    {
        this.level = level;
    }

    public virtual void Init()
    { }

    public void Destroy()
    {
        if (destroyed)
        {
            return;
        }
        destroyed = true;
        // Walks a copy of the list. Cells this object still owns are abandoned, and cells already
        // taken by another movable are only dropped from the list.
        var cells = occupiedCells.ToArray();
        for (int i = 0; i < cells.Length; i++)
        {
            if (cells[i].movable == this)
            {
                cells[i].Abandon(this);
            }
            else
            {
                occupiedCells.Remove(cells[i]);
            }
        }
        StopFalling();
        
        // The player placeholder's object is deactivated rather than destroyed, and only while the
        // player has not exited.
        if (this is PlayerPlaceholder)
        {
            if (!level.player.exited)
            {
                level.player.soundObject.transform.SetParent(level.transform, true);
                gameObject.SetActive(false);
            }
        }
        else
        {
            GameObject.Destroy(gameObject);
        }
    }

    public void Destroy(float delay)
    {
        level.StartCoroutine(DestroyCoroutine(delay));
    }

    IEnumerator DestroyCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        Destroy();
    }

    // 0: didn't fall
    // 1: fell
    // 2: moved down and to the side
    public int TryFall()
    {
        if (this is Rock && level.freezeZonks)
        {
            return 0;
        }

        int result = 0;
        // Only falling kinds are considered, and only when they rest in one cell with zero
        // velocity and are not already falling.
        if (this is ICanFall && IsStable() && !level.fallingMovables.Contains(this))
        {
            var occupiedCell = occupiedCells[0];
            var below = level[occupiedCell.x, occupiedCell.y - 1];

            if (below.CanBeOccupied(false, true))
            {
                if (!DelayFallWhenWorkaround())
                {
                    StartFalling();
                    result = 1;
                }
            }
            else if (this is ICanSlide)
            {
                // Sliding needs a slidable base. Either the cell below allows sliding, or it holds
                // an ICanSlide object that is stable or is itself a sliding base.
                if (below.movable is ICanSlide || below.CanMovableSlide())
                {
                    if (below.CanMovableSlide() || (below.movable != null && (below.movable.IsStable() || below.IsSlidingMovableBase())))
                    {
                        // The left side is tried before the right. If the first pass finds no
                        // slide, a second pass repeats the checks with CanBeOccupied(true) for the
                        // lower side cell.
                        for (int j = 0; j < 2; j++)
                        {
                            if (occupiedCell.x > 0 && level[occupiedCell.x - 1, occupiedCell.y].CanBeOccupied() && level[occupiedCell.x - 1, occupiedCell.y - 1].CanBeOccupied(j == 1))
                            {
                                if (!DelayFallWhenWorkaround())
                                {
                                    level.StartCoroutine(Slide(-1));
                                    result = 2;
                                }
                            }
                            else if (occupiedCell.x < level.width - 1 && level[occupiedCell.x + 1, occupiedCell.y].CanBeOccupied() && level[occupiedCell.x + 1, occupiedCell.y - 1].CanBeOccupied(j == 1))
                            {
                                if (!DelayFallWhenWorkaround())
                                {
                                    level.StartCoroutine(Slide(1));
                                    result = 2;
                                }
                            }

                            if (result == 2) break;
                        }
                    }
                }
            }
        }

        // Any fall or slide resets and removes the shake applied before a push.
        if (result != 0)
        {
            RemoveShaker();
        }
        return result;
    }

    /// <summary>
    /// delayFirstFall is used only once: the first attempt is refused and a retry is scheduled 0.65
    /// s later. Attempts made before that time also return true.
    /// </summary>
    private bool DelayFallWhenWorkaround()
    {
        // Delay first fall of SlickLevels.end04MOTHER_LODE
        if (delayFirstFall)
        {
            delayFirstFall = false;
            delayFallUntilTime = Time.time + 0.65f;
            level.StartCoroutine(TryFallAfterDelay());
            return true;
        }

        // Wait for delay
        if (delayFallUntilTime > 0)
        {
            if (Time.time < delayFallUntilTime)
                return true;

            delayFallUntilTime = 0;
        }

        return false;
    }

    private IEnumerator TryFallAfterDelay()
    {
        // When the delay has passed, TryFall runs again, the timer is cleared, and the fall can
        // proceed.
        while (Time.time < delayFallUntilTime)
        {
            yield return null;
        }

        TryFall();
    }

    public virtual bool IsStable()
    {
        return occupiedCells.Count == 1 && velocity == 0.0f;
    }

    public void Land()
    {
        StopFalling();
        if (occupiedCells.Count == 0)
        {
            return;
        }
        var cell = occupiedCells[0];
        var below = level[cell.x, cell.y - 1];

        // An object that explodes on landing blows up its own cell unless it landed on an
        // explosion, and it never continues falling.
        if (explodeOnLand)
        {
            if (below.movable == null || !(below.movable is Explosion))
            {
                level.Explode(cell);
            }
            return;
        }

        // Calling TryFall here lets a landed object keep falling or slide off whatever it hit
        // before any impact is handled.
        var didFall = TryFall();
        if (didFall == 0)
        {
            if (below.movable != null && below.movable.explodeWhenHitByMovable && !below.movable.destroyed)
            {
                level.Explode(below, below.movable is IExplosionProduceGems);
                return;
            }

            if (below.isWall || below.isGround)
            {
                // Parenting with local coordinates and then re-parenting in world space places the
                // effect at this object's position without making it follow the object.
                var impact = UnityEngine.Object.Instantiate(level.prefabs.wallImpact);
                impact.transform.SetParent(gameObject.transform, false);
                impact.transform.SetParent(gameObject.transform.parent, true);

                if (CanPlaySound())
                {
                    PlayImpactSound(impact.GetComponent<AudioSource>());
                }
                UnityEngine.Object.Destroy(impact, 1f);
            }

            TryPlayImpactSound(below);
        }

        if (didFall == 2)
        {
            TryPlayImpactSound(below);
        }
    }

    private void TryPlayImpactSound(Cell cellUnder)
    {
        // Zonks and gems hitting these
        bool isRockToRock = this is Rock && cellUnder.movable is Rock;
        bool isRockToGem = this is Rock && cellUnder.movable is Gem || this is Gem && cellUnder.movable is Rock;
        bool isGemToGem = this is Gem && cellUnder.movable is Gem;

        if (isRockToRock || isRockToGem || isGemToGem)
        {
            if (CanPlaySound())
            {
                var impact = UnityEngine.Object.Instantiate(level.prefabs.rockImpactSound, gameObject.transform.position, Quaternion.identity, gameObject.transform);
                PlayImpactSound(impact.GetComponent<AudioSource>(), isRockToRock, isRockToGem, isGemToGem);
                UnityEngine.Object.Destroy(impact, 1f);
            }
        }
    }

    protected bool CanPlaySound()
    {
        // A single level-wide timer limits impact sounds to one per 0.06 s. A true result also
        // claims the slot for the caller.
        if (level.lastImpactTime + 0.06 < Time.time)
        {
            level.lastImpactTime = Time.time;
            return true;
        }
        return false;
    }

    protected virtual void PlayImpactSound(AudioSource audio, bool rockToRock = false, bool rockToGem = false, bool gemToGem = false)
    {
        // Uses dull impacts by default and the zonkImpacts set for rock on rock. Pitch varies
        // between 0.9 and 1.15.
        AudioClip[] sounds = level.prefabs.zonkDullImpacts;
        if (rockToRock)
        {
            sounds = level.prefabs.zonkImpacts;
        }

        audio.pitch = 1 + UnityEngine.Random.Range(-0.1f, 0.15f);
        Utils.PlayOneShot(audio, sounds);
    }

    public void ApplyGravity(Func<Cell, bool> wantOccupy)
    {
        if (destroyed)
        {
            return;
        }

        // Velocity drops by 17 units per second every second, down to a floor of -maxVelocity. A
        // single frame's move is further limited to maxMoveStep.
        velocity -= gravity * Time.deltaTime;
        velocity = Mathf.Max(-level.maxVelocity, velocity);

        if (level.freezeZonks && this is Rock)
        {
            velocity = 0;
        }

        var v = gameObject.transform.position;

        var x = (int)(v.x / level.gridSpacing);
        var oldY = v.y / level.gridSpacing;
        v.y += Mathf.Max(-level.maxMoveStep, velocity * Time.deltaTime);
        var newY = v.y / level.gridSpacing;
        // Crossing into a new row claims that row. For example, with gridSpacing 1, y going from
        // 5.02 to 4.98 moves from row 5 to row 4; if the object already spans cells, row 6 is
        // released first. If wantOccupy rejects the new row, the object does not move this frame.
        if ((int)oldY != (int)newY)
        {
            var c = level[x, (int)newY];
            if (occupiedCells.Count > 1)
            {
                level[x, (int)oldY + 1].Abandon(this);
            }
            if (wantOccupy(c))
            {
                c.Occupy(this);
            }
            else
            {
                return;
            }
        }

        // The player is hit when the object is at most one row above the player's row, within one
        // column, active, and closer than one grid spacing. The cell is handed to the player's
        // movable before Kill, and this frame's move is dropped.
        if (newY >= level.player.y && newY - 1 <= level.player.y && x - 1 <= level.player.x && x + 1 >= level.player.x && level.player.isActiveAndEnabled && Vector3.Distance(gameObject.transform.position, level.player.transform.position) < level.gridSpacing)
        {
            var cell = level[x, (int)newY];
            cell.Occupy(level.player.movable);
            level.player.Kill(cell);
            return;
        }
        else
        {
            gameObject.transform.position = v;
        }

        if (trail != null)
        {
            trail.UpdateFalling();
        }
    }

    IEnumerator Slide(int direction)
    {
        if (trail != null)
        {
            trail.ResetTrail();
        }

        // The slide lasts 1 / maxVelocity seconds, for example 0.1 s when maxVelocity is 10.
        var speed = level.maxVelocity;

        var baseCell = occupiedCells[0];
        var edgeCell = level[baseCell.x + direction, baseCell.y];
        var targetCell = level[baseCell.x + direction, baseCell.y - 1];
        lastSlidingBaseCell = baseCell;
        // The side cell is claimed at once. The cell diagonally below is claimed only once it is
        // open, which may take several frames.
        edgeCell.Occupy(this);
        var targetOccupied = false;

        var duration = 1 / speed;
        var transform = gameObject.transform;
        var minimum = baseCell.GetAbsolutePosition().x;
        var maximum = edgeCell.GetAbsolutePosition().x;

        slidingFinishTime = Time.time + duration + 0.11f; // A little bit ugly but it works
        isSliding = true;
        slidingStage = 0;

        float slowing = 0.2f;
        while (true)
        {
            // A frozen rock pauses mid-slide but still exits if its object has been destroyed.
            if (level.freezeZonks && this is Rock)
            {
                yield return null;
                if (transform == null)
                {
                    isSliding = false;
                    yield break;
                }
                continue;
            }

            var prevStage = slidingStage;

            if (!targetOccupied && targetCell.CanBeOccupied(false, true))
            {
                targetCell.Occupy(this);
                targetOccupied = true;
            }

            if (targetOccupied)
            {
                slidingStage += Time.deltaTime / duration;
                if (slidingStage > 1)
                {
                    slidingStage = 1;
                    break;
                }
            }
            else
            {
                // Until the diagonal cell is taken, progress creeps forward with a factor that
                // decays from 0.2 toward zero and is capped at stage 0.2, so the object leans over
                // the edge and stops.
                slowing = Mathf.Lerp(slowing, 0, Time.deltaTime * 5);
                if (slowing < 0.001) slowing = 0;
                slidingStage += Time.deltaTime / duration * slowing;
                if (slidingStage > 0.2f)
                {
                    slidingStage = 0.2f;
                }
            }

            // The first frame that advances the slide is capped at stage 0.1.
            if (prevStage == 0 && slidingStage > 0.1f)
            {
                slidingStage = 0.1f;
            }

            if (targetOccupied || slowing > 0)
            {
                // Smoothstep eases the first half of the slide. From 0.5 onward, progress is
                // linear.
                var phase = slidingStage < 0.5f ? Mathf.SmoothStep(0, 1, slidingStage) : slidingStage;
                transform.position = new Vector3(Mathf.Lerp(minimum, maximum, phase), transform.position.y, transform.position.z);
                transform.localRotation = Utils.Slerp360(direction, phase);
            }

            yield return null;
            if (transform == null)
            {
                isSliding = false;
                yield break;
            }
        }

        // At the end, the object snaps to the side column, its tilt is cleared, the original cell
        // is freed, and it starts falling.
        transform.position = new Vector3(maximum, transform.position.y, transform.position.z);
        transform.localRotation = Quaternion.identity;
        isSliding = false;
        baseCell.Abandon(this);
        StartFalling();
    }

    public void StartFalling()
    {
        level.fallingMovables.Add(this);
        // The first gravity step runs immediately and accepts any cell.
        ApplyGravity((c) => true);
    }

    public void StopFalling()
    {
        velocity = 0;
        level.fallingMovables.Remove(this);
        if (trail != null)
        {
            trail.StopFalling();
        }
    }

    public void ShakeBeforePush()
    {
        var shakeInstance = new EZCameraShake.ShakeInstance(0.15f, 8f, 0.5f, 1f);
        shakeInstance.PositionInfluence = Vector3.one * 0.5f;
        shakeInstance.RotationInfluence = Vector3.one * 90.0f;
        Utils.Shake(GetChildGameObject(), shakeInstance);
    }

    public GameObject GetChildGameObject()
    {
        return gameObject.GetChild();
    }

    public void RemoveShaker()
    {
        var childGo = GetChildGameObject();
        // The shaken child object is returned to zero local offset and rotation before its shaker
        // is removed.
        childGo.transform.localPosition = Vector3.zero;
        childGo.transform.localEulerAngles = Vector3.zero;
        Utils.RemoveShaker(childGo);
    }

    public AudioSource GetPlayerAudio()
    {
        return level.player.GetNearestAudio(gameObject.transform.position);
    }
}
