/*
 * Wraps a copy of a subtitle collection for editing, together with a selection flag, and edits its
 * entry list by entry id: adding, inserting, removing, selecting and moving. New entries receive
 * GetHighestIDValue, which is one more than the largest id present, so ids stay distinct even
 * after removals or moves change the order. Because the wrapped list is a copy, adding or removing
 * entries leaves the source collection's list unchanged, though existing entries are shared.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SubtitleEditorDataCollection {
    public SubtitleDataCollection collection;
    public bool isSelected;

    public SubtitleEditorDataCollection(SubtitleDataCollection collection) {
        this.collection = new SubtitleDataCollection(collection);
    }

    /// <summary>
    /// With setFocus, the new entry is selected and all others are deselected.
    /// </summary>
    public SubtitleData NewEntry(bool setFocus = true) {
        var data = new SubtitleData();
        data.id = GetHighestIDValue();
        collection.collection.Add(data);
        if (setFocus) {
            SelectData(data.id);
        }
        return data;
    }

    /// <summary>
    /// Leaves the selection unchanged.
    /// </summary>
    public SubtitleData NewEntryWithData(string subtitle, string audio) {
        var data = new SubtitleData();
        data.id = GetHighestIDValue();
        collection.collection.Add(data);
        data.text = subtitle;
        data.audio = audio;
        return data;
    }

    /// <summary>
    /// pos is a list position from 0 to Count and is independent of the ids.
    /// </summary>
    public SubtitleData NewEntryAtPosition(int pos, bool setFocus = true) {
        var data = new SubtitleData();
        data.id = GetHighestIDValue();
        collection.collection.Insert(pos, data);
        if (setFocus) {
            SelectData(data.id);
        }
        return data;
    }

    public void Remove(int dataID) {
        // An unknown id finds null and removes nothing.
        collection.collection.Remove(collection.collection.Find(col => col.id == dataID));
    }

    /// <summary>
    /// Sets the matching entry first, then clears every other entry, so at most that one stays
    /// selected.
    /// </summary>
    public void SelectData(int id) {
        collection.collection.Find(sel => sel.id == id).isSelected = true;
        foreach (var data in collection.collection) {
            if (data.id != id) {
                data.isSelected = false;
            }
        }
    }

    /// <summary>
    /// Swaps the entry with the previous one. Returns false for the first position or for an
    /// unknown id, which leaves the index at -1.
    /// </summary>
    public bool MoveUp(int dataID) {
        SubtitleData data = null;
        int dataIndex = -1;
        for (int i = 0; i < collection.collection.Count; i++) {
            if (collection.collection[i].id == dataID) {
                dataIndex = i;
                data = collection.collection[i];
                break;
            }
        }

        if (dataIndex <= 0) {
            return false;
        }
        else {
            collection.collection.RemoveAt(dataIndex);
            collection.collection.Insert(dataIndex - 1, data);
            return true;
        }
    }

    public bool MoveDown(int dataID) {
        SubtitleData data = null;
        int dataIndex = -1;
        for (int i = 0; i < collection.collection.Count; i++) {
            if (collection.collection[i].id == dataID) {
                dataIndex = i;
                data = collection.collection[i];
                break;
            }
        }

        // Count - 1 is the last index, so the last entry and unknown ids return false. For
        // example, with 3 entries only indexes 0 and 1 can move down.
        if (dataIndex < 0 || dataIndex >= collection.collection.Count - 1) {
            return false;
        }
        else {
            collection.collection.RemoveAt(dataIndex);
            collection.collection.Insert(dataIndex + 1, data);
            return true;
        }
    }
    /// <summary>
    /// An empty list gives -1 + 1 = 0, and ids 0, 4 and 2 give 5. Gaps left by removals are not
    /// reused.
    /// </summary>
    public int GetHighestIDValue() {
        int highestValue = -1;
        foreach (var data in collection.collection) {
            if (data.id > highestValue) {
                highestValue = data.id;
            }
        }
        return highestValue + 1;
    }
}
