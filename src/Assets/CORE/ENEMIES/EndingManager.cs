/*
 * SpawnPlayerShip spawns the player's ship at most once, at a random point from
 * Constants.PlayerShipSpawnCoords, then shows a HUD notice at that point and plays the
 * "playerShip" sound. Start must have run first so the HUD and audio references are set. Later
 * calls do nothing, because shipSpawned is never reset.
 */
using UnityEngine;

public class EndingManager : MonoBehaviour
{
    private AudioManager audioManager;
    private bool shipSpawned = false;
    [SerializeField] private GameObject ship;
    private HUDManager hUDManager;
    // Start is called before the first frame update
    void Start()
    {
        hUDManager = GameObject.FindObjectOfType<HUDManager>();
        if (!hUDManager)
        {
            Debug.LogError("didnt find HUd manager");
        }
        
        audioManager = GameObject.FindObjectOfType<AudioManager>();
        if (!audioManager)
        {
            Debug.LogError("audioManager not found");
        }
        
    }

    public void SpawnPlayerShip()
    {
        if (!shipSpawned)
        {
            GameObject newShip = Instantiate(ship);
            Vector3 position = Constants.PlayerShipSpawnCoords[Random.Range(0, Constants.PlayerShipSpawnCoords.Count)];
            newShip.transform.position = position;
            shipSpawned = true;
            hUDManager.makeShipHUDnotification(position);
            audioManager.PlaySound("playerShip");
        }
        
    }
}
