/*
 * An empty ScriptableObject type that can be created from the editor's Create menu.
 */
using UnityEngine;

[CreateAssetMenu]
public class DisplayerbleObjectSO : ScriptableObject
{
    
}
