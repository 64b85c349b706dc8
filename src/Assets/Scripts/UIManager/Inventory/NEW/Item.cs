using UnityEngine;

//Item SO
[CreateAssetMenu(menuName = "Scriptable object/Item")]

// A scriptable object is an object that contain all the state of the object that we want to instianciate
public class Item : ScriptableObject
{
    // It has a type (used for the equip purpuse)
    public Constants.ItemType type;
    // And an Image (used in Storages)
    public Sprite image;
    // Whether the item can be stacked (Storage currently doesn't show the number of items, it simply takes the item
    // when it is detected in collision range)
    public bool stackable;

    // This variable keep track on how many experience will be given to the player when building this object
    public float experienceGain;
}
