using UnityEngine;

public class Car : MonoBehaviour
{
    public float dropHeight = 1f;

    //Puts the car back on its wheels a little above where it stands, heading kept
    public void ReDrop()
    {
        // From the start height 0.5 this gives 1.5.
        transform.position = transform.position + Vector3.up * dropHeight;
        // Pitch and roll are zeroed, and the heading stays.
        transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
    }
}
