// Stand-in for the Plugin.InputKit package (not served here): only the members DorviRen's XAML sets.
// DorviRen's files import these namespaces but call nothing in them; a namespace exists only
// where a type does, so each holds one empty internal class.

namespace Plugin.InputKit
{
    internal static class NamespaceHolder
    {
    }
}

namespace Plugin.InputKit.Shared.Configuration
{
    internal static class NamespaceHolder
    {
    }
}
