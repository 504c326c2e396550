using System;

/// <summary>
/// The server's answer to the version check.
/// </summary>
[Serializable]
public class ServerStatus
{
    public bool serverAvailable;
    public string serverVersion;
    public string description;
    public float serverTimer;
}
