/*
 * Registers for incoming match requests; the handler reads the match request data but does nothing
 * with it.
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
        match_request match_requestData = e.response.match_request_data;
    }
}
