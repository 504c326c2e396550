using UnityEngine;

/// <summary>
/// Provides support for print to the Console Pro window 
/// </summary>
public static class ConsoleProDebug
{
	/// <summary>
	/// Print to the Console with a specific log filter
	/// </summary>
	/// <param name="inLog">Log info</param>
	/// <param name="inFilterName">Name of Console Pro filter</param>
	public static void LogToFilter(string inLog, string inFilterName)
	{
		// Goes through Debug.Log, so it also reaches the Unity console. The trailing CPAPI line
		// names the filter.
		Debug.Log(inLog + "\nCPAPI:{\"cmd\":\"Filter\" \"name\":\"" + inFilterName + "\"}");
	}

	/// <summary>
	/// Print to the Watch Console
	/// </summary>
	/// <param name="inName">Name of watch variable</param>
	/// <param name="inValue">Value of watch variable</param>
	public static void Watch(string inName, string inValue)
	{
		// The value shows as "name : value". The command line repeats the name as the watch key.
		Debug.Log(inName + " : " + inValue + "\nCPAPI:{\"cmd\":\"Watch\" \"name\":\"" + inName + "\"}");
	}

	public static void Clear()
	{
	}
}
