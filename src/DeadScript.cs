/*
 * Handles a ragdoll death body. Each frame the legs are clamped to ±90 degrees, a hit throws the
 * body with a strong upward force, and 2.5 seconds later every direct child is frozen in place as
 * a trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeadScript : MonoBehaviour
{
    public Rigidbody2D rBody;
    public Rigidbody2D[] Legs;

    void Update()
    {
        for(int i = 0; i < Legs.Length; i++)
        {
            if(Legs[i].rotation > 90)
            {
                Legs[i].rotation = 90f;
            }
            if(Legs[i].rotation < -90)
            {
                Legs[i].rotation = -90f;
            }
        }
    }

    public void Damage(float dir)
    {
        // dir sets the horizontal force; the upward 3000 is fixed.
        rBody.AddForce(new Vector2(dir, 3000));
        StartCoroutine(DeathCorountine());
    }

    IEnumerator DeathCorountine()
    {
        yield return new WaitForSeconds(2.5f);
        for (int i = 0; i < transform.childCount; i++)
        {
            // Each direct child needs both a Collider2D and a Rigidbody2D for this loop.
            transform.GetChild(i).GetComponent<Collider2D>().isTrigger = true;
            transform.GetChild(i).GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
        }
    }
}
