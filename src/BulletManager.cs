/*
 * Applies a bullet's damage on trigger contact with an Enemy or a Player and then destroys the
 * bullet; contact with any other collider does nothing.
 */
using UnityEngine;

public class BulletManager : MonoBehaviour
{
    public int Damage;
    public bool isPlayer;
    Vector2 startPos;

    void Start()
    {
        startPos = transform.position;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // The direction is the sign from the spawn point to the target. A start x of 2 and a
        // target x of 5 give -3, which becomes 1; a target at or left of the start gives -1.
        float dirDamage = startPos.x - col.transform.position.x; 
        dirDamage = dirDamage < 0 ? 1f : -1f;

        if (col.CompareTag("Enemy"))
        {
            col.gameObject.GetComponent<EnemyController>().Damage(Damage, dirDamage, transform.position, isPlayer);
        }
        else if (col.CompareTag("Player"))
        {
            col.gameObject.GetComponent<PlayerController>().Damage(Damage, dirDamage, transform.position);
        }

        if(col.CompareTag("Enemy") || col.CompareTag("Player"))
        { 
            Destroy(gameObject);
        }
    }
}
