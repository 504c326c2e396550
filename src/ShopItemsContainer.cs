/*
 * Selects the shop items for one page, either by the hot flag or by a single category, and
 * reorders them for row layout. Each Select method filters the shared shopItems list and then
 * calls Sort. Sort orders the items descending and moves to the front as many leading entries as
 * there are super packs. It then interleaves packs with groups of up to four items taken from the
 * end.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShopItemsContainer
{
    public List<IShopItem> shopItems = new List<IShopItem>();
    public List<IShopItem> SelectHot()
    {
        List<IShopItem> selectedItems = new List<IShopItem>();

        for (int i = 0; i < shopItems.Count; i++)
        {
            if (shopItems[i].Hot)
                selectedItems.Add(shopItems[i]);
        }

        Sort(ref selectedItems);

        return selectedItems;
    }

    public List<IShopItem> SelectEquipmant()
    {
        List<IShopItem> selectedItems = new List<IShopItem>();

        for (int i = 0; i < shopItems.Count; i++)
        {
            if (shopItems[i].ShopItemCategory == ShopItemCategory.Equipmant)
                selectedItems.Add(shopItems[i]);
        }

        Sort(ref selectedItems);

        return selectedItems;
    }

    public List<IShopItem> SelectResource()
    {
        List<IShopItem> selectedItems = new List<IShopItem>();

        for (int i = 0; i < shopItems.Count; i++)
        {
            if (shopItems[i].ShopItemCategory == ShopItemCategory.Resource)
                selectedItems.Add(shopItems[i]);
        }

        Sort(ref selectedItems);

        return selectedItems;
    }

    public List<IShopItem> SelectCoin()
    {
        List<IShopItem> selectedItems = new List<IShopItem>();

        for (int i = 0; i < shopItems.Count; i++)
        {
            if (shopItems[i].ShopItemCategory == ShopItemCategory.Coin)
                selectedItems.Add(shopItems[i]);
        }

        Sort(ref selectedItems);

        return selectedItems;
    }

    private void Sort(ref List<IShopItem> _concreteItems)
    {
        // List.Sort without a comparer uses the items' own comparison, and Reverse makes the order
        // descending.
        _concreteItems.Sort();
        _concreteItems.Reverse();
        int _superPackCount = 0;
        int _packCount = 0;
        int _simpleCount = 0;
        for (int i = 0; i < _concreteItems.Count; i++)
        {
            switch (_concreteItems[i].ShopItemType)
            {
                case ShopItemType.Simple:
                    _simpleCount++;
                    break;
                case ShopItemType.Pack:
                    _packCount++;
                    break;
                case ShopItemType.SuperPack:
                    _superPackCount++;
                    break;
                default:
                    break;
            }
        }
        List<IShopItem> concreteItemsLine = new List<IShopItem>();
        if (_concreteItems.Count != 0)
        {
            // Takes as many items from the front as there are super packs, whatever type those
            // items have after sorting.
            for (int i = 0; i < _superPackCount; i++)
            {
                concreteItemsLine.Add(_concreteItems[0]);
                _concreteItems.Remove(_concreteItems[0]);
            }
        }
        // Worked example for what remains after the front items, with 2 packs and 4 simples. The
        // first pass takes the front item (packs becomes 1). Since 1*4 > 4 is false, four items
        // are taken from the back, which reverses their order (simples becomes 0). The second pass
        // takes the last item (packs becomes 0); 0 > 0 is false and zero simples are added, so the
        // loop ends.
        while (_concreteItems.Count != 0)
        {
            if (_packCount > 0)
            {
                concreteItemsLine.Add(_concreteItems[0]);
                _concreteItems.Remove(_concreteItems[0]);
                _packCount--;
            }
            if (_packCount * 4 > _simpleCount)
            {
                concreteItemsLine.Add(_concreteItems[0]);
                _concreteItems.Remove(_concreteItems[0]);
                _packCount--;
            }
            else
            {
                int _howMuchSimpleToAdd = 4;

                if (_howMuchSimpleToAdd > _simpleCount)
                {
                    _howMuchSimpleToAdd = _simpleCount;
                }

                for (int i = 0; i < _howMuchSimpleToAdd; i++)
                {
                    concreteItemsLine.Add(_concreteItems[_concreteItems.Count - 1]);
                    _concreteItems.Remove(_concreteItems[_concreteItems.Count - 1]);
                    _simpleCount--;
                }
            }
        }
        // Replaces the caller's list through the ref parameter.
        _concreteItems = concreteItemsLine;
    }
}
