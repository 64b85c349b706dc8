using UnityEngine;

// How likely a spawn point lands in each zone (percent, zone) and what it spawns
public class SpawnPoint
{
    public (int, Zone) beachProbability;
    public (int, Zone) grassProbability;
    public (int, Zone) DirtProbability;
    public (int, Zone) yellowGrassProbability;
    public GameObject gameObject;
}
