/// <summary>
/// Anything that loses health when hit: enemies and the player.
/// </summary>
public interface IDamagable
{
    void TakeDamage(float damage);
}
