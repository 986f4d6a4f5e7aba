/*
 * Writes the gun's ammo to a Text as loaded / capacity, with the chambered round counted on both
 * sides.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI : MonoBehaviour
{
    [SerializeField] private GunData gunData;

    public Text AmmoCounter;

    private int inGun;

    private bool reloading;

    public void checkAmmo()
    {
        if(gunData.bulletInChamber)
        {
            inGun = 1;
        }
        else
        {
            inGun = 0;
        }
        // With 7 rounds in the magazine, a round chambered and magSize 8, the text reads "8 / 9".
        AmmoCounter.text = string.Format("{0} / {1}", gunData.currentAmmo + inGun, gunData.magSize + 1);
    }
}
