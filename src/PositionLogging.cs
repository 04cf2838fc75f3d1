/*
 * Samples this GameObject's position every logInterval seconds into a dictionary keyed by sample
 * time. A sample is skipped when the position is unchanged from the newest entry. The dictionary
 * is written as indented JSON to savePath on destroy. Pressing C builds a white texture spanning
 * the x/z extent of all scene objects at 100 pixels per unit. The logged positions are mapped into
 * the same pixel space and logged, and the texture is written as Test.png beside the save file.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PositionLogging : MonoBehaviour
{

    /// <summary>
    /// Time of the next sample; starting at 0 makes the first frame log.
    /// </summary>
    float relogTime = 0;

    public string savePath = "c:/Unity Projects/PositionLog.txt";

    public float logInterval = 1f;

    private Dictionary<float, Float3> logDictionary = new Dictionary<float, Float3>() ;

    /// <summary>
    /// Key of the newest entry; the Count check comes first, so this -1 key is never looked up on
    /// an empty dictionary.
    /// </summary>
    float lastLogTime = -1f;

    // Update is called once per frame
    void Update() {

        if (relogTime <= Time.time) {

            if (logDictionary.Count <= 0 || logDictionary[lastLogTime] != this.gameObject.transform.position) {
                logDictionary.Add(relogTime, new Float3(this.gameObject.transform.position));

                lastLogTime = relogTime;

            }
            // The next sample is scheduled from the current time, not from the previous schedule.
            relogTime = Time.time + logInterval;

        }

        if (Input.GetKeyDown(KeyCode.C)) {

            GenerateHeatMap();

        }

    }

    private void OnDestroy() {
        Save();
    }

    private void Save() {

        Debug.Log("Saving");
        string json = JsonConvert.SerializeObject(this.logDictionary, Formatting.Indented);

        Debug.Log(json);

        File.WriteAllText(savePath, json);

    }

    private void GenerateHeatMap() {


        float lowestXValue = float.MaxValue;
        float highestXValue = float.MinValue;

        float lowestYValue = float.MaxValue;
        float highestYValue = float.MinValue;


        float xLength = 0;
        float yLength = 0;


        List<Vector2> locations = new List<Vector2>();
        // Pixels per world unit; a scene 3.5 units wide becomes 350 pixels.
        int resizeValue = 100;
        List<Color> colorList = new List<Color>();

        var sceneObjects = Find.AllGameObjectsInScene();

        foreach (var item in sceneObjects){
            if (item.transform.position.x < lowestXValue) {
                lowestXValue = item.transform.position.x;
            }

            if (item.transform.position.x > highestXValue) {
                highestXValue = item.transform.position.x;
            }

             
            // World z is used as the map's vertical axis.
            if (item.transform.position.z < lowestYValue) {
                lowestYValue = item.transform.position.z;
            }

            if (item.transform.position.z > highestYValue) {
                highestYValue = item.transform.position.z;
            }
        }

        xLength = (highestXValue - lowestXValue);
        yLength = (highestYValue - lowestYValue);

        xLength *= resizeValue ;
        yLength *= resizeValue ;
     

        Debug.Log("X length: " + Mathf.FloorToInt(xLength) + " - Z Length: " + Mathf.FloorToInt(yLength));



        // One white entry per pixel of the floored width × height, so the array matches the
        // texture's size for SetPixels.
        for (int xCurr = 0; xCurr < (Mathf.FloorToInt(xLength) * Mathf.FloorToInt(yLength)); xCurr++) {
            colorList.Add(Color.white);
        }

        Debug.Log("Size : " + colorList.Count);


        Texture2D layoutMap = new Texture2D(Mathf.FloorToInt(xLength), Mathf.FloorToInt(yLength));
        layoutMap.SetPixels(colorList.ToArray());


        foreach (var pair in logDictionary) {
            Vector2 tempVec = new Vector2();

            // Uses the same offset and scale as the texture, so a position at the scene's lowest x
            // maps to pixel 0.
            tempVec.x = (pair.Value.x - lowestXValue) * resizeValue ;
            tempVec.y = (pair.Value.z - lowestYValue) * resizeValue ;
            locations.Add(tempVec);


        }

        foreach (var pos in locations) {

            Debug.Log(pos);

        }

        layoutMap.Apply();

        byte[] data = layoutMap.EncodeToPNG();

        // Writes Test.png into savePath's directory, replacing the previous file each time.
        File.WriteAllBytes(Path.GetDirectoryName(savePath) + "/Test"  + ".png", data);



    }



}
