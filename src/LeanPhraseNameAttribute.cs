using UnityEngine;

/// <summary>
/// This class allows us to store the safe-selected Lean Phrase name
/// </summary>
public class LeanPhraseNameAttribute : PropertyAttribute
{
}
