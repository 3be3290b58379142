/// <summary>
/// Stands in for the player on the grid. An explosion reaching it kills the player.
/// </summary>
public class PlayerPlaceholder : Movable, ITriggerByExplosion
{
    public PlayerPlaceholder(LevelController level) : base(level) { }

    public void ExplosionTrigger(Cell cell)
    {
        level.player.Kill(cell);
    }
}
