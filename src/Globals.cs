using Assets.Resources.Scripts.Obvaria.JsonDotNet.Runtime_Script;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// As a struct because... cleaner, but if you prefer can be a static class equally suited
/// </summary>
public struct Globals
{
    /// <summary>
    /// Shared name prefixes kept as static readonly strings.
    /// </summary>
    public static readonly string CompanyPrefix = "Obvaria";

    public static readonly string CollabPrefix = "PRIBEVAN";



}
