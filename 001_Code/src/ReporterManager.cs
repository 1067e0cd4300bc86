/*
 * Turns the Reporter and its message receiver on in development builds and the editor, and off
 * otherwise; both fields must be assigned.
 */
using UnityEngine;

public class ReporterManager : MonoBehaviour
{
    public Reporter Reporter;
    public ReporterMessageReceiver ReporterMessageReceiver;

    void Start ()
    {
        if (Debug.isDebugBuild)
        {
            Reporter.enabled = true;
            ReporterMessageReceiver.enabled = true;
        }
        else
        {
            Reporter.enabled = false;
            ReporterMessageReceiver.enabled = false;
        }
    }
}
