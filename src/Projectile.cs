/*
 * Flies a shell on a ballistic arc. Launch computes a starting velocity that reaches the
 * destination under gravity at the given speed. Update then adds gravity to that velocity and
 * turns the shell to face its motion each frame. Hitting a trigger tagged Enemy or Map deals
 * damage, optionally spawns an explosion and destroys the shell. The shell also removes itself
 * after selfDestructionTime.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    [Header("Projectile")]
    [SerializeField] private float damage = 10f;
    [SerializeField] private float speed = 20f;
    [SerializeField] private float selfDestructionTime = 5f;

    [Header("Arc Settings")]
    [SerializeField] private bool chooseHighArc;

    [Header("Explosion")]
    [SerializeField] private bool explodes;
    [SerializeField] private GameObject explosionPrefab;
    

    [HideInInspector] public Vector3 destination;

    private Vector3 velocity;
    private bool launched;
    private float gravity;

    private void Awake()
    {
        // Stored as a positive magnitude because both the arc formula and the downward step in
        // Update assume a positive value.
        gravity = Mathf.Abs(Physics.gravity.y);
    }

    private void Update()
    {
        if (!launched) return;
        
        velocity += Vector3.down * gravity * Time.deltaTime;
        transform.position += velocity * Time.deltaTime;

        // Skips LookRotation for a near-zero velocity, which has no direction to face.
        if (velocity.sqrMagnitude > 0.001f)
        {
            transform.rotation = Quaternion.LookRotation(velocity);
        }
    }

    // Public method to initiate projectile movement
    public void Launch(Vector3 destination)
    {
        Launch(destination, speed, chooseHighArc);
    }

    public void Launch(Vector3 destination, float initialSpeed, bool highArc = false)
    {
        this.destination = destination;
        speed = initialSpeed;
        chooseHighArc = highArc;
        velocity = CalculateBallisticVelocity(transform.position, destination, speed, chooseHighArc);
        if (velocity.sqrMagnitude > 0.001f)
        {
            transform.rotation = Quaternion.LookRotation(velocity);
        }
        launched = true;
        // Makes sure a shell that never touches a tagged collider is still removed.
        Destroy(gameObject, selfDestructionTime);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {
            if (other.TryGetComponent<IDamagable>(out IDamagable enemy))
                enemy.TakeDamage(damage);
            ExplodeIfNeeded();
            Destroy(gameObject);
        } else if (other.CompareTag("Map"))
        {
            ExplodeIfNeeded();
            Destroy(gameObject);
        }
    }

    private void ExplodeIfNeeded()
    {
        if (explodes && explosionPrefab != null)
        {
            Instantiate(explosionPrefab, transform.position, Quaternion.Euler(0, Random.Range(-180, 180), 0));
        }        
    }

    private Vector3 CalculateBallisticVelocity(Vector3 start, Vector3 target, float launchSpeed, bool highArc)
    {
        Vector3 toTarget = target - start;
        Vector3 toTargetXZ = new Vector3(toTarget.x, 0, toTarget.z);
        float xzDistance = toTargetXZ.magnitude;
        float yDistance = toTarget.y;
        float v2 = launchSpeed * launchSpeed;

        // if the target is very close - launch straight up/down
        if (xzDistance < 0.0001f)
        {
            if (yDistance > 0) return Vector3.up * launchSpeed;
            else return toTarget.normalized * launchSpeed;
        }

        // This is the discriminant of the launch-angle equation; a negative value means
        // launchSpeed cannot reach the target.
        float underSqrt = v2 * v2 - gravity * ( gravity * xzDistance * xzDistance + 2 * yDistance * v2 );

        // if there isn't enough launch speed - launch at max angle towards target
        if (underSqrt < 0) {
            return toTarget.normalized * launchSpeed;
        }

        float root = Mathf.Sqrt(underSqrt);
        // Example with speed 20, gravity 9.81 and a target 10 units away on level ground: v2 is
        // 400, underSqrt is about 150376 and root is about 387.8. That gives a low angle near 7
        // degrees and a high angle near 83 degrees.
        float lowAngle = Mathf.Atan2(v2 - root, gravity * xzDistance);
        float highAngle = Mathf.Atan2(v2 + root, gravity * xzDistance);
        float chosenAngle = highArc ? highAngle : lowAngle;

        // Splits the speed into a horizontal part along the ground direction and a vertical part.
        return toTargetXZ.normalized * (Mathf.Cos(chosenAngle) * launchSpeed)
            + Vector3.up * (Mathf.Sin(chosenAngle) * launchSpeed);
    }
}
