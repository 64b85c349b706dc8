using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Equip slot that accepts only dropped UsableItems of its own itemType and shows a
/// half-transparent placeholder sprite while empty.
/// </summary>
public class EquipSlot : MonoBehaviour, IDropHandler
{
    public Constants.UsableItemType itemType; // the type of this equip slot
    [SerializeField] private GameObject phantomImageGameObject; // reference to phantom sprite
    public Image phantomImage; // the image component of the gameobject
    [SerializeField] private Sprite meleeWeaponImage; // image for melee weapon slot
    [SerializeField] private Sprite rangeWeaponImage; // image for ranged weapon slot
    [SerializeField] private Sprite ShieldImage; // image for shield slot
    [SerializeField] private Sprite ArmorImage; // image for armor slot

    private void Start()
    {
        phantomImage = phantomImageGameObject.GetComponent<Image>();
        if (phantomImage == null) Debug.LogError("didnt find phantomImage");

        if (itemType == Constants.UsableItemType.MeleeWeapon)
        {
            phantomImage.sprite = meleeWeaponImage;
        }
        else if (itemType == Constants.UsableItemType.RangedWeapon)
        {
            phantomImage.sprite = rangeWeaponImage;
        }
        else if (itemType == Constants.UsableItemType.Shield)
        {
            phantomImage.sprite = ShieldImage;
        }
        else if (itemType == Constants.UsableItemType.Armor)
        {
            phantomImage.sprite = ArmorImage;
        }
        Color tmpColor = phantomImage.color;
        // Alpha 0.5 marks the sprite as a placeholder rather than an equipped item.
        tmpColor.a = 0.5f;
        phantomImage.color = tmpColor;
    }

    // disables the image whenerer needed
    public void disableImage(UsableItem item)
    {
        // The placeholder is hidden for any of the four equip types, whatever this slot's own type
        // is.
        if (item.usableItemType == Constants.UsableItemType.MeleeWeapon)
        {
            phantomImageGameObject.SetActive(false);
        }
        else if (item.usableItemType == Constants.UsableItemType.RangedWeapon)
        {
            phantomImageGameObject.SetActive(false);
        }
        else if (item.usableItemType == Constants.UsableItemType.Shield)
        {
            phantomImageGameObject.SetActive(false);
        }
        else if (item.usableItemType == Constants.UsableItemType.Armor)
        {
            phantomImageGameObject.SetActive(false);
        }
    }

    // reeneables the image if dragParent is this equip slot
    public void resetImage()
    {
        // A single child means only the placeholder remains, so the slot is empty.
        if (transform.childCount == 1)
        {
            phantomImageGameObject.SetActive(true);
        }
    }

    public void OnDrop(PointerEventData eventData)    // is activated by a dropHandle
    {
        // Child counts: 1 is empty (placeholder only), 2 is placeholder plus one equipped item;
        // any other count ignores the drop.
        if (transform.childCount == 1) // if there is no item in the slot
        {
            InventoryItem invItem = eventData.pointerDrag.GetComponent<InventoryItem>(); // get the invItem which is dragged
            Player player = GameObject.FindObjectOfType<Player>();
            // An exact type match: subclasses of UsableItem are not accepted.
            if (player && invItem.item.GetType() == typeof(UsableItem))
            {
                UsableItem usableItem = (UsableItem)invItem.item; // cast it to usable item

                if (usableItem.usableItemType == itemType) // if the keyword used to make the equip slot is same as the item that is dropped
                {
                    // The slot only changes when equip reports success.
                    bool check = player.equip(usableItem, invItem); // equip the item

                    if (check)
                    {
                        phantomImageGameObject.SetActive(false); // disable phantom image because the item that is equipper is supposed to be displayed in the slot
                        invItem.dragParent = transform;
                    }
                }
            }
        }
        else if (transform.childCount == 2) // if there is an item in the slot
        {
            InventoryItem draggedInvItem = eventData.pointerDrag.GetComponent<InventoryItem>(); // get the invItem which is dragged
            InventoryItem otherInvItem = this.gameObject.GetComponentInChildren<InventoryItem>(); // and invItem that is already in the equip slot
            if (otherInvItem && draggedInvItem.item.GetType() == typeof(UsableItem))
            {
                UsableItem usableItem = (UsableItem)draggedInvItem.item;

                if (usableItem.usableItemType == itemType)
                {
                    // Captured before dragParent is overwritten below, so the displaced item goes
                    // to where the dragged one came from.
                    Transform oldParent = draggedInvItem.dragParent;
                    Player player = GameObject.FindObjectOfType<Player>();
                    if (player && usableItem.usableItemType == itemType)
                    {
                        bool check = player.equip(usableItem, draggedInvItem); // equip the dragged item

                        if (check)
                        {
                            phantomImageGameObject.SetActive(false); // disable phantom image because the item that is equipper is supposed to be displayed in the slot
                            draggedInvItem.dragParent = transform; // make the equip slot dragged item's new parent
                            // Completes the swap by moving the previously equipped item to the
                            // dragged item's old parent.
                            otherInvItem.transform.SetParent(oldParent);
                        }
                    }
                }
            }
        }
    }
}
