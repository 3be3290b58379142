/// <summary>
/// Distinguishes two touchable kinds: Board, which is the zero default, and Lock.
/// </summary>
public enum TouchableBoardType {
	Board,
	Lock
}
