/*
 * Places the camera behind and above the car found by the CarGO tag, at the distance and height of
 * the chosen camera level, and turns it to the car's heading; view 0 snaps there each LateUpdate,
 * other views ease toward it at damping times deltaTime.
 */
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
    public Transform target;
    //Per camera level (0 is the bumperView): how far behind and how high above the car
    public float[] distances = { 0f, 4f, 6f, 9f };
    public float[] heights = { 1f, 1.5f, 2.5f, 4f };
    public float damping = 3f;
    float distance;
    float height;
    int view;

    public void GetTarget()
    {
        target = GameObject.FindGameObjectWithTag("CarGO").transform;
    }

    public void SetLevel(int level)
    {
        distance = distances[level];
        height = heights[level];
    }

    //0: placed at once, 1: eased into place
    public void SetView(int cameraView)
    {
        view = cameraView;
    }

    void LateUpdate()
    {
        if (!target)
        {
            return;
        }
        float heading = target.rotation.eulerAngles.y * Mathf.Deg2Rad;
        // Behind means opposite the heading: at heading 0 with level 2 (distance 6, height 2.5)
        // and the car at (0, 0.5, 0), the camera goes to (0, 3, -6), as the level-start test
        // expects.
        Vector3 wanted = target.position + new Vector3(-Mathf.Sin(heading) * distance, height, -Mathf.Cos(heading) * distance);
        if (view == 0)
        {
            transform.position = wanted;
        }
        else
        {
            transform.position = Vector3.Lerp(transform.position, wanted, damping * Time.deltaTime);
        }
        transform.rotation = Quaternion.Euler(0, target.rotation.eulerAngles.y, 0);
    }
}
