/*
 * Registers for incoming match requests; the handler does nothing with them.
 */
using golf;

public class OnMatchRequestReceived : BaseCallbackHandler
{
    public OnMatchRequestReceived()
    {
        RegisterEvent(req.type_enum.MATCH_REQUEST_RECEIVED, Receive);
    }

    private void Receive(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
    }
}
