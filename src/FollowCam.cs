using UnityEngine;

//Script for the moving cam behind Idiomegs
public class FollowCam : MonoBehaviour
{
    //A transform for Idiomeg to follow and a float for height, speed and offset
    public Transform target;
    public float height;
    public float speed;
    public float offset;

    //Adjust height if the device is larger than 6.5 inches
    void Start()
    {
        // The editor is excluded because its Screen.dpi reflects the host display rather than a
        // device.
        if (DeviceDiagonalSizeInInches() > 6.5f && !Application.isEditor)
        {
            // A 10 height becomes 12.5 on larger screens.
            height *= 1.25f;
        }
    }

    //In fixed update we adjust position
    void FixedUpdate()
    {
        //Get a vector3 based on the position of the target and the height
        Vector3 followWith = new Vector3(target.position.x, height, target.position.z - offset);

        //Slerp to the above position based on this objects current postion and the speed x deltaTime
        transform.position = Vector3.Slerp(transform.position, followWith, speed * Time.deltaTime);
    }

    //Used to adjust cam position
    public static float DeviceDiagonalSizeInInches()
    {
        //Get width
        float screenWidth = Screen.width / Screen.dpi;

        //Get height
        float screenHeight = Screen.height / Screen.dpi;

        //Calculate a diagonal measurement
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2f) + Mathf.Pow(screenHeight, 2f));

        return diagonalInches;

    }
}
