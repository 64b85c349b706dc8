using UnityEngine;

//To get the game data in a more flexible way
public class GameData : MonoBehaviour
{

    /// <summary>
    /// Start and Update are empty; attaching this component adds no behaviour.
    /// </summary>
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
