/*
 * Empty component; Start and Update do nothing.
 */
using UnityEngine;

public class GameScreenManager : MonoBehaviour
{
    
    void Start()
    {
        

    }

    void Update()
    {
        
    }
}
