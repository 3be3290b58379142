/*
 * Represents a gem that falls and slides like a rock and is collected either directly or by look.
 * Consumption runs once: it strips the lights from the effect in limited-light levels, hides the
 * object, destroys the movable after 0.6 s and reports to the level.
 */
using System.Collections;
using UnityEngine;

public class Gem : Movable, ICanFall, ICanSlide, IHasParent, ICollectableByLook, IConsumable
{
    bool consumed;

    public Gem(LevelController level) : base(level) { }

    public void Consume()
    {
        if (!consumed)
        {
            // The sound is checked before consuming, so repeat calls stay silent.
            GetPlayerAudio().PlayOneShot(level.prefabs.collectSingleSound);
        }
        Consume(level.prefabs.consumeGem);
    }

    void Consume(GameObject prefab)
    {
        if (consumed) return;

        StopFalling();
        if (!level.isLimitedLight) 
        {
            level.player.infotronConsumeFlash.Play();
        }
        var fx = Object.Instantiate(prefab, gameObject.transform, false);
        if (level.isLimitedLight)
        {
            var lights = fx.GetComponentsInChildren<Light>();
            for (int i = 0; i < lights.Length; i++)
            {
                Object.Destroy(lights[i].gameObject);
            }
        }
        fx.transform.SetParent(gameObject.transform.parent, true);
        gameObject.SetActive(false);

        Object.Destroy(fx, 2);
        Destroy(0.6f);
        consumed = true;

        level.ConsumedGem(this);
    }

    public IEnumerator CollectByLook(System.Action finish)
    {
        if (!consumed)
        {
            GetPlayerAudio().PlayOneShot(level.prefabs.collectMultiSound);
        }
        Consume(level.prefabs.consumeGemSlow);

        // finish is called 0.3 s after consumption.
        yield return new WaitForSeconds(0.3f);
        finish();
        yield return new WaitForSeconds(0.1f);
    }

    public bool CanCollectByLook()
    {
        // Collection by look needs the gem in exactly one cell, so it is refused while the gem
        // spans cells.
        return occupiedCells.Count == 1 && !consumed;
    }

    public override bool IsStable()
    {
        return base.IsStable() && !consumed;
    }

    public bool IsStableOrConsumed()
    {
        return base.IsStable();
    }
}
