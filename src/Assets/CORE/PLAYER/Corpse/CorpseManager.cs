/*
 * A corpse holds the player's items, equipment and money after death, and it drives the respawn.
 * Start points the camera at the corpse and starts RespawnPlayer. That coroutine reactivates the
 * player at full HP at Constants.SpawnLocation, turns the camera back to the player, then starts
 * Decay, which destroys the corpse. While the player is inside the trigger, the bound input action
 * hands everything back and destroys the corpse. player must be assigned before Start, because
 * RespawnPlayer uses it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class CorpseManager : MonoBehaviour
{
    public List<(Item, int)> items = new List<(Item, int)>();
    public UsableItem weaponMelee;
    public UsableItem weaponRange;
    public UsableItem shield;
    public UsableItem armor;
    public InventoryItem weaponMeleeItem;
    public InventoryItem weaponRangeItem;
    public InventoryItem shieldItem;
    public InventoryItem armorItem;
    public GameObject player;
    private Player p;
    private CameraController cameraController;
    private BoxCollider boxCollider;
    
    [SerializeField]private InputActionReference playerInput;
    private bool playerIsClose;
    private InventoryManager inventoryManager;
    private float decayTimer = 200;
    public int moneyCount;

    // Start is called before the first frame update
    void Start()
    {
        cameraController = GameObject.FindObjectOfType<CameraController>();
        if (cameraController)
        {
            cameraController.player = gameObject.transform;
        }
        
        boxCollider = GetComponent<BoxCollider>();
        if (!boxCollider)
        {
            Debug.LogError("didnt find boxcollider");
        }
        
        inventoryManager = GameObject.FindObjectOfType<InventoryManager>();
        if (!inventoryManager)
        {
            Debug.LogError("didnt find inventoryManager");
        }

        StartCoroutine(RespawnPlayer());
    }

    void OnEnable()
    {
        playerInput.action.performed += ManagePlayerInput;
    }

    void ManagePlayerInput(InputAction.CallbackContext context)
    {
        if (playerIsClose)
        {
            for (int i = 0; i < items.Count; i++)
            {
                // Items are returned even before respawn has set p. Equipment, action reset and
                // money are restored only once p exists.
                inventoryManager.AddItem(items[i].Item1, items[i].Item2, 0, -1);
            }
            if (p)
            {
                p.equip(weaponMelee, weaponMeleeItem);
                p.equip(weaponRange, weaponRangeItem);
                p.equip(shield, shieldItem);
                p.equip(armor, armorItem);
                p.ResetActions();
                p.money += moneyCount;
            }
            
            inventoryManager.InstantiateEquipSlot(weaponMelee);
            inventoryManager.InstantiateEquipSlot(weaponRange);
            inventoryManager.InstantiateEquipSlot(shield);
            inventoryManager.InstantiateEquipSlot(armor);
            
            // Destroying the corpse also stops the pending Decay coroutine, so it will not destroy
            // anything later.
            Destroy(gameObject);
        }
    }

    void OnDisable()
    {
        playerInput.action.performed -= ManagePlayerInput;
    }

    IEnumerator RespawnPlayer()
    {
        yield return new WaitForSeconds(Constants.respawnTimer);
        player.SetActive(true);
        p = player.GetComponent<Player>();
        if (p)
        {
            p.HP = 100f;
            // The slider stores the missing fraction: full HP gives 1 - 100/100 = 0.
            p.HPslider.value = 1 - (p.HP / 100f);
            p.HPslider.gameObject.SetActive(false);
        }
        cameraController.player = player.gameObject.transform;
        CharacterController characterController = player.gameObject.GetComponent<CharacterController>();
        if (characterController)
        {
            // The CharacterController has to be disabled while the position is set directly, or it
            // would keep moving the player from the old position.
            characterController.enabled = false;
            player.gameObject.transform.position = Constants.SpawnLocation;
            characterController.enabled = true;
            // The HP slider is shown again only when a CharacterController was found.
            p.HPslider.gameObject.SetActive(true);
        }
        StartCoroutine(Decay());
    } 

    IEnumerator Decay()
    {
        // The timer starts after respawn, so the corpse lasts about 6 + 200 = 206 seconds unless
        // it is picked up first.
        yield return new WaitForSeconds(decayTimer);
        
        Destroy(gameObject);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playerIsClose = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playerIsClose = false;
        }
    }
    
}
