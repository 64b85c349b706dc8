/*
 * A construction site takes items from the inventory and, once every requirement is paid, replaces
 * itself with a Building of its buildingType. Start registers (buildingType, false) in
 * ProceduralGenerator.Structures, and building sets that entry to true. Each press of the input
 * action while the player is in the trigger pays whatever requirements the inventory can cover,
 * then either builds or shows what is still missing. buildStructure runs the same build steps
 * without needing any items. The site is deactivated rather than destroyed, and the new Building
 * keeps a reference to it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
using static Constants;
using TMPro;
using UnityEngine.InputSystem;


public class ConstructionSite : MonoBehaviour
{
    private ProceduralGenerator proceduralGenerator;
    private ScriptableObjectsConstants scriptableObjectsConstants;
    private List<(Item, int)> requiredItems;

    [SerializeField]private InputActionReference playerInput;
    private BoxCollider boxCollider;
    [SerializeField] private Building building;
    private InventoryManager inventoryManager;
    private bool playerIsClose;
    public BuildingType buildingType;
    
    public List<CraftingRecipe> availableRecipes; // List of craftable items
    
    private Notificationmanager notificationmanager;

    void Start()
    {
        scriptableObjectsConstants = GameObject.FindObjectOfType<ScriptableObjectsConstants>();
        if (!scriptableObjectsConstants)
        {
            Debug.LogError("didnt find scriptableObjectsConstants");
        }
        
        boxCollider = GetComponent<BoxCollider>();
        if (!boxCollider)
        {
            Debug.LogError("didnt find boxCollider");
        }
        
        inventoryManager = GameObject.FindObjectOfType<InventoryManager>();
        if (!inventoryManager)
        {
            Debug.LogError("didnt find InventoryManager");
        }
        
        notificationmanager = GameObject.FindObjectOfType<Notificationmanager>();
        if (!notificationmanager)
        {
            Debug.LogError("notificationmanager not found");
        }

        proceduralGenerator = GameObject.FindObjectOfType<ProceduralGenerator>();
        if (!proceduralGenerator)
        {
            Debug.LogError("proceduralGenerator not found");
        }
        
        // Each site adds its own entry, so two sites of one type give two entries; the build loops
        // later set every entry of that type.
        proceduralGenerator.Structures.Add((buildingType, false));
    }

    public void buildStructure()
    {
        Building newBuilding = Instantiate(building);
        // The building is placed 3 units above the site.
        newBuilding.gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + 3, gameObject.transform.position.z);
        newBuilding.buildingType = buildingType;
        // The indexer throws if buildingType has no entry in BuildingsRefineItems.
        var (refineItem, elaborateItem) = scriptableObjectsConstants.BuildingsRefineItems[buildingType];
        newBuilding.refinableItem = refineItem;
        newBuilding.outputItem = elaborateItem;
        newBuilding.constructionSite = gameObject;
        // ToList gives the building its own list, so changes there do not touch the shared table.
        newBuilding.requiredBuildItems = scriptableObjectsConstants.ConstructionSiteRequiredItems[buildingType].ToList();
        newBuilding.availableRecipes = availableRecipes;
        
        playerIsClose = false;
        for (int i = 0; i < proceduralGenerator.Structures.Count; i++)
        {
            if (proceduralGenerator.Structures[i].Item1 == buildingType)
            {
                proceduralGenerator.Structures[i] = (buildingType, true);
            }
        }
        
        // Deactivating fires OnDisable, which unsubscribes this site from the input action.
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        playerInput.action.performed += ManagePlayerInput;
        playerInput.action.Enable();
    }
    
    void ManagePlayerInput(InputAction.CallbackContext c)
    {
        // The list loads on the first press. Later presses keep the partly paid list, until
        // resetRequiredItems reloads it.
        if (requiredItems == null && scriptableObjectsConstants.ConstructionSiteRequiredItems.ContainsKey(buildingType))
        {
            requiredItems = scriptableObjectsConstants.ConstructionSiteRequiredItems[buildingType].ToList();
        }
        List<(Item, int)> toRemove = new List<(Item, int)>();
        if (playerIsClose)
        {
            string finalString = "This Construction site needs:";
            
            for (int i = 0; i < requiredItems.Count; i++)
            {
                
                // A requirement is dropped only when RemoveItem returns true for its full
                // quantity. The quantity in the list is never lowered, so there is no partial
                // payment.
                if (inventoryManager.RemoveItem(requiredItems[i].Item1, requiredItems[i].Item2))
                {
                    toRemove.Add((requiredItems[i].Item1, requiredItems[i].Item2));
                }
            }

            // Paid entries are removed in a second pass, so the list is not changed while the loop
            // above walks it.
            for (int i = 0; i < toRemove.Count; i++)
            {
                requiredItems.Remove(toRemove[i]);
            }

            for (int i = 0; i < requiredItems.Count; i++)
            {
                // Example: with 5 Stone and 2 Iron left, the message is "This Construction site
                // needs: 5 Stone, 2 Iron".
                finalString += " " + requiredItems[i].Item2 + " " + requiredItems[i].Item1.name;
                if (i != requiredItems.Count - 1)
                {
                    finalString += ",";
                }
            }
            // Building happens on the same press that pays the last requirement, with the same
            // steps as buildStructure.
            if (requiredItems.Count == 0)
            {
                Building newBuilding = Instantiate(building);
                newBuilding.gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + 3, gameObject.transform.position.z);
                newBuilding.buildingType = buildingType;
                var (refineItem, elaborateItem) = scriptableObjectsConstants.BuildingsRefineItems[buildingType];
                newBuilding.refinableItem = refineItem;
                newBuilding.outputItem = elaborateItem;
                newBuilding.constructionSite = gameObject;
                newBuilding.requiredBuildItems = scriptableObjectsConstants.ConstructionSiteRequiredItems[buildingType].ToList();
                newBuilding.availableRecipes = availableRecipes;
        
                playerIsClose = false;
                for (int i = 0; i < proceduralGenerator.Structures.Count; i++)
                {
                    if (proceduralGenerator.Structures[i].Item1 == buildingType)
                    {
                        proceduralGenerator.Structures[i] = (buildingType, true);
                    }
                }
                
                gameObject.SetActive(false);
                // Returning here skips the missing-items notification once the site is built.
                return;
            }
            
            notificationmanager.Notify(finalString);
        }
        
    }

    public void resetRequiredItems()
    {

        // This reloads the full requirement list and throws away any payment progress.
        if (scriptableObjectsConstants.ConstructionSiteRequiredItems.ContainsKey(buildingType))
        {
            requiredItems = scriptableObjectsConstants.ConstructionSiteRequiredItems[buildingType].ToList();
        }
    }
    

    void OnDisable()
    {
        playerInput.action.performed -= ManagePlayerInput;
        
    }
    
    

    /// <summary>
    /// playerIsClose gates ManagePlayerInput, so a press elsewhere in the scene does nothing.
    /// </summary>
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
        }

        
    }
    
}
