/*
 * Tells whether the network can be used now.
 */
namespace Ext.Auth.Map
{
    public interface INetworkDetector
    {
        bool IsAvailable { get; }
    }
}
