/*
 * Item asset, made from the asset menu, that adds durability starting at 100, modifiers and a
 * usable-item type.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable object/UsableItem")]
public class UsableItem : Item
{
    public int durability = 100;
    public int itemModifier;
    public int itemBaseModifier;
    public int decayModifier;
    public Constants.UsableItemType usableItemType;
}
