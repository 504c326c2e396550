using UnityEngine;

/// <summary>
/// Attribute class to allow us to create a custom inspector view for a field.
/// </summary>
public class SoundBarAttribute : PropertyAttribute
{

}
