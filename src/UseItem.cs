/*
 * Logs the name of the used item; Use is static, so callers need no component instance.
 */
using UnityEngine;

public class UseItem : MonoBehaviour
{
    public static void Use(string itemName)
    {
        Debug.Log("Custom item usage executing for item: " + itemName);
    }
}
