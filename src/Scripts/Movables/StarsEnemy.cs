/// <summary>
/// Enemy whose explosions produce gems. Each kill increments the electrons stat.
/// </summary>
public class StarsEnemy : Enemy, IExplosionProduceGems
{
    public StarsEnemy(LevelController level) : base(level) { }

    public override void DidKilled()
    {
        level.stats.electrons++;
    }
}
