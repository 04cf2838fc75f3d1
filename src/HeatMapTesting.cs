/*
 * Fills a screen-sized color array with clear pixels, then builds 500 random heat points. Each has
 * coordinates and intensity in 0–199. CreateIntensityMask writes the array into a new screen-sized
 * texture and calls DrawHeatPoint for each point with radius 25.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HeatMapTesting : MonoBehaviour
{
    public List<HeatPoint> heatPointlist = new List<HeatPoint>();
    /// <summary>
    /// Start replaces this with Screen.width × Screen.height entries, which matches the texture
    /// size SetPixels needs.
    /// </summary>
    private Color[] color = { Color.white, Color.white, Color.white };


    // Use this for initialization
    public void Start()
    {
        var list = new List<Color>();
        for (int i = 0; i < Screen.width * Screen.height; i++)
        {
            list.Add(Color.clear);
        }
        color = list.ToArray();

        Activate();

            

    }

    public void Activate()
    {
        
        var texture = new Texture2D(Screen.width, Screen.height);

        var rng = new System.Random();
        // Each call appends 500 more points to heatPointlist without clearing it; Next's upper
        // bound is exclusive, so values are 0–199.
        for (var i = 0; i < 500; i++)
        {
            var x = rng.Next(0, 200);
            var y = rng.Next(0, 200);
            var intensity = (byte)rng.Next(0, 200);
            heatPointlist.Add(new HeatPoint(x, y, intensity));
        }

        texture = CreateIntensityMask(texture, heatPointlist);
    }

    private Texture2D CreateIntensityMask(Texture2D surface, List<HeatPoint> heatPoints)
    {
        surface.SetPixels(color);
        Debug.Log(surface.GetPixels32());

        foreach (var pt in heatPoints) {
            DrawHeatPoint(surface, pt,25);


        }

        return surface;
    }

    private void DrawHeatPoint(Texture2D canvas, HeatPoint heatPoint, int radius)
    {
        

    }

    /// <summary>
    /// Scales by π/180; 180 degrees gives π.
    /// </summary>
    private double ConvertDegreesToRadians(double degrees) {
        
        double radians = (Math.PI / 180) * degrees;
        return radians;
    }


}
