/*
 * Hardware product kinds valued 1 to 11, each with a display text from DescriptionAttribute.
 * Several texts put the words in a different order from the member names: Counter3D shows as "3D
 * Counter" and Mini3D as "3D Mini". Lookups by name and by text therefore give different strings.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum ProductType
    {
        [Description("3D Counter")]
        Counter3D = 1,

        [Description("3D Mini")]
        Mini3D = 2,

        [Description("Mesh Hub")]
        MeshHub = 3,

        [Description("Space Sense")]
        SpaceSense = 4,

        [Description("ESL")]
        ESL = 5,

        [Description("Bus Controller")]
        BusController = 6,

        [Description("Depth Sense")]
        DepthSense = 7,

        [Description("Centroid")]
        Centroid = 8,

        [Description("ProWave")]
        ProWave = 9,

        [Description("Face Cam")]
        FaceCam = 10,

        [Description("ESL Transmitter")]
        ESLTransmitter = 11,
    }
}
