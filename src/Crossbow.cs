/*
 * Fires an arrow from the tip toward the unit's prioritized enemy when Attack is invoked, and does
 * nothing if there is none.
 */
using UnityEngine;

public class Crossbow : MonoBehaviour
{
    [SerializeField] private Unit unit;
    [SerializeField] private GameObject arrow;

    [SerializeField] private Transform tip;

    public void Attack()
    {
        if (!unit.prioritizedEnemy) return;

        GameObject instantiatedArrow = Instantiate(arrow, tip.position, transform.rotation);
        Projectile projectile = instantiatedArrow.GetComponent<Projectile>();
        // Aims one unit above the enemy and one unit ahead of it along its facing direction.
        projectile.Launch(unit.prioritizedEnemy.transform.position + Vector3.up
            + unit.prioritizedEnemy.transform.forward);
    }
}
