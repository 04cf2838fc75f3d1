/*
 * Exposes a static Text property. SetText and DisplayTextFor have empty bodies and ignore their
 * arguments.
 */
using UnityEngine;

public class Dotbert
{
    public static string Text { set; get; }

    public static void SetText(string format, params object[] args)
    {
    }

    public static void DisplayTextFor(float seconds, string format, params object[] args)
    {
    }
}
