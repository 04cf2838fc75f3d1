/*
 * A serializable value type pairing an integer position with a 0–255 intensity.
 */
using System;

[Serializable]
public struct HeatPoint
{
    public int x;
    public int y;
    public byte intensity;

    public HeatPoint(int x, int y, byte intensity)
    {
        this.x = x;
        this.y = y;
        this.intensity = intensity;
    }
}
