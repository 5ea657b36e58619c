using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the in-game flyers that are asked for one after another, each for FlyerDuration seconds.
/// </summary>
public class UIFlyersRequestsManager : MonoBehaviour
{
    [SerializeField] private float FlyerDuration = 1.5f;

    private readonly Queue<UIObject> requests = new Queue<UIObject>();

    public void RequestInGameFlyerShow<T>() where T : UIObject
    {
        requests.Enqueue(UIManager.Instance.Get<T>());
        if (requests.Count == 1)
        {
            StartCoroutine(ShowRequests());
        }
    }

    IEnumerator ShowRequests()
    {
        while (requests.Count > 0)
        {
            UIObject flyer = requests.Peek();
            flyer.Show();
            yield return new WaitForSeconds(FlyerDuration);
            flyer.Hide();
            requests.Dequeue();
        }
    }
}
