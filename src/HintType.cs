/// <summary>
/// Lists four hint kinds; None is the zero value, so default fields hold it.
/// </summary>
public enum HintType {
	None,
	Swipe,
	CollectByLook,
	FloppyDrop,
}
