/// <summary>
/// Empty marker: Cell shakes the child object of movables that implement this.
/// </summary>
public interface IHasParent {
}
