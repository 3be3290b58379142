/// <summary>
/// Rock that falls, slides off edges, and can be pushed and rotated.
/// </summary>
public class Rock : Movable, ICanFall, ICanSlide, IRotateOnPush, IPushable, IHasParent
{
    public Rock(LevelController level) : base(level) { }
}
