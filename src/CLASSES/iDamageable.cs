/// <summary>
/// Contract for objects that accept a float damage amount through Damage.
/// </summary>
public interface iDamageable
{
    void Damage(float damage);
}
