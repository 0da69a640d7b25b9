// Stand-in for the Android runtime (Mono.Android), absent here: the ResourceIdManager that src/Resource.Designer.cs calls.
namespace Android.Runtime;

public static class ResourceIdManager
{
    public static void UpdateIdValues()
    {
    }
}
