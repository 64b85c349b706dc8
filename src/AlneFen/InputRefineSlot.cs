using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Refine drop slot: the input slot takes the refinable item, and the slot named
/// "RequiredResourceSlot" takes Wood or Coal as fuel.
/// </summary>
public class InputRefineSlot : MonoBehaviour, IDropHandler
{
    [SerializeField] private refineMenuManager refineMenuManage; // required to change variables related to refine
    private bool needFuel;

    public void OnDrop(PointerEventData eventData)
    {
        // The slot's role comes only from its GameObject name; once set, needFuel is never reset.
        if (gameObject.name == "RequiredResourceSlot") needFuel = true; // this is required to understand whether the slot is resource slot or the main input slo

        if (transform.childCount == 0) // if there is no object in the slot
        {
            InventoryItem invItem = eventData.pointerDrag.GetComponent<InventoryItem>();
            if (invItem) invItem.dragParent = transform;
            if (invItem && invItem.item == refineMenuManage.refinableItem) // if it is a refinable item start the refine
            {
                // Locked in place while refining.
                invItem.canBeDragged = false;
                StartRefine(invItem);
            }
            else if (needFuel && invItem && (invItem.item.name == "Wood" || invItem.item.name == "Coal")) // else if it is a fuel item, start the refine
            {
                invItem.canBeDragged = false;
                refineMenuManage.RequiredResource = invItem; // allow the refine to be subtracted
                // Looked up by item name, so Wood and Coal must both be keys of this table.
                refineMenuManage.numberOfProcesses = Constants.refineResourceRequiredResourceProcessCount[invItem.item.name]; // set the refine process count accordign to item
                refineMenuManage.ChangeRequiredResourceText(); // change the text

                // A fuel drop starts refining whatever item is in the input slot; in fuel mode
                // StartRefine passes it on without checks.
                StartRefine(refineMenuManage.refiningItem); // start the refine
            }
        }
        else if (transform.childCount == 1 && refineMenuManage.finished) // else if there is item and refine finished, swap the slots
        {
            InventoryItem draggedInvItem = eventData.pointerDrag.GetComponent<InventoryItem>(); // swap the items
            InventoryItem otherInvItem = this.gameObject.GetComponentInChildren<InventoryItem>();
            if (otherInvItem && draggedInvItem)
            {
                // Captured before dragParent is overwritten on the next line.
                Transform oldParent = draggedInvItem.dragParent;
                draggedInvItem.dragParent = transform;

                otherInvItem.transform.SetParent(oldParent);
            }

            if (draggedInvItem && draggedInvItem.item == refineMenuManage.refinableItem) // if it is a refinable item start the refine
            {
                draggedInvItem.canBeDragged = false;
                StartRefine(draggedInvItem);
            }
            else if (needFuel && draggedInvItem) // else if it is a fuel item, start the refine
            {
                if (draggedInvItem.item.name == "Wood" || draggedInvItem.item.name == "Coal")
                {
                    draggedInvItem.canBeDragged = false;
                    refineMenuManage.RequiredResource = draggedInvItem; // allow the refine to be subtracted
                    refineMenuManage.numberOfProcesses = Constants.refineResourceRequiredResourceProcessCount[draggedInvItem.item.name]; // set the refine process count accordign to item
                    refineMenuManage.ChangeRequiredResourceText(); // change the text

                    StartRefine(refineMenuManage.refiningItem); // start refine
                }
            }
        }
    }

    // checks whether it is okay to start the refine and starts it if it is
    private void StartRefine(InventoryItem item)
    {
        if (!needFuel)
        {
            // The input slot starts only for the menu's refinable item, and only when a refine
            // ratio exists for its name.
            if (item != null && refineMenuManage.refinableItem == item.item && Constants.baseResourceRefineRatio.ContainsKey(item.item.name))
            {
                refineMenuManage.StartRefining(item);
            }
        }
        else
        {
            refineMenuManage.StartRefining(item);
        }
    }
}
