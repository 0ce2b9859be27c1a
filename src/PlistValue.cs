/// <summary>
/// Property-list value kinds, and a value class holding a kind tag plus bool, string, nested-array
/// and untyped dict fields.
/// </summary>
public enum PlistValueType : uint
{
	PVT_BOOL,
	PVT_INT,
	PVT_REAL,
	PVT_STRING,
	PVT_ARRAY,
	PVT_DICT,
	PVT_DATE,
	PVT_DATA,
	PVT_UID
}

public class PlistValue
{
	public PlistValueType type;
	public bool bValue = false;
	public string sValue = null;
	public PlistValue[] array = null;
	public object dict = null;
}
