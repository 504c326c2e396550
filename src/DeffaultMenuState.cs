/*
 * Menu start-state asset; OnEnable resets both panels to Deffault and chestPage to 0 each time the
 * asset is enabled.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DeffaulMenuState", menuName = "Additional/Create Deffaul Menu State")]
public class DeffaultMenuState   : ScriptableObject
{
    public ItemCellType leftPanel;
    public ItemCellType rightPanel;
    public int chestPage;

    private void OnEnable()
    {
        leftPanel = ItemCellType.Deffault;
        rightPanel = ItemCellType.Deffault;
        chestPage = 0;
    }
}
