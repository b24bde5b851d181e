// Stand-in for the Xamarin.FFImageLoading.Forms package (not served here): only the members DorviRen calls.
// DorviRen's files import these namespaces but call nothing in them; a namespace exists only
// where a type does, so each holds one empty internal class.

namespace FFImageLoading
{
    internal static class NamespaceHolder
    {
    }
}

namespace FFImageLoading.Helpers
{
    internal static class NamespaceHolder
    {
    }
}
