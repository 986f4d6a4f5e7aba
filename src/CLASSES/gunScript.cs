/*
 * Reads keys each frame and runs a manual pistol cycle over the shared GunData. A shot uses the
 * chambered round and the magazine. E toggles a reload mode in which each Z press loads one round.
 * Pressing and then releasing R racks the slide and chambers a round. Shots raycast from
 * barrelRaycast and either damage a Target or push a Rigidbody, the sight key drives Sights and
 * the animator, and the UI text is refreshed after shots, loads, the slide release and Start.
 */
using UnityEngine;

public class gunScript : MonoBehaviour
{
    [Header("Keybinds")]
    public KeyCode shootKey = KeyCode.Mouse0;
    public KeyCode sightKey = KeyCode.Mouse1;
    public KeyCode magKey = KeyCode.E;
    public KeyCode slideKey = KeyCode.R;

    [Header("References")]
    [SerializeField] private GunData gunData;
    public Transform barrelRaycast;
    [SerializeField] private Animator gunAnimator;
    public UI UIScript;
    public Sights sightScript;
    public MeshRenderer mrBullet;

    /// <summary>
    /// The parameter names are hashed once, so the animator calls avoid a lookup by string.
    /// </summary>
    private static readonly int shootAnim = Animator.StringToHash("Shooting");
    private static readonly int walkAnim = Animator.StringToHash("Walking");
    private static readonly int sightingAnim = Animator.StringToHash("Sighting");
    private static readonly int reloadingAnim = Animator.StringToHash("Reloading");
    private static readonly int slideAnim = Animator.StringToHash("Rack slide");

    /// <summary>
    /// Every shot clears readyToShoot. Within this class only enableShoot sets it again.
    /// </summary>
    private bool readyToShoot = true;
    /// <summary>
    /// Local mirror of gunData.reloading. The E key toggles both together.
    /// </summary>
    private bool reloading;

    private bool canShoot() => !gunData.reloading && readyToShoot;

    /// <summary>
    /// If the asset is still in reload mode, Start leaves that mode and removes one magazine round.
    /// The guard keeps the count from dropping below zero.
    /// </summary>
    private void Start()
    {
        if (gunData.reloading)
        {
            gunData.reloading = false;

            if (gunData.currentAmmo > 0)
            {
                gunData.currentAmmo--;
            }
        }

        UIScript.checkAmmo();
    }

    private void Update()
    {
        Debug.DrawRay(barrelRaycast.position, barrelRaycast.forward);

        inputData();
    }

    public void Shoot()
    {
        if (canShoot())
        {
            // currentAmmo counts the rounds in the magazine and bulletInChamber the chambered
            // round. For example, 8 rounds plus a chambered one leave 7 plus a chambered one after
            // a shot.
            if ((gunData.currentAmmo > 0) && (gunData.bulletInChamber == true))
            {
                Debug.Log("Shot1");

                readyToShoot = false;
                gunAnimator.SetTrigger(shootAnim);

                gunData.currentAmmo--;
                // The ray starts at barrelRaycast but points along this object's forward axis, out
                // to gunData.maxDistance, and it reports the nearest hit.
                if (Physics.Raycast(barrelRaycast.position, transform.forward, out RaycastHit hit, gunData.maxDistance))
                {
                    targetHit(hit);
                }
            }
            else if ((gunData.currentAmmo == 0) && (gunData.bulletInChamber == true))
            {
                // On the last round the magazine is already empty, so the shot empties the chamber
                // instead.
                readyToShoot = false;

                Debug.Log("Shot2");

                gunAnimator.SetTrigger(shootAnim);
                gunData.bulletInChamber = false;
                if (Physics.Raycast(barrelRaycast.position, transform.forward, out RaycastHit hit, gunData.maxDistance))
                {
                    targetHit(hit);
                }
            }
            else
            {
                // When nothing is chambered, nothing is fired; this branch only hides the bullet
                // mesh.
                mrBullet.enabled = false;
            }

            UIScript.checkAmmo();
        }
    }

    private void targetHit(RaycastHit hitInfo)
    {
        Target target = hitInfo.transform.GetComponent<Target>();
        if (target != null)
        {
            // Damage is a fixed 50 rather than gunData.damage, so a Target with the default 100
            // health falls after two hits.
            target.TakeDamage(50);
        }

        if (hitInfo.rigidbody != null)
        {
            // The push goes against the surface normal, into the hit surface, scaled by
            // impactForce.
            hitInfo.rigidbody.AddForce(-hitInfo.normal * gunData.impactForce);
        }
    }

    private void enableShoot()
    {
        // Shooting stays locked while the shared reload flag is on.
        if (!gunData.reloading)
        {
            readyToShoot = true;
        }
    }

    private void inputData()
    {
        //shooting
        if (Input.GetKeyDown(shootKey))
        {
            Shoot();
        }

        //walk animation
        if (Input.GetKeyDown(KeyCode.W)
        || Input.GetKeyDown(KeyCode.A)
        || Input.GetKeyDown(KeyCode.S)
        || Input.GetKeyDown(KeyCode.D))
        {
            gunAnimator.SetBool(walkAnim, true);
        }
        if (Input.GetKeyUp(KeyCode.W)
        || Input.GetKeyUp(KeyCode.A)
        || Input.GetKeyUp(KeyCode.S)
        || Input.GetKeyUp(KeyCode.D))
        {
            // The walk animation stops only when no movement key is still held, so releasing one
            // of two held keys keeps it running.
            if (!Input.GetKey(KeyCode.W)
            && !Input.GetKey(KeyCode.A)
            && !Input.GetKey(KeyCode.S)
            && !Input.GetKey(KeyCode.D))
            {
                gunAnimator.SetBool(walkAnim, false);
            }
        }


        //reloading
        if (Input.GetKeyDown(KeyCode.Z) && reloading && gunData.currentAmmo != gunData.magSize)
        {
            // The outer != check already stops loading at magSize. This guard matters only when
            // currentAmmo is above magSize.
            if (gunData.currentAmmo < gunData.magSize)
            {
                gunData.currentAmmo++;
            }

            if (gunData.currentAmmo >= 1)
            {
                // The bullet mesh shows again once the magazine holds a round.
                mrBullet.enabled = true;
            }

            UIScript.checkAmmo();
        }
        // The first E press enters reload mode and the next press leaves it. Entering with an
        // empty magazine hides the bullet mesh.
        if (Input.GetKeyDown(magKey) && !reloading)
        {
            gunData.reloading = true;
            reloading = true;
            gunAnimator.SetBool(reloadingAnim, true);

            if (gunData.currentAmmo == 0)
            {
                mrBullet.enabled = false;
            }
        }
        else if (Input.GetKeyDown(magKey) && reloading)
        {
            gunData.reloading = false;
            reloading = false;
            gunAnimator.SetBool(reloadingAnim, false);

            // This runs after gunData.reloading is cleared, so enableShoot restores readyToShoot.
            enableShoot();
        }


        //sliding
        if (Input.GetKeyDown(slideKey) && canShoot() && gunData.currentAmmo > 0)
        {
            // Pressing R throws out any chambered round and takes one from the magazine. For
            // example, 5 rounds plus a chambered one become 4 with the chamber empty. canShoot
            // blocks this during reload mode and between shots.
            gunData.bulletInChamber = false;

            gunData.currentAmmo--;

            gunAnimator.SetBool(slideAnim, true);
        }
        else if (Input.GetKeyUp(slideKey) && canShoot() && gunAnimator.GetBool(slideAnim))
        {
            // Only a release that follows an accepted press chambers a round, because the
            // animator's slide bool records that the press happened.
            gunData.bulletInChamber = true;

            gunAnimator.SetBool(slideAnim, false);

            UIScript.checkAmmo();
        }


        //sighting
        if (Input.GetKeyDown(sightKey))
        {
            // The Sights movement and the animator's sighting bool are switched together on press
            // and on release.
            sightScript.startAim();
            gunAnimator.SetBool(sightingAnim, true);
        }
        if (Input.GetKeyUp(sightKey))
        {
            sightScript.exitAim();
            gunAnimator.SetBool(sightingAnim, false);
        }
    }
}
