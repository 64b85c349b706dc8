/*
 * Tracks which of four panels are open and lays them out side by side. Each shiftUI call flips the
 * flag of the named panel, then moves the open panels' RectTransforms according to a fixed table
 * of open combinations. Crafting and refine panels are passed in on opening and remembered, since
 * calls about other panels may not carry them. Combinations outside the table, such as trading
 * together with crafting, leave every position as it was.
 */
using UnityEngine;

public class UIOverlapManager : MonoBehaviour
{
    [SerializeField] private GameObject inventory;
    [SerializeField] private GameObject tradingMenu;
    private bool inventoryOpen = false;
    private bool tradingMenuOpen = false;
    private bool craftingMenuOpen = false;
    private bool refineMenuOpen = false;
    /// <summary>
    /// Set on opening and cleared on closing, so the layout can place the crafting panel even when
    /// a later call passes a different object or null.
    /// </summary>
    private GameObject lastCraftingMenu;
    private GameObject lastRefineMenu;
    /// <summary>
    /// Every call toggles, so a caller that skips a close or repeats an open leaves the flags out
    /// of step with what is on screen.
    /// </summary>
    public void shiftUI(Constants.UI ui, GameObject gameObject)
    {
        switch (ui)
        {
            case Constants.UI.Inventory:

                if (inventoryOpen)
                {
                    inventoryOpen = false;
                }
                else
                {
                    inventoryOpen = true;
                }
                break;
            case Constants.UI.CraftingMenu:
                if (craftingMenuOpen)
                {
                    lastCraftingMenu = null;
                    craftingMenuOpen = false;
                }
                else
                {
                    lastCraftingMenu = gameObject;
                    craftingMenuOpen = true;
                }
                break;
            case Constants.UI.TradingMenu:
                if (tradingMenuOpen)
                {
                    tradingMenuOpen = false;
                }
                else
                {
                    tradingMenuOpen = true;
                }
                break;
            case Constants.UI.RefineMenu:
                if (refineMenuOpen)
                {
                    lastRefineMenu = null;
                    refineMenuOpen = false;
                }
                else
                {
                    lastRefineMenu = gameObject;
                    refineMenuOpen = true;
                }
                break;
        }


        // Each branch tests all four flags, so no two branches can match the same state.
        if (inventoryOpen && !craftingMenuOpen && !refineMenuOpen && !tradingMenuOpen)
        {
            inventory.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }
        else if (!inventoryOpen && craftingMenuOpen && !refineMenuOpen && !tradingMenuOpen)
        {
            // A remembered panel that has been destroyed compares as null in Unity, so the object
            // passed in this call is moved instead.
            if (lastCraftingMenu)
            {
                lastCraftingMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(325, 0);
            }
            else if (gameObject)
            {
                gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(325, 0);
            }

        }
        else if (!inventoryOpen && !craftingMenuOpen && refineMenuOpen && !tradingMenuOpen)
        {
            if (lastRefineMenu)
            {
                lastRefineMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            }
            else if (gameObject)
            {
                gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            }
        }
        else if (!inventoryOpen && !craftingMenuOpen && !refineMenuOpen && tradingMenuOpen)
        {
            tradingMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }
        else if (inventoryOpen && !craftingMenuOpen && !refineMenuOpen && tradingMenuOpen)
        {
            // Inventory and trading menu split the screen, 350 units either side of centre.
            inventory.GetComponent<RectTransform>().anchoredPosition = new Vector2(350, 0);
            tradingMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(-350, 0);
        }
        else if (inventoryOpen && craftingMenuOpen && !refineMenuOpen && !tradingMenuOpen)
        {
            // Inventory moves right to 500 and the crafting panel sits at -121 on the left.
            inventory.GetComponent<RectTransform>().anchoredPosition = new Vector2(500, 0);
            if (lastCraftingMenu)
            {
                lastCraftingMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(-121, 0);
            }
            else if (gameObject)
            {
                gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-121, 0);
            }

        }
        else if (inventoryOpen && !craftingMenuOpen && refineMenuOpen && !tradingMenuOpen)
        {
            inventory.GetComponent<RectTransform>().anchoredPosition = new Vector2(500, 0);
            if (lastRefineMenu)
            {
                lastRefineMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(-500, 0);
            }
            else if (gameObject)
            {
                gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-500, 0);
            }

        }
        else if (inventoryOpen && craftingMenuOpen && refineMenuOpen && !tradingMenuOpen)
        {
            // With all three open, inventory and crafting shift up by about 220 and the refine
            // panel drops to -266 below them.
            inventory.GetComponent<RectTransform>().anchoredPosition = new Vector2(500, 220);
            if (lastCraftingMenu)
            {
                lastCraftingMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(-121, 221);
            }
            else if (gameObject)
            {
                gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-121, 221);
            }

            // If both remembered panels are gone, the passed object is moved twice and ends at the
            // refine position.
            if (lastRefineMenu)
            {
                lastRefineMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -266);
            }
            else if (gameObject)
            {
                gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -266);
            }

        }
        else if (!inventoryOpen && craftingMenuOpen && refineMenuOpen && !tradingMenuOpen)
        {
            if (lastCraftingMenu)
            {
                // Without the inventory, crafting goes right to 600 and refine goes left to -500.
                lastCraftingMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(600, 0);
            }
            else if (gameObject)
            {
                gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(600, 0);
            }

            if (lastRefineMenu)
            {
                lastRefineMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(-500, 0);
            }
            else if (gameObject)
            {
                gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-500, 0);
            }
        }
    }
}
