/*
 * Keeps one persistent telemetry object that holds five lists of labelled data points and writes
 * them all to a CSV file on request or when destroyed. The instance getter finds an existing
 * component or instantiates the Telemetry prefab from Resources, unless the application is
 * quitting. Awake keeps the first instance and destroys any later copy. Callers create a point
 * under a label, then update it by that label; an update on a label never created is silently
 * ignored. Timers advance every frame, and Start creates a Total Playtime timer.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;

public class TelemetrySystem : MonoBehaviour {
    private static TelemetrySystem _instance;
    /// <summary>
    /// Set on quit, so later calls to the getter return the existing instance or null instead of
    /// creating a new object during shutdown.
    /// </summary>
    private static bool quitGame = false;
    public bool ExportDataOnDeletion;

    public static TelemetrySystem instance {
        get
        {
            if(!_instance && !quitGame)
            {
                _instance = FindObjectOfType<TelemetrySystem>();

                if(!_instance)
                {
                    // Needs a prefab named Telemetry in a Resources folder that carries this
                    // component.
                    GameObject obj = Instantiate(Resources.Load<GameObject>("Telemetry"));
                    _instance = obj.GetComponent<TelemetrySystem>();
                    DontDestroyOnLoad(obj);
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Handles an object placed in a scene: the first one becomes the instance and survives scene
    /// loads, and any other copy is destroyed at once.
    /// </summary>
    private void Awake()
    {
        if (!_instance)
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (_instance != this) DestroyImmediate(this.gameObject);
    }

    private void OnApplicationQuit()
    {
        quitGame = true;
        // Destroys this component, not its GameObject. That runs OnDestroy, which exports the data
        // when ExportDataOnDeletion is set.
        Destroy(this);
    }

    List<DataPointInt> dpInts = new List<DataPointInt>();

    List<DataPointFloat> dpFloats = new List<DataPointFloat>();

    List<DataPointAverageInt> dpAvgInts = new List<DataPointAverageInt>();
    List<DataPointAverageFloat> dpAvgFloats = new List<DataPointAverageFloat>();

    List<DataPointTimer> dpTimers = new List<DataPointTimer>();

    // Start is called before the first frame update
    void Start()
    {
        CreateDataPointTimer("Total Playtime", true);
    }

    // Update is called once per frame
    void Update() {
        foreach(DataPointTimer dp in dpTimers) {
            dp.UpdateTimer(Time.deltaTime);
        }
    }

    /// <summary>
    /// Linear search by label that updates only the first match. The Create methods keep labels
    /// unique within one list, but the same label can still exist in different lists.
    /// </summary>
    public void IncrementDataPointInt(string label, int value = 1) {

        foreach (var i in dpInts) {
            if (i.name == label) { i.Increment(value); return; }
        }
    }

    public void IncrementDataPointFloat(string label, float value)
    {
        foreach (var f in dpFloats) {
            if (f.name == label) {
                f.Increment(value); return;
            }
        }
    }

    public void AddNewValueForDataAverageInt(string label, int value) {

        foreach (var i in dpAvgInts) {
            if (i.name == label) { i.AddNewValue(value); return; }
        }
    }
    public void AddNewValueForDataAverageFloat(string label, int value) {

        foreach (var i in dpAvgFloats) {
            if (i.name == label) {
                i.AddNewValue(value); return;
            }
        }
    }

    public void ChangeStateOfTimer(string label, bool state)
    {
        foreach (var i in dpTimers)
        {
            if(i.name == label) { i.SetActiveTimer(state); return; }
        }
    }



    /// <summary>
    /// Creating a label that already exists does nothing, so the group and extra info from the
    /// first call stay in place.
    /// </summary>
    public void CreateDataPointInt(string label, string group = "", string additionalInfo = "")
    {

        foreach (var dp in dpInts)
        {
            if (dp.name == label)
            {
                return;
            }
        }


        DataPointInt newData = new DataPointInt(label, group, additionalInfo);

        dpInts.Add(newData);
    }

    public void CreateDataPointFloat(string label, string group = "", string additionalInfo = "")
    {

        foreach(DataPointFloat dp in dpFloats)
        {
            if (dp.name == label) {
                return;
            }
        }


        DataPointFloat newData = new DataPointFloat(label, group, additionalInfo);

        dpFloats.Add(newData);
    }

    /// <summary>
    /// Average points take no group or extra info, so their last two CSV columns are empty.
    /// </summary>
    public void CreateDataPointAverageInt(string label)
    {
        foreach (var dp in dpAvgInts)
        {
            if (dp.name == label)
            {
                return;
            }
        }


        DataPointAverageInt newData = new DataPointAverageInt(label);

        dpAvgInts.Add(newData);
    }

    public void CreateDataPointAverageFloat(string label)
    {
        foreach (var dp in dpAvgFloats)
        {
            if (dp.name == label)
            {
                return;
            }
        }


        DataPointAverageFloat newData = new DataPointAverageFloat(label);

        dpAvgFloats.Add(newData);
    }

    public void CreateDataPointTimer(string label, bool state, string group = "", string additionalInfo = "")
    {
        foreach(var dp in dpTimers)
        {
            if (dp.name == label) { 
                return;
            }
        }


        DataPointTimer newData = new DataPointTimer(label, state, group, additionalInfo);

        dpTimers.Add(newData);
    }

    /// <summary>
    /// Returns null when no point has this label.
    /// </summary>
    public DataPointInt FindDataPointInt(string label) {
        return dpInts.Find(point => {
            return point.name == label;
        });
    }

    public DataPointFloat FindDataPointFloat(string label) {

        return dpFloats.Find(point => {
            return point.name == label;
        });
    }



    /// <summary>
    /// Writes to the application's data path, using a file name stamped with the local time to the
    /// minute. Because append is false, two exports in the same minute overwrite one file. Each
    /// list is sorted by name, then written in a fixed block order: timers, ints, floats, float
    /// averages, int averages, one line per point.
    /// </summary>
    public void ExportToCSV()
    {
        // Example path: dadatapath + /data get current date.
        TextWriter tw = new StreamWriter(Application.dataPath+"/" + "PlaytestData_" + System.DateTime.Now.ToString("MMM-dd-yy_HH-mm") + ".csv", false);


        // sort the lists alphabetically
        dpTimers.Sort((DataPointTimer dp1, DataPointTimer dp2) => string.Compare(dp1.name, dp2.name));
        dpInts.Sort((DataPointInt dp1, DataPointInt dp2) => string.Compare(dp1.name, dp2.name));
        dpFloats.Sort((DataPointFloat dp1, DataPointFloat dp2) => string.Compare(dp1.name, dp2.name));
        dpAvgFloats.Sort((DataPointAverageFloat dp1, DataPointAverageFloat dp2) => string.Compare(dp1.name, dp2.name));
        dpAvgInts.Sort((DataPointAverageInt dp1, DataPointAverageInt dp2) => string.Compare(dp1.name, dp2.name));


        foreach (DataPointTimer dp in dpTimers) {
            tw.WriteLine(dp.ExportData());
        }

        foreach (DataPointInt dp in dpInts) {
            tw.WriteLine(dp.ExportData());
        }

        foreach (DataPointFloat dp in dpFloats) {
            tw.WriteLine(dp.ExportData());
        }

        foreach (DataPointAverageFloat dp in dpAvgFloats) {
            tw.WriteLine(dp.ExportData());
        }

        foreach (DataPointAverageInt dp in dpAvgInts) {
            tw.WriteLine(dp.ExportData());
        }

        tw.Close();
    }

    /// <summary>
    /// Because OnApplicationQuit destroys this component, this flag alone decides whether the data
    /// is saved at shutdown.
    /// </summary>
    private void OnDestroy() {
        if (ExportDataOnDeletion) {
            ExportToCSV();
        }
    }
}
