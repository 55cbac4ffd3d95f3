/*
 * Declares empty Start and Update callbacks, so the component does nothing.
 */
using UnityEngine;

public class DialogEventsManager : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
