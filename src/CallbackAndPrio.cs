/*
 * Serializable pairing of an input callback with an integer priority value.
 */
using System;

[Serializable]
public class CallbackAndPrio
{
    public int priority;
    public InputHandler.Callback callback;
}
