/*
 * Forwards each selection change of the TMP_Dropdown on this GameObject to the inventory's sort,
 * so picking an option re-sorts the inventory.
 */
using TMPro;
using UnityEngine;

public class DropDownSortManager : MonoBehaviour
{
    private InventoryManager inventoryManager;
    private TMP_Dropdown dropdown;

    private void Start()
    {
        dropdown = GetComponent<TMP_Dropdown>();
        if (!dropdown) Debug.LogError("dropdown not found");
        dropdown.onValueChanged.AddListener(OnDropdownValueChanged);

        inventoryManager = FindObjectOfType<InventoryManager>();
        if (!inventoryManager) Debug.LogError("inventoryManager not found");
    }

    private void OnDropdownValueChanged(int index)
    {
        // The option index is passed through unchanged; no mapping to sort modes happens here.
        inventoryManager.SortItems(index);
    }
}
