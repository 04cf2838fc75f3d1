// The start: does Unity's part (the first scene's objects, the frame loop) and runs the game.
using System;
using StandIn;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Driver.Reset(Application.persistentDataPath);
        Driver.Step();
        return 0;
    }
}
