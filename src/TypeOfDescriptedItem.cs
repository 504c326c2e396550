/*
 * Serializable pair of a localized name and description, built by LocalizationDictionary for each
 * key; the getters return the fields unchanged.
 */
using UnityEngine;

[System.Serializable]
public class TypeOfDescriptedItem
{
    public string name;
    public string description;

    public TypeOfDescriptedItem()
    {
    }

    public TypeOfDescriptedItem(string _name, string _description)
    {
        name = _name;
        description = _description;
    }

    public string GetName()
    {
        return name;
    }

    public string GetDescription()
    {
        return description;
    }

}
