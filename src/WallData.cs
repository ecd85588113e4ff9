/*
 * Five surface flags, all false unless set; the example and tests create instances directly.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Wall", menuName = "ScriptableObjects/Wall", order = 1)]
public class WallData : ScriptableObject{
    public bool canStand;
    public bool canRun;
    public bool sticky;
    public bool canHold;

    public bool resetsJump;
}
