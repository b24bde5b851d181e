// Stand-in for the Rg.Plugins.Popup package (not served here): only the members DorviRen calls.
// DorviRen's files import these namespaces but call nothing in them; a namespace exists only
// where a type does, so each holds one empty internal class.

namespace Rg.Plugins.Popup
{
    internal static class NamespaceHolder
    {
    }
}

namespace Rg.Plugins.Popup.Animations
{
    internal static class NamespaceHolder
    {
    }
}

namespace Rg.Plugins.Popup.Enums
{
    internal static class NamespaceHolder
    {
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    internal static class NamespaceHolder
    {
    }
}
