using UnityEngine;

public class ArrowManager : MonoBehaviour
{
    public int damage;
    public Rigidbody rigidb;
    public GameObject archer;
    private bool spent; // an arrow hits once, even where two colliders of one target meet it together

    private void OnTriggerEnter(Collider other)
    {
        if (spent || other.gameObject == archer)
        {
            return;
        }
        IEntity entity = other.gameObject.GetComponent<IEntity>();
        if (entity != null)
        {
            spent = true;
            entity.takeDamage(damage, archer);
            Destroy(gameObject);
        }
    }
}
