/*
 * Each frame moves the projector to the car's x and z while keeping its own height, and copies the
 * car's yaw while keeping its own pitch and roll, so the decal follows the car across the ground.
 */
using UnityEngine;

public class UpdateDecalShadowScript : MonoBehaviour
{
    private void Update()
    {
        Vector3 position = this.projektor.position;
        position.x = this.car.position.x;
        position.z = this.car.position.z;
        this.projektor.position = position;
        Vector3 eulerAngles = this.projektor.rotation.eulerAngles;
        eulerAngles.y = this.car.rotation.eulerAngles.y;
        Quaternion rotation = this.projektor.rotation;
        rotation.eulerAngles = eulerAngles;
        this.projektor.rotation = rotation;
    }

    public Transform car;

    public Transform projektor;
}
