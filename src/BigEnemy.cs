/*
 * Logs a fixed message to the console when OnDeath is called.
 */
using UnityEngine;

public class BigEnemy : MonoBehaviour
{
    public void OnDeath()
    {
        Debug.Log("I cannot take this anymore");
    }
}
