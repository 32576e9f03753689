/// <summary>
/// Serialization contract plus grid-layout and wheel enums, where All equals Front plus Back.
/// </summary>
public interface IJSONFieldValue
{
	string Serialize();
}


public enum GridType { RowBased, ColumnBased }
public enum JWheelType { Front = 1, Back = 2, All = 3}
