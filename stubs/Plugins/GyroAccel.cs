// Plain stand-in for the MSP_Input device tilt: the roll is what the start sets.
namespace MSP_Input
{
    public class GyroAccel : UnityEngine.MonoBehaviour
    {
        static float roll;
        public static float GetRoll() { return roll; }
        public static void SetRoll(float degrees) { roll = degrees; }
    }
}
