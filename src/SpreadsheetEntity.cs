/// <summary>
/// Plain holder for one integer and one string exposed as auto-properties, with no logic.
/// </summary>
public class SpreadsheetEntity
{
	public int IntProp { get; set; }

	public string StringProp { get; set; }
}
