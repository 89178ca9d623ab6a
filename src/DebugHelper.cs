using System;
using UnityEngine;
using System.Diagnostics;

public class DebugHelper
{
    // Conditional attribute so that this method will not be called when DEBUG is not defined.
    [Conditional("DEBUG")]
    static public void Assert(bool condition)
    {
        if (condition == false)
        {
            // No message is attached, so only the stack trace shows which check failed.
            throw new Exception();
        }
    }
}
