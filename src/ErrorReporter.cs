/*
 * Throws DebugUtils.RuntimeError on the first ErrorOnce call for each instance. Later calls return
 * without doing anything.
 */
using UnityEngine;

public class ErrorReporter
{
    bool hasErroredOnce;

    // Report an error only once
    public void ErrorOnce(string message, object context = null)
    {
        if (!hasErroredOnce)
        {
            hasErroredOnce = true;
            throw new DebugUtils.RuntimeError(message);
        }
    }
}
