// Stand-in for Unity's Cloth component: keeps the accelerations the game sets (wind); no cloth is
// simulated.
namespace UnityEngine
{
    public sealed class Cloth : Component
    {
        public Vector3 externalAcceleration { get; set; }

        public Vector3 randomAcceleration { get; set; }
    }
}
