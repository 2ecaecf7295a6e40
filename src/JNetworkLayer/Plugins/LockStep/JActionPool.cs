/*
 * Gives every caller one process-wide static JObjectPool of JAction; actions are taken out with
 * Create and handed back with Destroy.
 */
namespace JNetworkLayer
{
    public class JActionPool
    {
        private static JObjectPool<JAction> s_PoolObjects = new JObjectPool<JAction>(1000);

        public static JAction Create()
        {
            JAction action = s_PoolObjects.Create();
            return action;
        }

        public static void Destroy(JAction action)
        {
            s_PoolObjects.Destroy(action);
        }
    }
}
