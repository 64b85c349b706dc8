using UnityEngine;

// Anything that can be hit: the player, enemies, natives and animals
public interface IEntity
{
    void takeDamage(int damage, GameObject attacker);
}
