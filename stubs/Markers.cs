// Stand-in for outside namespaces that the suite only imports (nothing is used from them); the real assemblies can't be had here.
namespace CaslShared
{
    internal static class NamespaceMarker
    {
    }
}

namespace CaslShared.Presentation.Common
{
    internal static class NamespaceMarker
    {
    }
}

namespace CaslLogic
{
    internal static class NamespaceMarker
    {
    }
}

namespace WMCore.Connection
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalsanix.Wireless.Framework.WBMObjects.WBMFIMBModem
{
    internal static class NamespaceMarker
    {
    }
}

namespace Calvalin.SOLDAFEN.IPC
{
    internal static class NamespaceMarker
    {
    }
}

namespace Calvalin.SOLDAFEN.SMSClassExtensions
{
    internal static class NamespaceMarker
    {
    }
}
