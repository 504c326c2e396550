using System;

/// <summary>
/// One technology of the player and how far the player has got with it.
/// </summary>
[Serializable]
public class CurrentPlayerTechnology
{
    public int id;
    public TechnologyState technologyState;

    public CurrentPlayerTechnology(int id)
    {
        this.id = id;
    }
}
