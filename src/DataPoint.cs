/*
 * Defines the labelled values that telemetry collects and writes out as comma-separated lines.
 * Each subclass keeps one kind of value: a running int or float sum, a list averaged at export, or
 * a timer that adds frame time while active. Each subclass overrides ExportData to put that value
 * in the second column, ahead of group and extra info. The base ExportData writes only name, group
 * and extra info.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataPoint {
    public string name;
    public string mGroup;
    public string mAdditionalInfo;
    public virtual string ExportData() {
        return (name + "," + mGroup + "," + mAdditionalInfo);
    }
}

public class DataPointInt : DataPoint
{
    private int data;
    public int Data
    {
        get { return data; }
    }

    /// <summary>
    /// Starts at zero. When group and additionalInfo are left at their defaults, the last two CSV
    /// columns are empty.
    /// </summary>
    public DataPointInt(string label, string group = "", string additionalInfo = "") {
        name = label;
        data = 0;
        mGroup = group;
        mAdditionalInfo = additionalInfo;
    }

    public void Increment(int value = 1) {
        data += value;
    }

    public override string ExportData() {
        return (name + "," + data.ToString() + "," + mGroup + "," + mAdditionalInfo);
    }
}

public class DataPointFloat : DataPoint
{
    private float data;

    public float Data
    {
        get { return this.data; }
    }

    public DataPointFloat(string label, string group = "", string additionalInfo = "") {
        name = label;
        data = 0;
        mGroup = group;
        mAdditionalInfo = additionalInfo;
    }

    public void Increment(float value) {
        data += value;
    }

    public override string ExportData() {
        // Written in the invariant culture, so a comma decimal separator cannot break the CSV
        // columns.
        return (name + "," + data.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + mGroup + "," + mAdditionalInfo);
    }
}

public class DataPointAverageInt : DataPoint
{
    List<int> data;
    
    public DataPointAverageInt(string label, string group = "", string additionalInfo = "") {
        name = label;
        data = new List<int>();
        mGroup = group;
        mAdditionalInfo = additionalInfo;
    }

    public void AddNewValue(int value) { 
        data.Add(value);
    }

    /// <summary>
    /// Sums the values and then divides as integers, so the mean is truncated: 3, 4 and 4 give 11 /
    /// 3 = 3. An empty list exports 0 instead of dividing by zero.
    /// </summary>
    public override string ExportData() {
        int total = 0;
        for (int i = 0; i < data.Count; i++) {
            total += data[i];
        }
        if (data.Count > 0)
            total = total / data.Count;
        return (name + "," + total.ToString() + "," + mGroup + "," + mAdditionalInfo);
    }
}

public class DataPointAverageFloat : DataPoint
{
    List<float> data;
    
    public DataPointAverageFloat(string label, string group = "", string additionalInfo = "") {
        name = label;
        data = new List<float>();
        mGroup = group;
        mAdditionalInfo = additionalInfo;
    }

    public void AddNewValue(float value) { 
        data.Add(value);
    }

    /// <summary>
    /// Float mean, for example 1.5 and 2 export 1.75. An empty list exports 0.
    /// </summary>
    public override string ExportData() {
        // average the data
        float total = 0;
        for (int i = 0; i < data.Count; i++) {
            total += data[i];
        }
        if (data.Count > 0)
            total = total / data.Count;
        return (name + "," + total.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + mGroup + "," + mAdditionalInfo);
    }
}

public class DataPointTimer : DataPoint
{
    private float data;
    private bool active;
    
    public DataPointTimer(string label, bool state = true, string group = "", string additionalInfo = "") {
        name = label;
        data = 0f;
        active = state;
        mGroup = group;
        mAdditionalInfo = additionalInfo;
    }

    /// <summary>
    /// Time is added only while active, so SetActiveTimer(false) freezes the total. TelemetrySystem
    /// calls this every frame with Time.deltaTime.
    /// </summary>
    public void UpdateTimer(float deltaTime) {
        if (active) {
            data += deltaTime;
        }
    }

    public void SetActiveTimer(bool newState) {
        active = newState;
    }

    public override string ExportData() {
        return (name + "," + data.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + mGroup + "," + mAdditionalInfo);
    }
}
