/// <summary>
/// Enemy with a rotating model. Each kill increments the scissors stat.
/// </summary>
public class Scissors : Enemy
{
    public Scissors(LevelController level) : base(level)
    {
        shouldRotate = true;
    }

    public override void DidKilled()
    {
        level.stats.scissors++;
    }
}
