/*
 * Stand-in for the maker's online subscription (billing) service client, BolService. The real
 * service tells whether a model has a paid subscription plan; it is not rebuilt here. This
 * stand-in answers every request as the service does for a model without a subscription
 * (unpaid / not subscribed): RC_NOT_APPLICABLE.
 */
namespace BolService.Data
{
    public enum ResultCode
    {
        RC_SUCCESS,
        RC_NOT_APPLICABLE
    }
}

namespace BolService
{
    public class SubscriptionClient
    {
        /// <param name="serverConfig">BolService.ini's ServerConfig: which of the maker's servers
        /// to ask. The stand-in has only itself.</param>
        public SubscriptionClient(int serverConfig)
        {
        }

        /// <summary>
        /// Asks for the subscription of the model ("company model", as the installer names it).
        /// </summary>
        public Data.ResultCode GetSubscription(string modelName, int langID)
        {
            return Data.ResultCode.RC_NOT_APPLICABLE;
        }
    }
}
