/// <summary>
/// Falling, pushable floppy that explodes on landing, when hit, or in explosions.
/// </summary>
public class FloppyPushable : Movable, ICanFall, IPushable, IHasParent
{
    public FloppyPushable(LevelController level) : base(level)
    {
        explodeOnLand = true;
        explodeWhenHitByExplosion = true;
        explodeWhenHitByMovable = true;
    }
}
