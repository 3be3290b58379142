/// <summary>
/// Floppy that can be pushed along all axes and explodes when an explosion reaches it.
/// </summary>
public class FloppyLaunchable : Movable, IHasParent, IPushableAllAxis, IPushable
{
    public FloppyLaunchable(LevelController level) : base(level)
    {
        explodeWhenHitByExplosion = true;
    }
}
