/*
 * Damages every Enemy within radius once, on the frame the explosion appears, then removes the
 * explosion after two seconds.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    [SerializeField] private float radius = 3f;
    [SerializeField] private float damage = 10;

    [SerializeField] private Transform decal;

    void Start()
    {
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, radius);

        foreach (var collider in hitColliders)
        {
            if (collider.TryGetComponent<Enemy>(out Enemy enemy))
            {
                enemy.TakeDamage(damage);
            }
        }
        // Detaching the decal keeps it in the scene when this object is destroyed.
        decal.parent = null;
        Destroy(gameObject, 2f);
    }
}
