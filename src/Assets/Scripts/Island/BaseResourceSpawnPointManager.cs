/*
 * Runs a resource spot the player harvests by pressing the bound input inside its trigger once it
 * is ripe. If a mini-game prefab is set, the press spawns it on MainCanvas, gives it this manager
 * and marks the player and inventory busy; without one, GatherResources runs at once.
 * GatherResources adds the items, then either restarts the regrow timer or, for an animal,
 * destroys the carcass and has the generator spawn a new animal. Update advances elapsedTime up to
 * Constants.WoodWaitTime, hiding the model and showing the progress bar until then.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class BaseResourceSpawnPointManager : MonoBehaviour
{
    public Constants.SpawnPointType spawnPointType;
    // seconds since it was last gathered, ripe again at Constants.WoodWaitTime
    public float elapsedTime = Constants.WoodWaitTime;

    [SerializeField] private Item item;
    [SerializeField] private GameObject miniGame; // none for a bush
    [SerializeField] private InputActionReference playerInput;
    [SerializeField] private GameObject model; // hidden while it regrows
    [SerializeField] private SpawnPointUiManager spawnPointUiManager;

    private bool playerIsClose;
    private Player player;
    private InventoryManager inventoryManager;
    private Notificationmanager notificationmanager;
    private ProceduralGenerator proceduralGenerator;

    void Start()
    {
        player = FindObjectOfType<Player>();
        if (!player)
        {
            Debug.LogError("player not found");
        }

        inventoryManager = FindObjectOfType<InventoryManager>();
        if (!inventoryManager)
        {
            Debug.LogError("didnt find InventoryManager");
        }

        notificationmanager = FindObjectOfType<Notificationmanager>();
        if (!notificationmanager)
        {
            Debug.LogError("notificationmanager not found");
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
        // All three must hold: the player is in the trigger, regrowth is done and no mini-game is
        // running, so a second press cannot start another game.
        if (playerIsClose && elapsedTime >= Constants.WoodWaitTime && !player.playsMinigame)
        {
            if (!miniGame)
            {
                GatherResources();
                return;
            }
            GameObject game = Instantiate(miniGame, GameObject.Find("MainCanvas").transform);
            // All five mini-game types are checked, so whichever one the prefab carries gets a
            // reference to this manager.
            if (game.GetComponent<WoodMiniGame>()) game.GetComponent<WoodMiniGame>().baseResourceSpawnPointManager = this;
            if (game.GetComponent<StoneMiniGame>()) game.GetComponent<StoneMiniGame>().baseResourceSpawnPointManager = this;
            if (game.GetComponent<MiningMiniGameManager>()) game.GetComponent<MiningMiniGameManager>().baseResourceSpawnPointManager = this;
            if (game.GetComponent<FiberMiniGame>()) game.GetComponent<FiberMiniGame>().baseResourceSpawnPointManager = this;
            if (game.GetComponent<HideMiniGame>()) game.GetComponent<HideMiniGame>().baseResourceSpawnPointManager = this;
            // GatherResources clears both flags again.
            player.playsMinigame = true;
            inventoryManager.playingMiniGame = true;
        }
    }

    public void GatherResources()
    {
        // The amount is whatever FindBestGatheringToolStat returns for this item, and the
        // notification shows the same number.
        int amount = inventoryManager.FindBestGatheringToolStat(item);
        inventoryManager.AddItem(item, amount, 0, -1);
        notificationmanager.Notify("Gathered " + amount + " " + item.name);
        player.upgradeGatheringSkill(item.experienceGain);
        player.playsMinigame = false;
        inventoryManager.playingMiniGame = false;

        if (spawnPointType == Constants.SpawnPointType.Animal)
        {
            // the skinned animal is gone, a new one comes later
            Destroy(transform.root.gameObject);
            proceduralGenerator.spawnAnimal();
            return;
        }
        // This restarts regrowth. Update hides the model and shows the bar until elapsedTime
        // climbs back to WoodWaitTime.
        elapsedTime = 0;
    }

    void Update()
    {
        if (elapsedTime < Constants.WoodWaitTime)
        {
            elapsedTime += Time.deltaTime;
            // Progress runs from 0 to 1 along with the seconds left. With a wait time of 10 and 4
            // seconds elapsed, it passes 0.4 and 6.
            spawnPointUiManager.UpdateProgressBar(elapsedTime / Constants.WoodWaitTime, Constants.WoodWaitTime - elapsedTime);
        }
        // This runs every frame, so the model and the progress bar are always in opposite states.
        model.SetActive(elapsedTime >= Constants.WoodWaitTime);
        spawnPointUiManager.gameObject.SetActive(elapsedTime < Constants.WoodWaitTime);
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
        }
    }
}
