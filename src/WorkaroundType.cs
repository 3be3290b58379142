/// <summary>
/// Three workaround options, with None as the zero default.
/// </summary>
public enum WorkaroundType {
	None,
	DelayFirstFall,
	SetDelayOnOccupy,
}
