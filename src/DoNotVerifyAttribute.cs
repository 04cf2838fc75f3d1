using System;

/// <summary>
/// Marks an optional reference that ReferenceVerifier skips.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class DoNotVerifyAttribute : Attribute
{
}
