/*
 * A trigger hitbox that deals random damage through the touched object's EnemyController or
 * PlayerController and plays its own AudioSource.
 */
using UnityEngine;

public class HitManager : MonoBehaviour
{
	public int[] Damage;

	public bool isPlayer;

    private Vector2 startPos;

	private void Start()
	{
        startPos = transform.position;
    }

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.CompareTag("Enemy"))
		{
            // The sign comes from the x position captured once in Start, not the current one. For
            // example, start x 2 and target x 5 gives -3, so the sign is 1. An equal x gives -1.
            var _sign = startPos.x - collision.transform.position.x;

            _sign = _sign < 0 ? 1 : -1;

            // Integer Random.Range excludes its upper bound, so damage runs from Damage[0] to
            // Damage[1]-1. Damage needs at least two elements.
            collision.gameObject.GetComponent<EnemyController>().Damage(Random.Range(Damage[0], Damage[1]), _sign, collision.transform.position , isPlayer);
			GetComponent<AudioSource>().Play();
		}
		else if (collision.CompareTag("Player"))
		{
            var _sign = startPos.x - collision.transform.position.x;

            _sign = _sign < 0 ? 1 : -1;

            collision.gameObject.GetComponent<PlayerController>().Damage(Random.Range(Damage[0], Damage[1]), _sign, collision.transform.position);
			GetComponent<AudioSource>().Play();
		}
	}
}
