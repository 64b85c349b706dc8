using UnityEngine;

public class ArrowManager : MonoBehaviour
{
    public int damage;
    public Rigidbody rigidb;
    public GameObject archer;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject == archer)
        {
            return;
        }
        IEntity entity = other.gameObject.GetComponent<IEntity>();
        if (entity != null)
        {
            entity.takeDamage(damage, archer);
            Destroy(gameObject);
        }
    }
}
