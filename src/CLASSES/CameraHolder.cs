/*
 * Copies camPos's world position onto this object every frame and leaves its rotation untouched.
 */
using UnityEngine;

public class CameraHolder : MonoBehaviour
{

    public Transform camPos;

    private void Update()
    {
        transform.position = camPos.position;
    }

}
