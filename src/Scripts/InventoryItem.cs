/*
 * A Unity UI component for one inventory item: it shows the item's sprite and stack count, follows
 * the pointer while dragged, shows a shared hover panel with item details, and tracks durability
 * that drops on each Decay call. Start finds the scene objects by type or by name, and Update, the
 * drag handlers, Decay and the decompose callback use them later. Dragging out of an equip slot
 * unequips a usable item on the player. Ending the drag in that same slot equips it again, and
 * ending it elsewhere resets that slot's image. While the hover panel is shown, the decompose
 * action passes this item to the inventory manager.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

public class InventoryItem : MonoBehaviour,
    IBeginDragHandler,
    IDragHandler,
    IEndDragHandler,
    IPointerEnterHandler,
    IPointerExitHandler
{
    /// <summary>
    /// Stack size; RefreshCount shows the number only when it is above 1.
    /// </summary>
    public int count = 1;

    public bool canBeDragged = true;

    /// <summary>
    /// Falls by ItemDecayModifier on each Decay call, so 100 with a modifier of 5 breaks on the
    /// 20th call (100 - 5 × 20 = 0).
    /// </summary>
    public int ItemDurability = 100;

    public int ItemDecayModifier = 1;

    private InputDeviceManager inputDeviceManager;

    private RectTransform virtualMousePos;

    [SerializeField]
    private Image image;

    /// <summary>
    /// Set to the current parent when a drag starts, and the item is reparented to whatever this
    /// holds when the drag ends; being public, it can be reassigned during the drag.
    /// </summary>
    public Transform dragParent;
    /// <summary>
    /// Keeps the parent from the start of the drag so OnEndDrag can tell whether the item came back
    /// to it.
    /// </summary>
    Transform lastDragParent;

    [SerializeField] 
    private InputActionReference mouseLocation;

    [SerializeField] 
    private InputActionReference mouseLeftClick;

    [SerializeField] 
    private InputActionReference decomposeButton;

    public Item item;

    [SerializeField] 
    private Text numberText;

    private GameObject canvas;

    private GameObject hoverImage;

    [SerializeField] 
    private InputActionReference mousePosition;

    /// <summary>
    /// Gates both the panel positioning in Update and decomposing.
    /// </summary>
    private bool hoverImageActive;

    private InventoryManager inventoryManager;

    private Notificationmanager notificationmanager;

    private string itemName;

    public void Start()
    {
        notificationmanager = FindObjectOfType<Notificationmanager>();
        if (!notificationmanager)
        {
            Debug.LogError("notificationmanager not found");
        }

        inventoryManager = FindObjectOfType<InventoryManager>();
        if (!inventoryManager)
        {
            Debug.LogError("didnt find inventoryManager");
        }

        canvas = GameObject.Find("MainCanvas");
        if (!canvas)
        {
            Debug.LogError("Didnt find canvas");
        }

        VirtualMouseInput mouse = FindObjectOfType<VirtualMouseInput>();
        if (!mouse)
        {
            Debug.LogError("Didnt find virtualMouseInput");
        }

        Image cursor = mouse.GetComponentInChildren<Image>();
        if (!cursor)
        {
            Debug.LogError("Didnt find virtualMouseInput cursor");
        }

        RectTransform cursorRect = cursor.gameObject.GetComponent<RectTransform>();
        if (!cursorRect)
        {
            Debug.LogError("Didnt find virtualMouseInput cursor rectTransform");
        }

        virtualMousePos = cursorRect;

        inputDeviceManager = FindObjectOfType<InputDeviceManager>();
        if (!inputDeviceManager)
        {
            Debug.LogError("Didnt find inputDeviceManager");
        }

        // Searches only the canvas's direct children; OnPointerEnter retries with a scene-wide
        // search that includes inactive images.
        foreach (Transform child in canvas.transform)
        {
            if (child.gameObject.name == "HoverImage")
            {
                hoverImage = child.gameObject;
                break;
            }
        }

        if (!hoverImage)
        {
            Debug.LogError("Didnt find hoverImage");
        }

        // Cached here so Decay can name the item in its notification.
        itemName = item.name;
    }

    void changeHoverImageText()
    {
        if (hoverImage)
        {
            string hoverText = "Name: " + item.name + "\nType: " + item.type;
            // Exact type match, so only UsableItem instances add the durability and modifier
            // lines.
            if (item.GetType() == typeof(UsableItem))
            {
                UsableItem usable = (UsableItem)item;
                hoverText = hoverText + "\nDurability: " + ItemDurability + "\nItemModifier: " +
                            usable.itemModifier;
            }

            TMP_Text hoverTextMesh = hoverImage.GetComponentInChildren<TMP_Text>();
            if (hoverTextMesh)
            {
                hoverTextMesh.text = hoverText;
            }

            // Runs after the text is set, so the text object is toggled off and on again with the
            // new content.
            StartCoroutine(fixHoverImage());
        }
    }


    /// <summary>
    /// Deactivates the text object, waits one frame and reactivates it.
    /// </summary>
    IEnumerator fixHoverImage()
    {
        if (hoverImage)
        {
            TMP_Text hoverTextMesh = hoverImage.GetComponentInChildren<TMP_Text>();
            if (hoverTextMesh)
            {
                GameObject hoverObj = hoverTextMesh.gameObject;
                hoverObj.SetActive(false);
                yield return null;
                hoverObj.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Returns true when the item broke; by then the object is queued for destruction, so callers
    /// should stop using it. If the parent is an equip slot, its image is reset before the
    /// notification.
    /// </summary>
    public bool Decay()
    {
        ItemDurability -= ItemDecayModifier;
        if (ItemDurability <= 0)
        {
            //stop using item
            EquipSlot thisslot = transform.parent.GetComponent<EquipSlot>();
            if (thisslot)
            {
                thisslot.resetImage();
            }

            notificationmanager.Notify(itemName + " broke");
            Destroy(gameObject);
            return true;
        }

        return false;
    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable so the handler is subscribed only while this item
        // is enabled.
        decomposeButton.action.performed += ManageDecomposing;
        decomposeButton.action.Enable();
    }

    void ManageDecomposing(InputAction.CallbackContext context)
    {
        // Acts only while this item's hover panel is shown, so the action applies to the item
        // under the pointer.
        if (hoverImageActive)
        {
            inventoryManager.decomposeItem(this);
        }
    }

    public void Update()
    {
        if (hoverImageActive)
        {
            // With mouse and keyboard the panel sits 20 units right of and 20 below the pointer: a
            // pointer at (300, 200) puts it at (320, 180). Otherwise it sits exactly on the
            // virtual cursor.
            if (inputDeviceManager.CurrentGameDevice == Constants.GameDevice.MouseKeyboard)
            {
                Vector2 mousePos = mousePosition.action.ReadValue<Vector2>();
                hoverImage.transform.position = new Vector3(mousePos.x + 20,
                    mousePos.y - 20, 0);
            }
            else
            {
                hoverImage.transform.position = virtualMousePos.position;
            }
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (canBeDragged)
        {
            dragParent = transform.parent;
            lastDragParent = dragParent;
            // An item leaving an equip slot is unequipped first, so only the usable item that was
            // worn is removed from the player.
            if (dragParent.name == "EquipSlot(Clone)")
            {
                if (item.GetType() == typeof(UsableItem))
                {
                    Player player = FindObjectOfType<Player>();
                    if (player)
                    {
                        player.unequip((UsableItem)item);
                    }
                }
            }


            // Moving to the root and to the last sibling draws the item above the other UI, and
            // turning off raycasts lets the slot under the pointer receive the drop.
            transform.SetParent(transform.root);
            transform.SetAsLastSibling();
            image.raycastTarget = false;
        }
        else
        {
            // Clearing pointerDrag cancels the drag, so OnDrag and OnEndDrag are not called for
            // this item.
            eventData.pointerDrag = null;
        }
    }

    public void UpdateDecayModifier()
    {
        // Other item types keep their current modifier.
        if (item.GetType() == typeof(UsableItem))
        {
            UsableItem usable = (UsableItem)item;
            ItemDecayModifier = usable.decayModifier;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // The item's pivot follows the real pointer or the virtual cursor, matching the device
        // that is active.
        if (inputDeviceManager.CurrentGameDevice == Constants.GameDevice.MouseKeyboard)
        {
            transform.position = mouseLocation.action.ReadValue<Vector2>();
        }
        else
        {
            transform.position = virtualMousePos.position;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Ending in the same equip slot it left re-equips the item. Leaving an equip slot for
        // another parent resets that slot's image instead. Moving from any other parent triggers
        // neither branch.
        if (dragParent.name == "EquipSlot(Clone)" && dragParent == lastDragParent)
        {
            if (item.GetType() == typeof(UsableItem))
            {
                Player player = FindObjectOfType<Player>();
                if (player)
                {
                    player.equip((UsableItem)item, this);
                }
            }
        }
        else if (lastDragParent.name == "EquipSlot(Clone)" && dragParent != lastDragParent)
        {
            EquipSlot slot = lastDragParent.gameObject.GetComponent<EquipSlot>();
            if (slot)
            {
                slot.resetImage();
            }
        }

        transform.SetParent(dragParent);
        image.raycastTarget = true;
        // Runs after each drag, so the modifier matches the item's data again wherever it lands.
        UpdateDecayModifier();
    }

    public void OnDisable()
    {
        if (hoverImage)
        {
            hoverImage.SetActive(false);
        }
        // Cleared even when there is no panel, so Update and decomposing stop after the item is
        // disabled.
        hoverImageActive = false;

        decomposeButton.action.performed -= ManageDecomposing;
    }


    /// <summary>
    /// Leaves count as it is and only updates the count's display.
    /// </summary>
    public void InitialiteItem(Item i)
    {
        item = i;
        image.sprite = i.image;
        RefreshCount();
    }

    public void RefreshCount()
    {
        numberText.text = count.ToString();

        if (count > 1)
            numberText.gameObject.SetActive(true);
        else
            numberText.gameObject.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // This does nothing while the panel is missing; the retry below sets the text once the
        // panel is found.
        changeHoverImageText();
        if (hoverImage)
        {
            hoverImage.SetActive(true);
            hoverImageActive = true;
        }
        else
        {
            //try to find it again
            Image[] imagesInCanvas = FindObjectsOfType<Image>(true);
            // On a match, the method calls itself again with the panel now set, so it runs only
            // one more time.
            for (int i = 0; i < imagesInCanvas.Length; i++)
            {
                if (imagesInCanvas[i].gameObject.name == "HoverImage")
                {
                    hoverImage = imagesInCanvas[i].gameObject;
                    OnPointerEnter(eventData);
                    return;
                }
            }
        }
    }

    public void OnPointerExit(PointerEventData pointerEventData)
    {
        // Hides the shared panel and stops Update from moving it.
        if (hoverImage)
        {
            hoverImage.SetActive(false);
            hoverImageActive = false;
        }
    }
}
