/// <summary>
/// Contract for objects that can be consumed and can report whether they are stable or consumed.
/// </summary>
public interface IConsumable {
	void Consume();
	bool IsStableOrConsumed();
}
