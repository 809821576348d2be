/// <summary>
/// The operation of a BooleanOpNodeContent. Saved as an int ("opType").
/// </summary>
public enum BooleanOperationType
{
	And,
	Or,
	Xor,
	Not
}
