// Stand-in for the AppMetrica analytics plugin (the service is not here): reported events are kept in
// order to be read back; EngineHost.Reset gives a fresh one.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AppMetrica
{
    static AppMetrica instance;

    static AppMetrica()
    {
        EngineHost.Resetting += () => instance = null;
    }

    public static AppMetrica Instance
    {
        get
        {
            if (instance == null)
                instance = new AppMetrica();
            return instance;
        }
    }

    /// <summary>The events reported (name, parameters or null), in order (tests read them).</summary>
    public readonly List<KeyValuePair<string, Hashtable>> ReportedEvents = new List<KeyValuePair<string, Hashtable>>();

    public void ReportEvent(string message)
    {
        ReportEvent(message, null);
    }

    public void ReportEvent(string message, Hashtable parameters)
    {
        ReportedEvents.Add(new KeyValuePair<string, Hashtable>(message, parameters));
    }
}
