using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable object/CraftingRecipe")]
public class CraftingRecipe : ScriptableObject
{
    [System.Serializable]
    public class RequiredResource
    {
        public Item itemType; // The required item type
        public int quantity;   // The required quantity of the item
    }
    public Sprite recipeImage;
    public Item finalItem; // The item to craft
    /// <summary>
    /// Each entry pairs an item with the quantity the recipe needs of it.
    /// </summary>
    public List<RequiredResource> requiredResources = new List<RequiredResource>(); // List of required resources
    public int craftCount;
}
