/// <summary>
/// Nine wall kinds: Simple, plus Combo and Break variants for each of four sides.
/// </summary>
public enum WallKind {
	Simple,
	ComboRight,
	ComboLeft,
	ComboBottom,
	ComboTop,
	BreakRight,
	BreakLeft,
	BreakBottom,
	BreakTop
}
