/*
 * Represents a floppy the player collects, either directly through Consume or by look through
 * CollectByLook. Consumption happens only once: it stops any fall, hides the object, leaves an
 * effect that is removed after 2 s, destroys the movable after 0.3 s and reports to the level.
 */
using System.Collections;
using UnityEngine;

public class FloppyConsumable : Movable, IHasParent, IConsumable, ICollectableByLook
{
    private bool consumed;

    public FloppyConsumable(LevelController level) : base(level)
    {
        explodeWhenHitByExplosion = true;
    }

    void Consume(GameObject prefab)
    {
        if (consumed) return;

        Utils.PlayOneShot(GetPlayerAudio(), 0.5f, level.prefabs.floppyCollectSounds);

        StopFalling();
        if (!level.isLimitedLight)
        {
            level.player.infotronConsumeFlash.Play();
        }
        var fx = Object.Instantiate(prefab, gameObject.transform, false);
        fx.transform.SetParent(gameObject.transform.parent, true);
        gameObject.SetActive(false);

        Object.Destroy(fx, 2);
        Destroy(0.3f);
        consumed = true;

        level.ConsumedFloppy(this);
    }

    public bool CanCollectByLook()
    {
        return true;
    }

    public IEnumerator CollectByLook(System.Action finish)
    {
        Consume(level.prefabs.consumeFloppy);
        
        // finish is called 0.1 s after consumption.
        yield return new WaitForSeconds(0.1f);
        finish();
        yield return new WaitForSeconds(0.1f);
    }

    public void Consume()
    {
        Consume(level.prefabs.consumeFloppy);
    }

    /// <summary>
    /// Once consumed, the floppy no longer counts as stable. IsStableOrConsumed checks only
    /// occupancy and velocity.
    /// </summary>
    public override bool IsStable()
    {
        return base.IsStable() && !consumed;
    }

    public bool IsStableOrConsumed()
    {
        return base.IsStable();
    }
}
