/*
 * Spawns a five-pellet spread once, on Start. Each pellet is a half-size copy of Bullet that
 * carries this object's damage.
 */
using UnityEngine;

public class Bullet_Shotgun : MonoBehaviour
{
    public GameObject Bullet;
    public bool isPlayer;
    public int Damage;

    private void Start()
    {
        for (int bullets = 0; bullets < 5; bullets++)
        {
            // The int overload of Random.Range yields -5 to 4 degrees, and Quaternion.identity.z
            // is 0.
            GameObject _bullet = Instantiate(Bullet, transform.position, Quaternion.Euler(0, 0, Quaternion.identity.z + Random.Range(-5, 5)));
            _bullet.GetComponent<Rigidbody2D>().velocity = transform.localScale.x > 0 ? -_bullet.transform.right * 30 : _bullet.transform.right * 30;
            _bullet.GetComponent<BulletManager>().Damage = Damage;
            if (bullets == 0)
            {
                _bullet.GetComponent<BulletManager>().isPlayer = isPlayer;
            }
            _bullet.transform.localScale = _bullet.transform.localScale * 0.5f;
            // At speed 30 and a 0.35 s lifetime, a pellet travels at most about 10.5 units. Only
            // the first pellet receives isPlayer; the rest keep the prefab's value.
            Destroy(_bullet, 0.35f);
        }
    }
}
