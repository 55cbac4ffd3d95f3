/*
 * Zaps the unit's prioritized enemy. Attack draws the bolt line from boltStart to the enemy and
 * damages the enemy at once. It also starts a 0.1 second coroutine that only animates the alpha
 * clip threshold of the bolt material.
 */
using System.Collections;
using UnityEngine;

public class TeslaCoil : MonoBehaviour
{
    [SerializeField] private Unit unit;
    [SerializeField] private Transform boltStart;
    [SerializeField] private LineRenderer bolt;
    [SerializeField] private float damage;

    private static readonly int AlphaClipThreshold = Shader.PropertyToID("_AlphaClipThreshold");

    public void Attack()
    {
        if (!unit.prioritizedEnemy) return;

        bolt.SetPosition(0, boltStart.position);
        bolt.SetPosition(1, unit.prioritizedEnemy.transform.position);

        StartCoroutine(AttackCoroutine());       

        unit.prioritizedEnemy.TryGetComponent<IDamagable>(out IDamagable enemy);
        enemy.TakeDamage(damage);        
    }

    IEnumerator AttackCoroutine() 
    {
        bolt.material.SetFloat(AlphaClipThreshold, 1);
        float t = 0.1f; // total time
        while (t > 0f)
        {
            t -= Time.deltaTime;
            float normalized = Mathf.Clamp01(t / 0.1f);
            // The threshold rises from 0 to 1 and falls back as normalized goes from 1 to 0; at
            // normalized 0.75 it is 1 - 0.5³ = 0.875.
            float spike = 1f - Mathf.Pow(Mathf.Abs(1f - 2f * normalized), 3f);
            bolt.material.SetFloat(AlphaClipThreshold, spike);
            yield return null;
        }
        bolt.material.SetFloat(AlphaClipThreshold, 1);
    }    
}
