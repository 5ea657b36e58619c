/*
 * Base for handlers that hook message types to GolfNetworkManager's event dispatcher.
 */
using golf;

public class BaseCallbackHandler
{
    protected void RegisterEvent(req.type_enum type, NetworkEventHandler.EventHandler handler)
    {
        GolfNetworkManager.Instance.Events.RegisterEvent(type, handler);
    }
}
