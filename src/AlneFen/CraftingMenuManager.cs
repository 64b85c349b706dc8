using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds one scrollable button per recipe, shows the selected recipe's required resources and
/// result, and crafts it when the craft button is pressed.
/// </summary>
public class CraftingMenuManager : MonoBehaviour
{
    [SerializeField] private ScrollRect scrollRect; // ScrollRect component
    [SerializeField] private GameObject emptyObject; // the prefab of the empty GameObject that will collect the buttons
    [SerializeField] private GameObject Button;     // the prefab of the button which will collect a recipe
    [SerializeField] private GameObject CraftIcon; // prefab of the image for required resource
    [SerializeField] private GameObject RecipeImageObject; // The Image of the reciep that displays the required resources for crafting
    GameObject instantiatedEmptyObject;
    private List<GameObject> CraftIcons = new List<GameObject>();
    private List<GameObject> buttons; // collection for all buttons
    private List<CraftingRecipe> recipes; //the collection of recipes
    [SerializeField] private Button craftButton; // the Button that allows player to craft
    private InventoryManager inventoryManager; // required to check if possible to craft and to add items to inventory
    private int globalIndex; // the index of the recipe that is currently selected
    private Player player; // player is required to access the potion effect and other player properties
    private EndingManager endingManager; // required to spawn the Ship
    private Notificationmanager notificationmanager; // shows a notification on crafting

    private void Start()
    {
        craftButton.onClick.AddListener(CraftItem);
        player = FindObjectOfType<Player>();
        if (!player) Debug.LogError("player not found");
        inventoryManager = FindObjectOfType<InventoryManager>();
        if (!inventoryManager) Debug.LogError("inventory manager not found");
        endingManager = FindObjectOfType<EndingManager>();
        if (!endingManager) Debug.LogError("ending manager not found");
        notificationmanager = FindObjectOfType<Notificationmanager>();
        if (!notificationmanager) Debug.LogError("notificationmanager not found");
        // The craft button stays disabled until a recipe is selected and its resources are
        // checked.
        craftButton.interactable = false;

    }

    /*
        creates the collection of buttons and assigns them their upper value
        and also the image and the text field according to their recipe
         */
    public void FillRecipes(List<CraftingRecipe> list)
    {
        buttons = new List<GameObject>();
        recipes = new List<CraftingRecipe>();
        recipes = list;
        // Each call creates a new content object under the scroll rect; the buttons and the recipe
        // list are rebuilt from the given list.
        instantiatedEmptyObject = Instantiate(emptyObject, scrollRect.gameObject.transform);

        RectTransform instantiatedScrollRect = instantiatedEmptyObject.GetComponent<RectTransform>();
        // A top pivot (y = 1) makes the content grow downward from its top edge as its height is
        // increased below.
        instantiatedScrollRect.pivot = new Vector2(instantiatedScrollRect.pivot.x, 1);

        GameObject instatiatedButton;
        float height = 1;

        for (int i = 0; i < list.Count; i++)
        {
            instatiatedButton = Instantiate(Button, instantiatedEmptyObject.transform);

            RectTransform rt = instatiatedButton.gameObject.GetComponent<RectTransform>();
            height = rt.rect.height;

            // Each button is shifted on y by its index times its own height, so with a 40 high
            // prefab the third button (i = 2) moves by 80.
            instatiatedButton.transform.position = new Vector3(instatiatedButton.transform.position.x, instatiatedButton.transform.position.y + (i * height), instatiatedButton.transform.position.z);
            // Content height grows by one button height per recipe, e.g. 5 recipes of height 40
            // add 200.
            instantiatedScrollRect.sizeDelta = new Vector2(instantiatedScrollRect.sizeDelta.x, instantiatedScrollRect.sizeDelta.y + height);

            instatiatedButton.GetComponentInChildren<TMP_Text>().text = list[i].finalItem.name;

            // The "Icon" child is optional; a button without it, or without an Image on it, keeps
            // the prefab sprite.
            Transform iconTransform = instatiatedButton.transform.Find("Icon");

            if (iconTransform != null)
            {
                Image buttonImage = iconTransform.gameObject.GetComponent<Image>();

                if (buttonImage)
                {
                    buttonImage.sprite = recipes[i].finalItem.image;
                }
            }


            buttons.Add(instatiatedButton); // add the button to collection
        }

        scrollRect.content = instantiatedEmptyObject.gameObject.GetComponent<RectTransform>();

        for (int i = 0; i < buttons.Count; i++)
        {
            // The loop variable is shared by every lambda, so without this copy every button would
            // report buttons.Count instead of its own index.
            int index = i; // Capture the correct index
            buttons[i].GetComponent<Button>().onClick.AddListener(() => HandleButtonClick(index));
        }
    }

    /*
        responscibe for changing the index whenever a button is pressed
        and calls the necessary functions fill the required resources for the recipe
        and also to check if crafting is possible
         */
    void HandleButtonClick(int index)
    {
        // The index must be set first, because both calls below read globalIndex.
        globalIndex = index;

        // Icons of the previously selected recipe are destroyed so only the current recipe is
        // shown.
        for (int i = 0; i < CraftIcons.Count; i++)
        {
            Destroy(CraftIcons[i]);
        }
        CraftIcons.Clear();

        CreateRecipeImage(); // fills the required resources for the recipe
        EnableOrDisableCraftButton(); // checks if crafting is possible
    }

    /*
        fills the required resources for the recipe to craft
         */
    void CreateRecipeImage()
    {
        // Needs FillRecipes to have run and globalIndex to be a valid index into recipes.
        List<CraftingRecipe.RequiredResource> list = recipes[globalIndex].requiredResources;

        GameObject instantiatedCraftIcon;
        RectTransform recTrans;
        TMP_Text textField;
        Image image;

        // The final sizeDelta also sizes the result icon; with 0 or more than 3 resources no case
        // matches and it stays 100.
        float sizeDelta = 100;

        for (int i = 0; i < list.Count; i++)
        {
            instantiatedCraftIcon = Instantiate(CraftIcon, RecipeImageObject.transform);
            CraftIcons.Add(instantiatedCraftIcon);

            recTrans = instantiatedCraftIcon.GetComponent<RectTransform>();
            textField = instantiatedCraftIcon.GetComponentInChildren<TMP_Text>();
            image = instantiatedCraftIcon.GetComponent<Image>();

            // Layouts at y = -124: one icon at x 0; two at -150 and 150; three of size 100 at
            // -200, 0 and 200.
            switch (list.Count)
            {
                case 1:
                    sizeDelta = 150;
                    recTrans.sizeDelta = new Vector2(sizeDelta, sizeDelta);
                    recTrans.anchoredPosition = new Vector2(0, -124);
                    break;
                case 2:
                    sizeDelta = 150;
                    recTrans.sizeDelta = new Vector2(sizeDelta, sizeDelta);
                    recTrans.anchoredPosition = new Vector2(-sizeDelta + i * sizeDelta * 2, -124);
                    break;
                case 3: //hardcoded to allow 3 required resources
                    sizeDelta = 100;
                    recTrans.sizeDelta = new Vector2(sizeDelta, sizeDelta);
                    recTrans.anchoredPosition = new Vector2(-sizeDelta * 2 + i * sizeDelta * 2, -124);
                    // Reset so the result icon is 150 even when the three resource icons are 100.
                    sizeDelta = 150;
                    break;
            }

            if (image && textField)
            {
                image.sprite = list[i].itemType.image;
                // A quantity of 3 shows as "3 x".
                textField.text = list[i].quantity.ToString() + " x";
            }
        }

        // One extra icon for the crafted item, placed at y = 124 above the resources at -124.
        instantiatedCraftIcon = Instantiate(CraftIcon, RecipeImageObject.transform);
        CraftIcons.Add(instantiatedCraftIcon);

        recTrans = instantiatedCraftIcon.GetComponent<RectTransform>();
        recTrans.sizeDelta = new Vector2(sizeDelta, sizeDelta);

        textField = instantiatedCraftIcon.GetComponentInChildren<TMP_Text>(); // is not needed for final item
        // Destroy takes effect at the end of the frame, so textField still tests true in the check
        // below.
        Destroy(textField.gameObject);                                        // destroy it

        // GetComponentInChildren checks the icon's own object before its children.
        image = instantiatedCraftIcon.GetComponentInChildren<Image>();        // change the sprite for final item

        if (image && textField)
        {
            CraftingRecipe recipe = recipes[globalIndex];
            image.sprite = recipe.finalItem.image;
        }

        recTrans.anchoredPosition = new Vector2(0, 124);
    }

    /* 
        checks if player has enough resources in inventory to craft it
         */
    void EnableOrDisableCraftButton()
    {
        // Stays false for a recipe with no required resources; true only when every resource is
        // covered, e.g. needing 3 with 2 in the inventory disables the button.
        bool isPossible = false;
        List<CraftingRecipe.RequiredResource> requiredResources = recipes[globalIndex].requiredResources;

        for (int i = 0; i < requiredResources.Count; i++)
        {
            int itemCount = inventoryManager.GetItemTotalCount(requiredResources[i].itemType);

            if (requiredResources[i].quantity > itemCount)
            {
                isPossible = false;
                break;
            }
            else if (requiredResources[i].quantity <= itemCount)
            {
                isPossible = true;
            }
        }

        craftButton.interactable = isPossible;
    }

    /*
        is executed when player wants to craft an item
        does all checks and alterations for when player crafts
         */
    void CraftItem()
    {
        if (globalIndex <= recipes.Count && globalIndex >= 0) // check for validity of index
        {
            CraftingRecipe recipe = recipes[globalIndex];
            List<CraftingRecipe.RequiredResource> requiredResources = recipe.requiredResources;

            // Resources are removed before the result is added; this relies on the craft button
            // being interactable only when every quantity is covered.
            for (int i = 0; i < requiredResources.Count; i++) // remove all required resources from inventory
            {
                inventoryManager.RemoveItemRecursive(requiredResources[i].itemType, requiredResources[i].quantity, 0);
            }

            // The ship is recognised only by an exact match of the final item's name.
            if (recipe.finalItem.name == "Ship") // if crafted ship, spawn the ship and display this in th notification
            {
                notificationmanager.Notify("You did it! Now get to the ship");
                endingManager.SpawnPlayerShip();
            }
            else // else show that item has been crafted
            {
                notificationmanager.Notify(recipe.finalItem.name + " crafted");
            }

            // Experience is applied before the skill check below, so a level reached by this craft
            // already affects this item's modifier.
            player.upgradeCraftingSkill(recipe.finalItem.experienceGain);

            // An exact type comparison: subclasses of UsableItem take the else branch.
            if (recipe.finalItem.GetType() == typeof(UsableItem)) // if item type is usable item, do skill based checks
            {
                UsableItem usable = (UsableItem)recipe.finalItem;

                if (player.craftingSkillLevel == Constants.SkillLevel.Proficient)
                {
                    // Base 7 gives 10 (10.5 truncated) when Proficient and 14 when Masterful;
                    // other levels leave itemModifier as it was.
                    usable.itemModifier = (int)(usable.itemBaseModifier * 1.5f);
                }
                else if (player.craftingSkillLevel == Constants.SkillLevel.Masterful)
                {
                    usable.itemModifier = usable.itemBaseModifier * 2;
                }

                inventoryManager.AddItem(usable, recipe.craftCount, 0, -1);
            }
            else // normal base resource
            {
                inventoryManager.AddItem(recipe.finalItem, recipe.craftCount, 0, -1);
            }

            // Re-checked after consuming, so the button disables once the inventory no longer
            // covers another craft.
            EnableOrDisableCraftButton();
        }

    }
}
