/*
 * Notify spawns textPrefab as this object's first child, so the newest message sorts first, and
 * writes the string into its TMP_Text if one is present.
 */
using TMPro;
using UnityEngine;

public class Notificationmanager : MonoBehaviour
{

    [SerializeField] private GameObject textPrefab;
    public void Notify(string text)
    {
        GameObject textGameObject = Instantiate(textPrefab, transform);
        textGameObject.transform.SetAsFirstSibling();
        TMP_Text textComponent = textGameObject.GetComponent<TMP_Text>();

        if (textComponent)
        {
            textComponent.text = text;
        }
    }
}
