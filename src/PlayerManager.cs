/*
 * Holds player health, reachable through the static instance set in Awake. TakeDamage keeps health
 * at zero or above and loses the level through GameManager.LevelLost when damage reaches the
 * remaining health. It starts the damage dialog only on the first hit.
 */
using TMPro;
using UnityEngine;

public class PlayerManager : MonoBehaviour, IDamagable
{    
    public float health;
    
    public static PlayerManager instance;
    bool gotDamaged;

    void Awake()
    {
        instance = this;
    }

    public void TakeDamage(float damage)
    {
        if (health - damage > 0)
        {
            health -= damage;
        }
        else
        {
            health = 0;
            Defeat();
        }        

        if(!gotDamaged)
        {   
            DialogScreensManager.instance.StartDialog(DialogScreensManager.instance.damageDialog);
        }

        gotDamaged = true;
    }

    private void Defeat()
    {
        GameManager.LevelLost();
    }
}
