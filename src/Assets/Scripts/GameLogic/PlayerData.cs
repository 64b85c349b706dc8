/*
 * Serializable snapshot of the player for saving: position, inventory names, counts, durability
 * and modifiers in separate lists, skill levels and values, money, the four equipped items and HP.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerData
{
    public Vector3 playerPosition;
    public List<string> inventoryItemNames;
    public List<int> inventoryItemCounts;
    public List<int> inventoryItemDurability;
    public List<int> inventoryItemModifier;
    public Constants.SkillLevel gatheringSkillLevel;
    public float gatheringSkillValue;
    public Constants.SkillLevel craftingSkillLevel;
    public float craftingSkillValue;
    public int moneyCount;

    public UsableItem weaponMelee;
    public UsableItem weaponRange;
    public UsableItem shield;
    public UsableItem armor;

    public float playerHP;

    /// <summary>
    /// The lists start empty, so the code that fills the snapshot can add to them without creating
    /// them first.
    /// </summary>
    public PlayerData()
    {
        inventoryItemNames = new List<string>();
        inventoryItemCounts = new List<int>();
        inventoryItemDurability = new List<int>();
        inventoryItemModifier = new List<int>();
    }
    
}
