using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class NotificationText : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(DestroyAfterTime());
    }

    /// <summary>
    /// Each notification removes itself 15 seconds after its Start runs.
    /// </summary>
    IEnumerator DestroyAfterTime()
    {
        yield return new WaitForSeconds(15);
        Destroy(this.gameObject);
    }

}
