/*
 * Streams root objects named "Area " in and out of the scene by switching their children a few at
 * a time, so each frame spends only a set number of milliseconds on it. SetActiveAreas queues an
 * enable task for each wanted area and a disable task for every other known area. AddTask drops
 * tasks that change nothing and gathers each task's objects and rigidbodies. Update starts the
 * DoTask coroutine, which hands the head task to ProcessArea and yields when the frame budget runs
 * out. Instant requests skip the budget and are drained at once by LoadInstant.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

using SampleClassLibrary;

public class AreaObjectsManager : Singleton<AreaObjectsManager>
{
    #region Private Variables
    public string LastActivatedAreaTriggerName { get; set; }
    /// <summary>
    /// True when no DoTask run is active; Update starts a new coroutine only while it is true, and
    /// DoTask and LoadInstant keep it false while they work.
    /// </summary>
    bool tasksDone;
    [HideInInspector]
    public List<GameObject> areaObjects = new List<GameObject>();

    [SerializeField]
    List<GameObject> startingActive = new List<GameObject>();

 

    /// <summary>
    /// One queued enable or disable of one area: objects holds transforms still to switch,
    /// processedObjects those already switched, rigidbodies the bodies kept kinematic while the
    /// task runs.
    /// </summary>
    class AreaTask
    {
        /// <summary>
        /// Set by InitializeTask, so the rigidbodies are frozen once per task.
        /// </summary>
        public bool started = false;
        public GameObject area;
        public bool enable;
        public bool instant = false;
        public List<Transform> objects = new List<Transform>();
        public List<Transform> processedObjects = new List<Transform>();
        public List<Rigidbody> rigidbodies = new List<Rigidbody>();
    }


    /// <summary>
    /// Per-frame budget in milliseconds, compared against stopWatch; SetActiveAreas overwrites it
    /// on each call.
    /// </summary>
    int maxElapsedMilliseconds = 2;
    /// <summary>
    /// An object that alone took longer than this to switch, as measured by objectStopWatch, is
    /// recorded in heavyObjects.
    /// </summary>
    float maxObjectMillisecondsWarning = 4f;
    Stopwatch stopWatch = new Stopwatch();
    Stopwatch objectStopWatch = new Stopwatch();
    List<AreaTask> taskQueue = new List<AreaTask>();
    /// <summary>
    /// Distinct "area/object" names of slow objects, reported in OnDestroy.
    /// </summary>
    List<string> heavyObjects = new List<string>();
    #endregion
    #region Public Methods
    /// <summary>
    /// Queues an enable for every known area, so no disable tasks arise, and runs them at once with
    /// a 1000 ms budget.
    /// </summary>
    public void ActivateAll()
    {
        SetActiveAreas(areaObjects.ToArray(), 1000, true);
    }

    /// <summary>
    /// Example: with areaObjects A, B, C and activeAreas [A], this queues enable A, disable B and
    /// disable C, each dropped by AddTask if redundant.
    /// </summary>
    public void SetActiveAreas(GameObject[] activeAreas, int maxMilliseconds = 1, bool instant = false)
    {
        Debug.Log("SetActiveAreas called with instant = " + instant);
        maxElapsedMilliseconds = maxMilliseconds;
        for (int i = 0; i < activeAreas.Length; i++)
        {
            AreaTask t = new AreaTask();
            t.area = activeAreas[i];
            t.enable = true;
            t.instant = instant;
            AddTask(t);
        }

        GameObject[] negativeAreas = areaObjects.Except(activeAreas).ToArray();

        for (int i = 0; i < negativeAreas.Length; i++)
        {
            AreaTask t = new AreaTask();
            t.area = negativeAreas[i];
            t.enable = false;
            t.instant = instant;
            AddTask(t);
        }

        if (instant)
        {
            // Earlier non-instant tasks still queued are made instant too, so LoadInstant drains
            // the whole queue instead of stopping at a non-instant head.
            for (int i = 0; i < taskQueue.Count; i++)
            {
                taskQueue[i].instant = true;
            }

            LoadInstant();
        }
    }

    public void CheckForAreas()
    {
        // FindObjectsOfTypeAll also returns inactive objects, so areas switched off earlier are
        // still found; the list is replaced, not merged.
        GameObject[] allObjects = Resources.FindObjectsOfTypeAll<GameObject>();
        GameObject[] newAreaObjectsArray = allObjects.Where(x => x.name.StartsWith("Area ") && x.transform.parent == null).ToArray();
        areaObjects = newAreaObjectsArray.ToList();
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// tasksDone starts true so Update may start the first run, and sounds are prepared right after
    /// the area list is filled.
    /// </summary>
    void Awake()
    {
        tasksDone = true;
        CheckForAreas();
        PrepareAreas();
    }

    /// <summary>
    /// Called before task is queued, so the loop never reaches break and ends on the last queued
    /// task for the same area. Example: with queue [enable A], a new enable A is redundant and a
    /// new disable A is not. With no queued task, the area's activeSelf decides instead.
    /// </summary>
    bool CheckIfTaskReduntant(AreaTask task)
    {
        AreaTask pendingTask = null;
        //search the queue ahead of this task for the latest pending task with the same area
        for (int i = 0; i < taskQueue.Count; i++)
        {

            if (taskQueue[i] == task)
            {
                break;
            }
            if (taskQueue[i].area == task.area)
            {
                pendingTask = taskQueue[i];

            }
        }

        //no pending task, check if current status is the same
        if (pendingTask == null)
        {
            if (task.enable && task.area.activeSelf)
            {
                return true;
            }

            if (!task.enable && !task.area.activeSelf)
            {
                return true;
            }

            return false;
        }

        //if pending the same as new task then the task is redundant
        if (pendingTask.enable == task.enable)
        {
            return true;
        }

        return false;
    }

    void AddTask(AreaTask task)
    {
        if (!CheckIfTaskReduntant(task))
        {
            taskQueue.Add(task);
            // Finds the latest earlier task on this area, the one the new task reverses.
            AreaTask pendingTask = null;
            //search the queue ahead of this task for the latest pending task with the same area
            for (int i = 0; i < taskQueue.Count; i++)
            {
                if (taskQueue[i] == task)
                {
                    break;
                }
                if (taskQueue[i].area == task.area)
                {
                    pendingTask = taskQueue[i];

                }
            }

            if (pendingTask != null)
            {
                // The new task takes over the earlier task's lists by reference, so both share
                // them; objects the earlier task already switched are added back so this task
                // switches them the other way.
                task.rigidbodies = pendingTask.rigidbodies;
                task.objects = pendingTask.objects;
                task.objects.AddRange(pendingTask.processedObjects);
            }
            else
            {
                // First task on this area: objects and rigidbodies are collected from the
                // hierarchy.
                FetchAllObjects(task);
                FetchAllNonKinematicRigidbodies(task);
            }

        }
    }

    void FetchAllNonKinematicRigidbodies(AreaTask task)
    {
        // Only bodies non-kinematic now are kept, so UnFreezeAllRigidbodies later does not release
        // bodies that were kinematic to begin with.
        task.rigidbodies = task.area.GetComponentsInChildren<Rigidbody>(true).Where(x => !x.isKinematic).ToList();
    }
    void FreezeAllRigidbodies(AreaTask task)
    {
        task.rigidbodies.ForEach(rb => { rb.isKinematic = true; });
    }
    void UnFreezeAllRigidbodies(AreaTask task)
    {
        foreach (Rigidbody rb in task.rigidbodies)
        {
            rb.isKinematic = false;
        }
    }



    public void SetStartAreas()
    {
        // Searches the scene directly rather than areaObjects, so it does not depend on
        // CheckForAreas having run.
        GameObject[] allObjects = Resources.FindObjectsOfTypeAll<GameObject>().ToArray();
        GameObject[] startAreasArray = allObjects.Where(x => x.name.StartsWith("Area ") && x.transform.parent == null).ToArray();
        var negetiveList = startAreasArray.Except(startingActive);
        foreach (GameObject area in negetiveList)
        {
            area.SetActive(false);
        }
    }

    public void EnableAllAreas()
    {
        // Switches on every root area at once, outside the task queue.
        GameObject[] allObjects = Resources.FindObjectsOfTypeAll<GameObject>().ToArray();
        GameObject[] startAreasArray = allObjects.Where(x => x.name.StartsWith("Area ") && x.transform.parent == null).ToArray();
        for (int i = 0; i < startAreasArray.Length; i++)
        {
            startAreasArray[i].SetActive(true);
        }
    }

    void Start()
    {

    }

    void PrepareAreas()
    {
        // Initializes each not yet initialized ObjectSounds under the known areas, inactive ones
        // included.
        foreach (GameObject area in areaObjects)
        {
            ObjectSounds[] sounds = area.GetComponentsInChildren<ObjectSounds>(true);
            foreach (ObjectSounds sound in sounds)
            {
                if (!sound.initialized)
                {
                    sound.EditorReset();
                    sound.Initiate();
                }
            }
        }
    }

    /// <summary>
    /// Collects the transforms ProcessArea will switch. A child with HeavyStreamedObject is not
    /// switched itself; its children are appended to the list being walked, and since the loop
    /// rereads Count they are visited too. Inactive children are skipped and stay off.
    /// </summary>
    void FetchAllObjects(AreaTask task)
    {
        if (task.enable)
        {

            List<Transform> allChildren = task.area.transform.GetAllChildren();
            for (int i = 0; i < allChildren.Count; i++)
            {
                Transform t = allChildren[i];

                if (t.gameObject.activeSelf)
                {
                    HeavyStreamedObject heavy = t.GetComponent<HeavyStreamedObject>();

                    if (heavy != null)
                    {
                        allChildren.AddRange(t.transform.GetAllChildren());
                    }
                    else
                    {
                        // Each collected child is switched off before the area is activated, so
                        // activating the area does not bring the whole hierarchy in at once;
                        // ProcessArea turns them back on over several frames.
                        task.objects.Add(t);
                        t.gameObject.SetActive(false);
                    }
                }
            }

            task.area.SetActive(true);
        }
        else
        {
            List<Transform> allChildren = task.area.transform.GetAllChildren();
            for (int i = 0; i < allChildren.Count; i++)
            {
                Transform t = allChildren[i];

                if (t.gameObject.activeSelf)
                {
                    HeavyStreamedObject heavy = t.GetComponent<HeavyStreamedObject>();

                    if (heavy != null)
                    {
                        allChildren.AddRange(t.transform.GetAllChildren());
                    }
                    else
                    {
                        // For a disable the children stay on for now; ProcessArea switches them
                        // off gradually.
                        task.objects.Add(t);
                    }
                }
            }
            task.objects.AddRange(allChildren.Where(x => x.gameObject.activeSelf));
        }
    }

    void InitializeTask(AreaTask task)
    {
        // Freezing makes the bodies kinematic, so physics does not move them while the area is
        // only partly switched.
        task.started = true;
        if (task.enable)
        {
            FreezeAllRigidbodies(task);
        }
        else
        {
            FreezeAllRigidbodies(task);
        }
    }


    bool IsOutOfTime()
    {
        // stopWatch restarts at each DoTask pass and after each yield in ProcessArea, so this
        // measures the current frame's work.
        return stopWatch.Elapsed.TotalMilliseconds > maxElapsedMilliseconds;
    }

    IEnumerator DoTask()
    {
        // Handles one head task per pass; the loop goes on only while the next head is instant,
        // otherwise the run ends and Update starts a fresh one the next frame.
        while (!tasksDone)
        {
            stopWatch.Reset();
            stopWatch.Start();
            AreaTask task = taskQueue[0];
            if (!task.started)
            {
                InitializeTask(task);
            }

            yield return StartCoroutine(ProcessArea(task));

            // If the task left the queue while this coroutine was suspended, such as when
            // LoadInstant completed it, the run ends here.
            if (!taskQueue.Contains(task))
            {
                yield break;
            }

            // ProcessArea clears objects when it reaches its end, so this is where the task
            // completes.
            if (task.objects.Count == 0)
            {
                UnFreezeAllRigidbodies(task);

                if (!task.enable)
                {
                    // The area is hidden first and its switched children turned back on, so they
                    // are active again inside the inactive area and a later enable collects them.
                    task.area.SetActive(false);

                    for (int i = 0; i < task.processedObjects.Count; i++)
                    {
                        task.processedObjects[i].gameObject.SetActive(true);
                    }
                }
                else
                {
                    // An enable that took over a pending disable finds its area already hidden.
                    task.area.SetActive(true);
                }
                taskQueue.RemoveAt(0);
            }

            // Example: after enabling A with [disable B, not instant] left, tasksDone becomes true
            // and the next Update starts a new run for B.
            tasksDone = !((taskQueue.Count > 0) && taskQueue[0].instant);
        }
    }

    /// <summary>
    /// Example: with a 1 ms budget, objects are switched until more than 1 ms has passed since
    /// stopWatch started, then the rest continue next frame; instant tasks never yield.
    /// </summary>
    IEnumerator ProcessArea(AreaTask task)
    {
        Debug.Log("Start Processing: " + task.area.name);

        objectStopWatch.Reset();
        objectStopWatch.Start();

        int processedbjects = 0;

        for (int i = 0; i < task.objects.Count; i++)
        {
            objectStopWatch.Reset();
            objectStopWatch.Start();
            task.objects[i].gameObject.SetActive(task.enable);
            processedbjects++;
            if (IsOutOfTime() && !task.instant)
            {
                // Checked only when a yield is due, so a slow object is noticed only if it also
                // pushed the frame over budget.
                if (objectStopWatch.Elapsed.TotalMilliseconds > maxObjectMillisecondsWarning)
                {
                    string thisName = task.area.gameObject.name + "/" + task.objects[i].gameObject.name;
                    if (!heavyObjects.Contains(thisName))
                    {
                        heavyObjects.Add(thisName);
                    }

                    if (Debug.isDebugBuild)
                    {
                        Debug.LogWarning("Spent too long streaming in " + thisName + ". ms: " + objectStopWatch.Elapsed.TotalMilliseconds + ". Usually this means this object contains a lot of children or rigidbodies. Consider adding HeavyStreamedObject script to this object or prefab.", task.objects[i]);
                    }
                }

                yield return null;
                stopWatch.Reset();
                stopWatch.Start();


            }
        }

        // Keeping switched objects in processedObjects lets a later reversing task pick them up in
        // AddTask.
        task.processedObjects.AddRange(task.objects);
        task.objects.Clear();
    }


    /// <summary>
    /// Runs queued tasks synchronously within this call, with the same finishing steps as DoTask,
    /// until the queue is empty or its head is not instant.
    /// </summary>
    void LoadInstant()
    {
        if (taskQueue.Count <= 0)
        {
            return;
        }

        tasksDone = false;
        while (!tasksDone)
        {
            AreaTask task = taskQueue[0];

            if (!task.started)
            {
                InitializeTask(task);
            }

            int processedbjects = 0;

            for (int i = 0; i < task.objects.Count; i++)
            {
                objectStopWatch.Reset();
                objectStopWatch.Start();

                task.objects[i].gameObject.SetActive(task.enable);

                processedbjects++;

            }

            task.processedObjects.AddRange(task.objects);
            task.objects.Clear();
            UnFreezeAllRigidbodies(task);

            if (!task.enable)
            {
                task.area.SetActive(false);
                for (int i = 0; i < task.processedObjects.Count; i++)
                {
                    task.processedObjects[i].gameObject.SetActive(true);
                }
            }
            else
            {
                task.area.SetActive(true);
            }

            taskQueue.RemoveAt(0);

            tasksDone = !((taskQueue.Count > 0) && taskQueue[0].instant);
        }
    }




    public void Update()
    {

        if (taskQueue.Count == 0)
        {
            return;
        }

        if (tasksDone)
        {
            // Cleared before starting so the next frame does not start a second coroutine.
            tasksDone = false;

            StartCoroutine(DoTask());
        }
    }

    void OnDestroy()
    {
        if (heavyObjects.Count == 0)
        {
            return;
        }

        // Lists the slow objects in one warning, numbered from 0, in debug builds only.
        string message = "Found " + heavyObjects.Count + " heavy objects in this level. Click this message for a list.\n";
        for (int i = 0; i < heavyObjects.Count; i++)
        {
            string s = heavyObjects[i];
            message += (i + ": " + s + "\n");
        }

        if (Debug.isDebugBuild)
        {
            Debug.LogWarning(message);
        }
    }


    #endregion
}
