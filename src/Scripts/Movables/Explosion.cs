/*
 * Creates explosions on grid cells and retires them. Create takes over the cell's occupant: it
 * notifies enemies and explosion triggers, may schedule a follow-up explosion of the same cell,
 * and replaces the grid cell with one built by Cell.EmptyFromInstance. It then spawns the effect
 * and, for gem explosions, a gem. CleanupExplosion later frees the cell or hands it to that gem,
 * and destroys the effect once its particles stop. BurnOutPrematurely cancels that cleanup when a
 * gem explosion overtakes a plain one.
 */
using System.Collections;
using UnityEngine;

public class Explosion : Movable
{
    /// <summary>
    /// True when this explosion leaves a gem behind. An existing gem explosion is always kept by
    /// Create.
    /// </summary>
    public bool isGem;

    bool burnOut;
    int x;
    int y;
    AudioSource audioSource;

    public Explosion(LevelController level) : base(level) { }

    public static Explosion Create(Cell cell, bool isEpicenter, bool produceGems)
    {
        var level = cell.level;
        var oldMovable = cell.movable;

        if (oldMovable is Explosion)
        {
            var oldExplosion = oldMovable as Explosion;
            // An existing explosion is kept when it is already a gem explosion or when no gems are
            // involved. Otherwise it burns out and a new gem-producing explosion takes its place.
            if (oldExplosion.isGem || !(oldMovable is IExplosionProduceGems || produceGems))
            {
                return oldExplosion;
            }	
            else
            {
                // Gem explosion chaining
                level.StartCoroutine(oldExplosion.BurnOutPrematurely());
            }
        }

        // Create new explosion
        var explosion = new Explosion(level) { x = cell.x, y = cell.y };
        cell.Occupy(explosion);
        
        if (oldMovable != null)
        {
            // An IExplosionProduceGems occupant caught in the blast makes this a gem explosion
            // even if the caller asked for none.
            if (oldMovable is IExplosionProduceGems)
            {
                // Electrons
                produceGems = true;
            }

            if (oldMovable is Enemy)
            {
                (oldMovable as Enemy).DidKilled();
            }

            var trigger = oldMovable as ITriggerByExplosion;
            if (trigger != null)
            {
                trigger.ExplosionTrigger(cell);
            }

            // The epicenter's own occupant is not exploded again. For other cells, a second
            // explosion of the same cell follows after 0.35 s.
            if (!isEpicenter && oldMovable.explodeWhenHitByExplosion && !oldMovable.destroyed)
            {
                level.StartCoroutine(explosion.ChainExplosion(cell, 0.35f, produceGems));
            }

            // An overtaken explosion is given one second, which is enough for its 0.5 s burn-out
            // shrink to finish.
            if (oldMovable is Explosion)
            {
                oldMovable.Destroy(1);
            }
            else
            {
                oldMovable.Destroy();
           }
        }

        explosion.isGem = produceGems;

        if (cell.gameObject != null)
        {
            cell.gameObject.SetActive(false);
        }
        cell.isGround = false;

        // From here, cell refers to the new cell stored in the grid, and the positioning and
        // cleanup below use it.
        cell = Cell.EmptyFromInstance(cell);
        level.grid[cell.x, cell.y] = cell;

        explosion.gameObject = GameObject.Instantiate(level.prefabs.explosion);
        explosion.gameObject.transform.position = cell.GetAbsolutePosition();
        explosion.gameObject.transform.SetParent(level.gameObject.transform, true);
        explosion.audioSource = explosion.gameObject.GetComponentInChildren<AudioSource>();

        Movable gem = null;
        if (produceGems)
        {
            gem = new Gem(level);
            gem.gameObject = GameObject.Instantiate(level.prefabs.gem, cell.GetAbsolutePosition(), Quaternion.identity, level.transform);
            gem.trail = gem.gameObject.GetComponent<TrailController>();
            gem.trail.level = level;
            gem.trail.movable = gem;
            level.StartCoroutine(explosion.AnimateOccupant(gem));
        }

        level.StartCoroutine(explosion.CleanupExplosion(cell, gem));

        return explosion;
    }

    IEnumerator ChainExplosion(Cell cell, float delay, bool produceGems)
    {
        yield return new WaitForSeconds(delay);
        level.Explode(cell, produceGems);
    }

    IEnumerator AnimateOccupant(Movable movable)
    {
        var tr = movable.gameObject.transform;

        // t grows by 1.5 per second, so the gem scales up from zero over about 0.67 s.
        for (float t = 0; t < 1; t += Time.deltaTime * 1.5f)
        {
            tr.localScale = Vector3.one * Mathf.SmoothStep(0, 1, t);
            yield return null;
        }

        tr.localScale = Vector3.one;
    }

    IEnumerator CleanupExplosion(Cell cell, Movable occupyWith)
    {
        // After 0.8 s, a burned-out explosion stops here. Otherwise it releases the cells it still
        // holds, or lets the gem occupy the cell and waits one frame before the gem tries to fall.
        yield return new WaitForSeconds(0.8f);
        if (burnOut)
        {
            yield break;
        }
        
        if (occupyWith == null)
        {
            var cells = occupiedCells.ToArray();
            for (int i = 0; i < cells.Length; i++)
            {
                if (cells[i].movable == this)
                {
                    cells[i].Abandon(this);
                }
            }
        }
        else
        {
            cell.Occupy(occupyWith);
            yield return null;
            occupyWith.TryFall();
        }

        var particle = gameObject.GetComponent<ParticleSystem>();

        while (particle.IsAlive())
        {
            yield return new WaitForSeconds(0.1f);
            if (burnOut || particle == null)
            {
                yield break;
            }
        }

        // Not sure why, but explosion doesnt disappear after the flame partice have played
        // Maybe has something to do with particle.IsAlive(), which continues to return true even after the flame have disappeared
        Destroy(2);
    }

    IEnumerator BurnOutPrematurely()
    {
        // Setting burnOut makes the pending CleanupExplosion exit early. The effect stops emitting
        // and shrinks from scale 1 to 0 over 0.5 s.
        burnOut = true;
        var em = gameObject.GetComponentInChildren<ParticleSystem>().emission;
        em.enabled = false;
        var tr = gameObject.transform;
        for (float f = 1; f > 0; f -= Time.deltaTime * 2)
            {
            tr.localScale = Vector3.one * f;
            yield return null;
        }
    }

    public void EnableAudio(bool enabled)
    {
        if (audioSource)
        {
            // A source that is already playing is left alone. Otherwise the source's object is
            // shown or hidden, and a sound plays only if no explosion sound has played in the
            // level during the last 0.1 s, with pitch between 0.9 and 1.1.
            if (audioSource.isPlaying)
            {
                return;
            }
            audioSource.gameObject.SetActive(enabled);
            if (enabled && (level.lastExplosionTime + 0.1f < Time.time))
            {
                audioSource.pitch = 1 + Random.Range(-0.1f, 0.1f);
                Utils.PlayOneShot(audioSource, level.prefabs.explosionSounds);
                level.lastExplosionTime = Time.time;
            }
        }
    }
}
