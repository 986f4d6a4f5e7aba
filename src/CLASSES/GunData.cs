/*
 * Shared asset holding a gun's sighting pose, its shooting values and its live ammo and reload
 * state, which the sight, UI and gun components read and the gun component changes while playing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Gun", menuName = "Weapon/Gun")]
public class GunData : ScriptableObject
{
    [Header("Info")]
    public new string name;
    public Vector3 sightingPos;
    public Quaternion sightingRot;

    [Header("Shooting")]
    public float damage;

    public float maxDistance;

    public float impactForce;

    [Header("Reloading")]
    public int currentAmmo;
    public bool bulletInChamber;
    public int magSize;
    public float reloadTime;

    [Header("Reloading check")]
    public bool reloading;
}
