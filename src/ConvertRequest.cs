/*
 * Serializable holders for a conversion response: status, query, info and numeric result.
 */
using UnityEngine;

[System.Serializable]
public class ConvertRequest
{
    public bool success;
    public string terms;
    public string privacy;
    public ConvertPoint query;
    public ConvertInfo info;
    public double result;
}

[System.Serializable]
public class ConvertInfo
{
    /// <summary>
    /// Stored as a 32-bit int, so larger values won't fit.
    /// </summary>
    public int timestamp;
    public double quote;
}
