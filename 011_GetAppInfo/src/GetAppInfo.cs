using UnityEngine;

/// <summary>
/// Class for getting information about apps
/// </summary>
public class GetAppInfo
{
    // Constructor
    public GetAppInfo()
    {
        // Logs once per instance, so each construction writes a message.
        Initilized();
    }

    public bool CheckInstalledApp(string APPID)
    {
        return CheckApps(APPID);
    }

    private void Initilized()
    {
        Debug.Log("Initilized on AppCheck");
    }
    
    private bool CheckApps(string APP)
    {
        // Always returns false, whatever the identifier, including null or empty; every app reads
        // as not installed.
        return false;
    }

}
