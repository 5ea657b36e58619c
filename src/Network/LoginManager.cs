/*
 * Persistent singleton that takes the player from a live connection to a session request. On
 * connect it swaps the connecting page for the login page; a guest or Facebook login then sends
 * CREATE_SESSION over TCP, and PlayerLoginData keeps the last request sent.
 */
using golf;
using Services;
using UnityEngine;

public class LoginManager : MonoBehaviour
{
    public static LoginManager Instance;

    public create_session PlayerLoginData { get; private set; }

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void OnConnected()
    {
        UIManager.Instance.Hide<UIConnectingPage>();
        UIManager.Instance.Show<UILoginPage>();
    }

    public void LoginAsGuest()
    {
        // A guest request carries no token and no Facebook id.
        Login(create_session.realm_enum.GUEST, null);
    }

    public void LoginWithFacebook()
    {
        GolfFacebook.Instance.Login(token =>
        {
            // No token: the player closed the Facebook login and stays on the login page.
            if (token != null)
            {
                Login(create_session.realm_enum.FACEBOOK, token, Facebook.UserId);
            }
        });
    }

    private void Login(create_session.realm_enum realm, string token, string facebookId = null)
    {
        PlayerLoginData = new create_session { realm = realm, token = token, facebook_id = facebookId };
        // The login page closes as soon as the request is sent, before the server replies.
        UIManager.Instance.Hide<UILoginPage>();

        req newReq = new req();
        newReq.type = req.type_enum.CREATE_SESSION;
        newReq.create_session_data = PlayerLoginData;
        GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Tcp, newReq);
    }
}
