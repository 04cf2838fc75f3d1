using System;

/// <summary>
/// Lock bits held by several systems at once; control resumes only when no bit is set. A plain
/// class, so field initializers may construct it before Awake.
/// </summary>
public class BitField
{
	private uint flags;

	public void AddFlag(uint flag)
	{
		flags |= flag;
	}

	public void AddFlag(Enum flag)
	{
		AddFlag(Convert.ToUInt32(flag));
	}

	public void RemoveFlag(uint flag)
	{
		flags &= ~flag;
	}

	public void RemoveFlag(Enum flag)
	{
		RemoveFlag(Convert.ToUInt32(flag));
	}

	public bool IsFlagSet(uint flag)
	{
		return (flags & flag) != 0;
	}

	public bool NoneSet()
	{
		return flags == 0;
	}

	public void Clear()
	{
		flags = 0;
	}
}
