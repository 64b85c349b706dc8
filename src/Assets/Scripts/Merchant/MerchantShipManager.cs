using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MerchantShipManager : MonoBehaviour
{
    AudioManager audioManager;

    [SerializeField]
    GameObject Merchant;

    // The speed of the ship coming and leaving
    private float speed = 20f;
    private Vector3 direction;
    private Vector3 spawnLocation;

    private Rigidbody rigidbod;
    private bool moving = true;
    public bool docked;

    // Start is called before the first frame update
    void Start()
    {
        audioManager = FindObjectOfType<AudioManager>();
        if (!audioManager) Debug.LogError("audioManager not found");

        rigidbod = transform.gameObject.GetComponent<Rigidbody>();

        // Get the position
        spawnLocation = transform.position;
        // Writes into the shared static IslandCenterCoord, so the ship sails level toward the
        // centre. Enemies' TurnAround reads the same value.
        Constants.IslandCenterCoord.y = transform.gameObject.transform.position.y;
        
        // Save the final direction (the island coordinates)
        direction = Constants.IslandCenterCoord;

        // Initialize the inital position of the ship with an almost parallel direction with the coastlines
        transform.position += new Vector3(0, 3, 0);
        // Leaves the ship facing directly away from the island centre. WaitABit turns it 180
        // degrees more when it leaves, so it then faces the island while sailing away.
        transform.LookAt(Constants.IslandCenterCoord);
        transform.Rotate(0, 180, 0);
    }


    // FUNCTION TO START ANCHORING AND PROCEED WITH THE MERCAHNT BEHAVIOUR UNTIL THE SHIP DISAPPEAR

    public void Dock()
    { 
       audioManager.PlaySound("merchantArrival"); 
       docked = true;
       // Stops Update's movement while docked; WaitABit sets it back.
       moving = false;

       // To avoid pushing the "docked" ship and "unanchor" it with collisions...
       rigidbod.isKinematic = true;


       // Instantiate the merchant 
       GameObject merchant = Instantiate(Merchant);
       //Vector3.MoveTowards(transform.position, Constants.IslandCenterCoord, speed * 30 * Time.deltaTime) serves to not spawn the player ON the island coast
       merchant.transform.position = Vector3.MoveTowards(transform.position, Constants.IslandCenterCoord, speed * 30 * Time.deltaTime) + new Vector3(0,4,0);

       // The spawn offset above is speed * 30 * Time.deltaTime, so it depends on frame time: 20 *
       // 30 / 60 = 10 units toward the centre at 60 fps, 20 at 30 fps, then 4 up.
       merchant.transform.LookAt(Constants.IslandCenterCoord);
       
       // Get the TradeMenuManager in the scene (is a singleton) and resupply the merchant
       TradingMenuManager tmm = FindObjectOfType<TradingMenuManager>();
       if (tmm) tmm.resupply();


       StartCoroutine(WaitABit(merchant));
    }

     // Coroutine for noway reasong Thread.Sleep and Thread.Join are not working and we need to wait 5 minutes while the merchant stay onshore
    IEnumerator WaitABit(GameObject merchant)
    {
        // 300 s: the merchant stays five minutes before the ship leaves.
        yield return new WaitForSeconds(300);
        Destroy(merchant.gameObject);
        // Sailing back: Update destroys the ship once it is within 3 units of this point.
        direction = spawnLocation;
        transform.Rotate(0, 180, 0);
        // Anchor off
        rigidbod.isKinematic = false;
        moving = true;
    }


    // Update is called once per frame
    void Update()
    {
        // MoveTowards stops exactly at the target, so until Dock runs the ship rests at the island
        // centre.
        if (moving)
        {
            // Move towards one direction
            transform.position = Vector3.MoveTowards(transform.position, direction, speed * Time.deltaTime);

            // If he came back the the starting position, delete the ship
            if (direction == spawnLocation && Vector3.Distance(transform.position, spawnLocation) <= 3) Destroy(transform.gameObject);
        }

    }
}
