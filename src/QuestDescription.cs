/*
 * Serializable data for quest description pages: each quest ID maps to an ordered list of blocks,
 * each with a layout mode, an image name and a text key. The asset can fill itself from the JSON
 * in s.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum DescriptionMode
{
    HeaderText,
    LeftText,
    RightText,
    WideText,
    WideImage
}

[Serializable]
public class QuestDescriptionData
{
    public DescriptionMode mode;
    public string imageName;
    public string textKey;
}

[Serializable]
public class QuestDescription
{
    public int questID;
    public List<QuestDescriptionData> descriptions;
}

[Serializable]
[CreateAssetMenu(fileName = "QuestDescriptions", menuName = "Quests/QuestDescriptions")]
public class QuestDescriptionsSrotage : ScriptableObject
{
    public string s;
    public List<QuestDescription> questDescriptions;

    [ContextMenu("Fill")]
    public void TryFillData()
    {
        // Overwrites this asset's fields, including the list, with whatever the JSON in s holds.
        JsonUtility.FromJsonOverwrite(s, this);
    }
}
