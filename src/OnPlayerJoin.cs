/*
 * Logs the server's match-queue update as one warning line that lists each queued user followed by
 * a space.
 */
using System.Text;
using golf;
using UnityEngine;

public class OnPlayerJoin : BaseCallbackHandler
{
    public OnPlayerJoin()
    {
        RegisterEvent(req.type_enum.USER_JOINED_MATCH_QUEUE, Receive);
    }

    private void Receive(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
        StringBuilder msg = new StringBuilder("Utenti ora in coda: ");
        foreach(string user in e.response.users_joined_data.users_queue)
        {
            msg.Append(user).Append(" ");
        }
        Debug.LogWarning(msg.ToString());
    }
}
