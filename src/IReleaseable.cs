/// <summary>
/// A pooled object that can be reset for reuse.
/// </summary>
public interface IReleaseable
{
	void Release();
}
