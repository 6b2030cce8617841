/*
 * Declares a single query for current internet reachability, answered with one of four network
 * status values.
 */
namespace AgricultureApp
{
    public interface INetwork
    {
        NetworkStatus InternetConnectionStatus();
    }
    public enum NetworkStatus
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaWiFiNetwork,
        ReachableViaUnknownNetwork
    }
}
