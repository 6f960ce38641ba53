using UnityEngine;

public class UpdateDecalShadowScript : MonoBehaviour
{
    /// <summary>
    /// Each frame the shadow projector follows the car's x/z position and yaw. Its height and its
    /// other rotation axes are kept.
    /// </summary>
    private void Update()
    {
        Vector3 localPosition = this.projektor.position;
        localPosition.x = this.car.position.x;
        localPosition.z = this.car.position.z;
        this.projektor.position = localPosition;
        Vector3 eulerAngles = this.projektor.rotation.eulerAngles;
        eulerAngles.y = this.car.rotation.eulerAngles.y;
        Quaternion rotation = this.projektor.rotation;
        rotation.eulerAngles = eulerAngles;
        this.projektor.rotation = rotation;
    }

    public Transform car;

    public Transform projektor;
}
