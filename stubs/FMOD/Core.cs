// Stand-in for FMOD's low level types that the game fills in: VECTOR and ATTRIBUTES_3D
// (plain data handed to EventInstance.set3DAttributes).
namespace FMOD
{
    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
    }
}
