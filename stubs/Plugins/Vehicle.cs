// Plain stand-in for the vehicle physics plug-in: a car that turns its inputs into rigidbody motion on the track.
using UnityEngine;

public class CarWheel : MonoBehaviour
{
    public bool m_grounded;
}

public class CarSettings : MonoBehaviour { }

public class CarVisuals : MonoBehaviour
{
    public bool human_sees_me;
}

public class CarControl : MonoBehaviour
{
    public CarWheel WheelFL, WheelFR, WheelRL, WheelRR;
    public Transform CenterOfMass;

    public float steerInput, motorInput, brakeInput, handbrakeInput;
    public int gearInput = 1;

    public float motorPerformancePeak = 7f;
    public float frontSidewaysGrip = 1f, rearSidewaysGrip = 1f;
    public float airDrag = 6f;

    const int TrackMask = 1 << 11;
    const float RayUp = 1.5f, Reach = 0.5f, Offset = 0.05f;

    // Reads the rigidbody's velocity (others may have changed it), adds the car's own forces and writes it back.
    void FixedUpdate()
    {
        var rb = GetComponent<Rigidbody>();
        float dt = Time.deltaTime;
        Vector3 v = rb.velocity, pos = transform.position;

        RaycastHit hit;
        bool near = Physics.Raycast(pos + Vector3.up * RayUp, Vector3.down, out hit, RayUp + Reach, TrackMask);
        WheelFL.m_grounded = WheelFR.m_grounded = WheelRL.m_grounded = WheelRR.m_grounded = near;
        // On the ground unless moving up away from it (a jump); gravity acts only in the air.
        bool onGround = near && (v.y <= 0.01f || pos.y < hit.point.y + Offset);
        if (!onGround) return;

        pos.y = hit.point.y + Offset;
        transform.position = pos;
        v.y = rb.useGravity ? -Physics.gravity.y * dt : 0f;

        Vector3 f = transform.forward; f.y = 0f; f.Normalize();
        Vector3 r = new Vector3(f.z, 0f, -f.x);
        float vf = Vector3.Dot(v, f), vs = Vector3.Dot(v, r);

        // Drive in the chosen gear (reverse is weaker), then air drag, rolling resistance and brakes against the motion.
        float gear = gearInput > 0 ? 1f : gearInput < 0 ? -0.5f : 0f;
        vf += motorInput * motorPerformancePeak * 1.5f * gear * dt;
        float slow = (Mathf.Max(airDrag, 0f) * 0.002f * vf * vf + 0.2f + brakeInput * 12f + handbrakeInput * 6f) * dt;
        vf = vf > 0f ? Mathf.Max(vf - slow, 0f) : Mathf.Min(vf + slow, 0f);

        // Side slip dies out with grip; the handbrake loosens the rear.
        float grip = (frontSidewaysGrip + rearSidewaysGrip * (1f - 0.7f * handbrakeInput)) * 0.5f;
        vs *= Mathf.Clamp01(1f - grip * 8f * dt);

        // Yaw rate grows with steer and speed: constant steer drives a circle of 12/steer metres at any speed.
        float yaw = steerInput * vf / 12f;
        Quaternion turn = Quaternion.AngleAxis(yaw * dt * Mathf.Rad2Deg, Vector3.up);
        rb.velocity = turn * (f * vf + r * vs) + Vector3.up * v.y;
        // On the ground the car stands on its wheels, heading kept; one rolled past 75 degrees is left for PlayerScript to reset,
        // its roll and pitch spin dying out.
        bool upright = Vector3.Angle(transform.up, Vector3.up) < 75f;
        if (upright) transform.rotation = Quaternion.LookRotation(f);
        // The rigidbody turns the car by its angular velocity.
        Vector3 av = upright ? Vector3.zero : rb.angularVelocity * 0.9f;
        av.y = yaw;
        rb.angularVelocity = av;
    }
}
