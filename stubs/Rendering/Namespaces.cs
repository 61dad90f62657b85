// Stand-in for namespaces that src/ only names in a using: one empty type each.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : System.Attribute
    {
    }
}

namespace Unity.Barracuda
{
    public class NNModel
    {
    }
}
