// Stand-in for the game's Container, Inventory and ItemDrop (ItemData, SharedData): a storage piece
// holding item stacks, its hover text localized through Localization.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Container : MonoBehaviour
{
    public string m_name = "Container";
    public Inventory m_inventory;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        if (m_inventory == null) m_inventory = new Inventory();
    }

    public Inventory GetInventory() => m_inventory;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverText()
    {
        return Localization.instance.Localize(m_name) + "\n[<color=yellow><b>E</b></color>] Open";
    }
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;

    // Host-only: puts a stack of the item with this name token (e.g. "$item_wood") into the inventory.
    public ItemDrop.ItemData AddItem(string nameToken, int stack)
    {
        var item = new ItemDrop.ItemData { m_shared = new ItemDrop.ItemData.SharedData { m_name = nameToken }, m_stack = stack };
        m_inventory.Add(item);
        return item;
    }
}

public class ItemDrop : MonoBehaviour
{
    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public int m_stack = 1;

        public class SharedData
        {
            public string m_name = "";
        }
    }
}
