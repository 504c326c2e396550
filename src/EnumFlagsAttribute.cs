using UnityEngine;

/// <summary>
/// Attribute class of show our enums as checkboxes!
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute { }
