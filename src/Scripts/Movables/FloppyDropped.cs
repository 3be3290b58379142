/// <summary>
/// Floppy movable with plain Movable behaviour and the IHasParent marker.
/// </summary>
public class FloppyDropped : Movable, IHasParent
{
    public FloppyDropped(LevelController level) : base(level)
    { }
}
