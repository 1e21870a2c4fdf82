/*
 * A lazily created single instance that answers experiment membership by searching the config's
 * experiment ids.
 */
using System;

public class ExperimentMgr
{
    static ExperimentMgr m_instance;

    public static ExperimentMgr GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new ExperimentMgr();
        }
        return m_instance;
    }

    /// <summary>Whether the id is among the config's experiments.</summary>
    public bool inExperiment(string id)
    {
        // An exact, case-sensitive match against the list read through
        // ConfigJSONReader.Experiments on each call.
        return Array.IndexOf(ConfigJSONReader.Experiments, id) >= 0;
    }
}
