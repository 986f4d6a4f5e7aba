/*
 * Tilts the held weapon against mouse movement. Each frame the raw mouse deltas are scaled by
 * swayMultiplier and turned into degrees about the right and up axes. The local rotation is then
 * slerped toward that target by swaySmooth times deltaTime. With no mouse movement the target is
 * identity, so the weapon settles back to its unrotated local pose.
 */
using UnityEngine;

public class weaponSway : MonoBehaviour
{

    [Header("Sway Settings")]
    public float swaySmooth;
    public float swayMultiplier;

    private void Update()
    {
        //getting mouse input
        float mouseX = Input.GetAxisRaw("Mouse X") * swayMultiplier;
        float mouseY = Input.GetAxisRaw("Mouse Y") * swayMultiplier;

        //calculating target rotation
        Quaternion rotationX = Quaternion.AngleAxis(-mouseY, Vector3.right);
        Quaternion rotationY = Quaternion.AngleAxis(mouseX, Vector3.up);

        Quaternion targetRotation = rotationX * rotationY;


        //this rotates your weapon to position
        transform.localRotation = Quaternion.Slerp(transform.localRotation, targetRotation, swaySmooth * Time.deltaTime);
    }
}
