/*
 * Shows one ship deck at a time in building mode and restores the normal view afterwards. meshes,
 * floors and colliders are per-deck lists whose index grows upward, with the top deck last.
 * SetFloor(int) hides everything, then shows the chosen deck's mesh and every floor up to it, and
 * moves the camera height. ExitBuildingMode restores the top floor from upperActive, which
 * EnterBuildingMode records.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class FloorsManager : MonoBehaviour
{
    public PlayerShipStuffStorage ship;
    public List<MeshInteraction> meshes;
    public List<GameObject> floors;
    public List<GameObject> colliders;

    //информация о палубе нахождения игрока
    public int playerFloorIndex;
    //навигация
    public int currentFloorIndex;
    public bool upperActive;

    public void Start()
    {
        // The player starts on the highest deck in the ship's deck list.
        playerFloorIndex = ship.decks.shipFloors.Count - 1;
    }

    public void OnEnable()
    {
        // Registers itself on the ship only while enabled.
        ship.floorsManager = this;
    }
    public void OnDisable()
    {
        ship.floorsManager = null;
    }

    public void EnterBuildingMode()
    {
        //для сохранения верхней палубы
        if (floors[floors.Count - 1].activeInHierarchy)
        {
            upperActive = true;
        }
        else
        {
            upperActive = false;
        }

        //отображение текущей
        currentFloorIndex = playerFloorIndex;
        SetFloor(playerFloorIndex);
    }

    public void SetFloor(int floorIndex)
    {
        //выключаем всё
        DeactivateEverything();
        //вкl мэш и пол по индексу
        meshes[floorIndex].gameObject.SetActive(true);
        // Tweens only the camera height through the main camera's Dragger, which pauses touch
        // panning until the move ends.
        Camera.main.GetComponent<Dragger>().SetCameraPos(meshes[floorIndex].transform.position.y);
        // Floors from 0 up to the index are shown, so lower decks stay visible: index 2 shows
        // floors 0, 1 and 2.
        SetCollectionToIndex(floors, true, floorIndex);
    }

    public void DeactivateEverything()
    {
        SetMeshes(false);
        SetFloor(false);
        SetCollider(false);
    }

    public void SetMeshes(bool active)
    {
        for (int i = 0; i < meshes.Count; i++)
        {
            meshes[i].gameObject.SetActive(active);
        }
    }

    public void SetFloor(bool active)
    {
        for (int i = 0; i < floors.Count; i++)
        {
            floors[i].SetActive(active);
        }
    }

    public void SetCollider(bool active)
    {
        for (int i = 0; i < colliders.Count; i++)
        {
            colliders[i].SetActive(active);
        }
    }

    /// <summary>
    /// Touches entries 0 to index inclusive, so index must be below coll.Count.
    /// </summary>
    public void SetCollectionToIndex(List<GameObject> coll, bool active, int index)
    {
        for (int i = 0; i <= index; i++)
        {
            coll[i].SetActive(active);
        }
    }

    public void ExitBuildingMode()
    {
        //выключаем всё
        DeactivateEverything();
        //вк. всё
        SetCollider(true);

        // Colliders of every deck come back, but floors only up to the player's deck.
        SetCollectionToIndex(floors, true, playerFloorIndex);
        //для сохранения верхней палубы
        if(upperActive)
        {
            floors[floors.Count - 1].SetActive(true);
        }
    }   

    public void UpFloor()
    {
        //границы
        if (currentFloorIndex >= meshes.Count - 1)
        {
            return;
        }
        //проверка разблокировки
        if(!meshes[currentFloorIndex+1].Unlocked)
        {
            return;
        }

        currentFloorIndex++;
        SetFloor(currentFloorIndex);
    }
    public void DownFloor()
    {
        //границы
        if (currentFloorIndex <= 0)
        {
            return;
        }
        //проверка разблокировки
        if (!meshes[currentFloorIndex - 1].Unlocked)
        {
            return;
        }
        currentFloorIndex--;
        SetFloor(currentFloorIndex);
    }
}
