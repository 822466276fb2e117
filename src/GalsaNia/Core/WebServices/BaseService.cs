namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// Base of the client side of one server service; its calls are sent as "service.method".
    /// </summary>
    public class BaseService
    {
        public BaseService(IRemoteServices remoting, string serviceName)
        {
            RemoteServices = remoting;
            ServiceName = serviceName;
        }

        public IRemoteServices RemoteServices { get; private set; }

        public string ServiceName { get; private set; }
    }
}
