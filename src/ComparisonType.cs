/// <summary>
/// The comparison of a ComparisonNodeContent. Saved as an int ("compareType").
/// </summary>
public enum ComparisonType
{
	Equal,
	Greater,
	GreaterEqual,
	Less,
	LessEqual
}
