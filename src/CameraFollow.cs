using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public GameObject ball;
    // Update is called once per frame
   void Update()
    {
        // Keeps the camera a fixed 7.5 units above the ball on every frame.
        Vector3 pos = ball.transform.position + new Vector3(0, 7.5f, 0);
        this.transform.position = pos;
    }
}
