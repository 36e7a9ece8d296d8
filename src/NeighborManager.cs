/*
 * On Start, fills allDot with every child of the first child transform, in hierarchy order, which
 * is the order PathManager walks dots in.
 */
using UnityEngine;
using System.Collections.Generic;

public class NeighborManager : MonoBehaviour
{
    public List<Transform> allDot = new List<Transform>();
    public List<GameObject> Neighbor;
    public Transform[] dotKey;

    void Start()
    {
        for (int i = 0; i < transform.GetChild(0).childCount; i++)
        {
            allDot.Add(transform.GetChild(0).GetChild(i));
        }
    }
}
