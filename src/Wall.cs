/*
 * Attaches WallData to a collider, which the movement checks read on a hit.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
    public WallData data;
}
