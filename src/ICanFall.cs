/// <summary>
/// Empty marker: Cell asks a neighbouring movable to fall only when it implements this.
/// </summary>
public interface ICanFall {
}
