/*
 * Moves an enemy along its path with SplineAnimate and hurts the player when it reaches the end.
 * Reaching the end and dropping to zero health both go through Die. Die fires onDeathAction,
 * spawns the death effect, reports the death and awards price credits.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Splines;

public class Enemy : MonoBehaviour, IDamagable
{
    [Header("Main stats")]
    public float health;
    public float damage;
    public int price;

    [Header("Effects")]    
    [SerializeField] private GameObject deathVFX;

    [Header("Actions")]    
    public UnityEvent onSpawnAction;
    public UnityEvent onDeathAction;
 
    [Header("Path")]
    [SerializeField] private SplineContainer spline;
    [SerializeField] private SplineAnimate splineAnimate;

    private bool isDead;

    private void Start()
    {
        onSpawnAction?.Invoke();
        splineAnimate.Play();
    }

    private void Update()
    {
        if(splineAnimate.NormalizedTime >= 1)
        {
            DealDamage();
            Die();
        }
    }

    private void Die()
    {
        // Stops a second payout and death report when damage arrives again before Destroy takes
        // effect at the end of the frame.
        if (isDead) return;

        onDeathAction?.Invoke();

        Destroy(gameObject);
        // Instantiate an explosion...
        Destroy(Instantiate(deathVFX, transform.position, Quaternion.identity), 5);
        EnemiesManager.OnEnemyDied();

        isDead = true;
        GameManager.GetCredits(price);
    }

    private void DealDamage()
    {
        PlayerManager.instance.TakeDamage(damage);
        Debug.Log($"Player got damaged ({damage} HP)");
    }

    public void TakeDamage(float damage)
    {
        health -= damage;
        if (health <= 0) Die();
    }
}
