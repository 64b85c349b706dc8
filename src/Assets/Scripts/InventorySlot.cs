/*
 * Handles an InventoryItem dropped on this slot. An empty slot is recorded as the dragged item's
 * dragParent. If the slot holds the same stackable item, the counts merge up to
 * Constants.maxItemCount and any excess stays on the dragged item. Otherwise the two items trade
 * places.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InventorySlot : MonoBehaviour, IDropHandler
{
    public void OnDrop(PointerEventData eventData)
    {
        if (transform.childCount == 0)
        {
            eventData.pointerDrag.GetComponent<InventoryItem>().dragParent = transform;
        }
        else if (transform.childCount == 1)
        {
            InventoryItem draggedItem = eventData.pointerDrag.GetComponent<InventoryItem>();
            InventoryItem childItem = gameObject.GetComponentInChildren<InventoryItem>();
            if (childItem)
            {
                // Unity names instantiated copies of a prefab with a "(Clone)" suffix, so this
                // detects drags that began in an equip slot; the drop is refused unless the
                // resident item is a UsableItem of that slot's itemType.
                if (draggedItem.dragParent.name == "EquipSlot(Clone)")
                {
                    EquipSlot s = draggedItem.dragParent.gameObject.GetComponent<EquipSlot>();
                    if (s && (childItem.item.GetType() != typeof(UsableItem)))
                    {
                        return;
                    }
                    else if(s && (childItem.item.GetType() == typeof(UsableItem)))
                    {
                        UsableItem i = (UsableItem)childItem.item;
                        if (i.usableItemType != s.itemType)
                        {
                            return;
                        }
                    }
                    
                }
                if (childItem.item == draggedItem.item && childItem.item.stackable)
                {
                    if (childItem.count + draggedItem.count <= Constants.maxItemCount)
                    {
                        childItem.count = childItem.count + draggedItem.count;
                        childItem.RefreshCount();
                        Destroy(draggedItem.gameObject);
                    }
                    else
                    {
                        // Example with a cap of 20: 15 here plus 8 dragged leaves 20 in this slot
                        // and 3 on the dragged item.
                        int newAmount = childItem.count + draggedItem.count - Constants.maxItemCount;
                        childItem.count = Constants.maxItemCount;
                        childItem.RefreshCount();
                        draggedItem.count = newAmount;
                        draggedItem.RefreshCount();
                    }
                }
                else
                {
                    // The resident item moves to where the dragged item came from, and the dragged
                    // item takes this slot as its new dragParent.
                    Transform parent = draggedItem.dragParent;
                    draggedItem.dragParent = transform;
                    childItem.transform.SetParent(parent);
                }
            }
        }
    }
}
