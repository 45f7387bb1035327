/*
 * Contract exposing connectivity state and a method that checks the connection.
 */
namespace Miromex.MWF.Interface
{
    public interface INetworkConnection
    {
        bool IsConnected { get; }
        void CheckNetworkConnection();
    }
}
