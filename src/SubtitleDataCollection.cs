/*
 * Holds a named, ordered list of subtitle entries for serialization with Newtonsoft.Json, leaving
 * the ID, source transform and static counter out of the JSON. The default constructor names and
 * numbers each new collection from a shared counter. The copy constructor duplicates the list but
 * shares its entries.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class SubtitleDataCollection {
    public string collectionName = string.Empty;
	public List<SubtitleData> collection = new List<SubtitleData>();
    [JsonIgnore]
    private static int counter = 1;

    [JsonIgnore]
    public int collectionID;
    [JsonIgnore]
    public Transform playFromPosition = null;
    
    public SubtitleDataCollection() {
        collectionName = "New Collection " + counter;
        collectionID = counter;

        // Restarts SubtitleData's own counter at 1 for each new collection.
        SubtitleData.counter = 1;
        counter++;
    }

    /// <summary>
    /// Copies the list, not the entries, so edits to an entry show in both collections. The counter
    /// is not advanced, and playFromPosition is left null.
    /// </summary>
    public SubtitleDataCollection(SubtitleDataCollection col) {
        this.collection = new List<SubtitleData>(col.collection);
        this.collectionName = col.collectionName;
        this.collectionID = col.collectionID;
    }

    public SubtitleData NewEntry() {
        var entry = new SubtitleData();
        collection.Add(entry);
        return entry;
    }

    public SubtitleData GetSubtitleData(int id) {
        // Here id is a list index, not the entry's id field.
        return collection[id];
    }

    public void ShowCollectionData() {
        foreach (var data in collection) {
            Debug.Log(string.Format("Collection Id: {0} Data id: {1} - Text: {2} - Wait: {3} - Audio: {4}", collectionID, data.id, data.text, data.wait, data.audio));
        }
    }
}
