/// <summary>
/// The operation of an ArithmeticNodeContent. Saved as an int ("ariType").
/// </summary>
public enum ArithmeticType
{
	Sum,
	Difference
}
