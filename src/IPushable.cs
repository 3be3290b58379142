/// <summary>
/// Empty marker interface; it declares no members and only tags a type.
/// </summary>
public interface IPushable {
}
