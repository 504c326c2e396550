/*
 * An asset holding two dialog lists, both starting empty. PlotController looks up questID entries
 * in beginQuestDialogs.
 */
using UnityEngine;

using System.Collections.Generic;
[CreateAssetMenu(menuName = "Quests/CreateDialogsStorage", fileName = "DialogsStorage")]
[System.Serializable]
public class DialogsStorage : ScriptableObject
{
    public List<Dialog> beginQuestDialogs = new List<Dialog>();
    public List<Dialog> AdditionalDialogs = new List<Dialog>();
}
