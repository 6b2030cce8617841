// Stand-in for the ModernHttpClient package, which NuGet does not serve: the native handler
// hands on to the framework's HttpClientHandler.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
    }
}
