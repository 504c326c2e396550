using System;

/// <summary>
/// Saved data of one restorable object, under its key.
/// </summary>
[Serializable]
public class RestorableObjectData
{
    public string objectKey;
    public string objectData;

    public RestorableObjectData(string objectKey, string objectData)
    {
        this.objectKey = objectKey;
        this.objectData = objectData;
    }
}
