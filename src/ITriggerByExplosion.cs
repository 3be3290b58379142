/// <summary>
/// Contract for objects that react to an explosion, receiving the Cell involved.
/// </summary>
internal interface ITriggerByExplosion {
	void ExplosionTrigger(Cell cell);
}
