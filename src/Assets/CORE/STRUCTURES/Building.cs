/*
 * Runs a placed structure that opens its crafting and refine menus when the bound input fires
 * while the player is inside its trigger, and removes itself when its HP runs out. Start finds the
 * scene's Player, UIOverlapManager and ProceduralGenerator, which ManageMenus and takeDamage
 * depend on. ManageMenus builds each menu on the first open and afterwards only shows or hides it.
 * takeDamage and OnTriggerExit call ManageMenus again to close open menus. On destruction the
 * building reactivates its construction site, resets that site's required items and marks its type
 * false in the generator's Structures list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class Building : MonoBehaviour
{
    public Constants.BuildingType buildingType;
    public Item refinableItem;
    public Item outputItem;
    public GameObject constructionSite;
    public List<(Item, int)> requiredBuildItems;
    public List<CraftingRecipe> availableRecipes = new List<CraftingRecipe>();
    public int HP = 100;

    [SerializeField] private InputActionReference playerInput;
    [SerializeField] private GameObject craftingMenuPrefab;
    [SerializeField] private GameObject refineMenuPrefab;
    [SerializeField] private SpawnPointUiManager progressBar;

    private GameObject craftingMenu;
    private GameObject refineMenu;
    private bool menusOpen;
    private bool playerIsClose;
    private Player player;
    private UIOverlapManager uIOverlapManager;
    private ProceduralGenerator proceduralGenerator;

    void Start()
    {
        player = FindObjectOfType<Player>();
        if (!player)
        {
            Debug.LogError("player not found");
        }

        uIOverlapManager = FindObjectOfType<UIOverlapManager>();
        if (!uIOverlapManager)
        {
            Debug.LogError("uIOverlapManager not found");
        }

        proceduralGenerator = FindObjectOfType<ProceduralGenerator>();
        if (!proceduralGenerator)
        {
            Debug.LogError("proceduralGenerator not found");
        }
    }

    void OnEnable()
    {
        playerInput.action.performed += ManagePlayerInput;
        playerInput.action.Enable();
    }

    void ManagePlayerInput(InputAction.CallbackContext c)
    {
        // While the menus are open, the input closes them even when playerIsClose is false.
        // Otherwise it opens them only inside the trigger.
        if (menusOpen || playerIsClose)
        {
            ManageMenus();
        }
    }

    // opens the building's menus, or closes them when they are open
    void ManageMenus()
    {
        // The flag is flipped first, so the SetActive calls below show or hide both menus to
        // match, and Player is told whether a menu is up.
        menusOpen = !menusOpen;
        player.crafintMenuOrRefineMenuOn = menusOpen;
        Transform canvas = GameObject.Find("MainCanvas").transform;

        // A building with no recipes gets no crafting menu, and one with no refinableItem gets no
        // refine menu. A building can have both.
        if (availableRecipes != null && availableRecipes.Count > 0)
        {
            // The menu is created on the first open only, and later toggles reuse the same
            // instance.
            if (!craftingMenu)
            {
                craftingMenu = Instantiate(craftingMenuPrefab, canvas);
                craftingMenu.GetComponent<CraftingMenuManager>().FillRecipes(availableRecipes);
            }
            uIOverlapManager.shiftUI(Constants.UI.CraftingMenu, craftingMenu);
            craftingMenu.SetActive(menusOpen);
        }

        if (refinableItem)
        {
            if (!refineMenu)
            {
                refineMenu = Instantiate(refineMenuPrefab, canvas);
                refineMenuManager refine = refineMenu.GetComponent<refineMenuManager>();
                refine.refinableItem = refinableItem;
                refine.outputItem = outputItem;
                // Only a Furnace asks for coal.
                refine.needCoal = buildingType == Constants.BuildingType.Furnace;
                refine.BuildingProgressBar = progressBar;
                refine.buildingPosition = transform.position;
            }
            uIOverlapManager.shiftUI(Constants.UI.RefineMenu, refineMenu);
            refineMenu.SetActive(menusOpen);
        }
    }

    public void takeDamage(int damage)
    {
        // HP may drop below zero, and any hit that leaves it at 0 or less destroys the building.
        // For example, 100 HP and a 120 hit give -20.
        HP -= damage;
        if (HP <= 0)
        {
            // Open menus are closed first, so crafintMenuOrRefineMenuOn on the player is set back
            // to false before the menus are destroyed.
            if (menusOpen)
            {
                ManageMenus();
            }
            if (constructionSite)
            {
                constructionSite.SetActive(true);
                constructionSite.GetComponent<ConstructionSite>().resetRequiredItems();
            }
            // Every entry of this building type is marked false, not just the first.
            for (int i = 0; i < proceduralGenerator.Structures.Count; i++)
            {
                if (proceduralGenerator.Structures[i].Item1 == buildingType)
                {
                    proceduralGenerator.Structures[i] = (buildingType, false);
                }
            }
            if (craftingMenu)
            {
                Destroy(craftingMenu);
            }
            if (refineMenu)
            {
                Destroy(refineMenu);
            }
            Destroy(gameObject);
        }
    }

    void OnDisable()
    {
        playerInput.action.performed -= ManagePlayerInput;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playerIsClose = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playerIsClose = false;
            // Leaving the trigger closes open menus, so they never stay up after the player walks
            // away.
            if (menusOpen)
            {
                ManageMenus();
            }
        }
    }
}
