/*
 * Supplies the simulation time to the network layer.
 */
namespace JNetworkLayer
{
    public interface JTimeDelegate
    {
        float GetSimulateTime();
    }

}
