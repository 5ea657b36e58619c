using UnityEngine;

/// <summary>
/// The 3D elements of the menus, hidden while playing.
/// </summary>
public class Elements3D : MonoBehaviour
{
    public GameObject MenuElements;

    public void OnPlayingEnter()
    {
        MenuElements.SetActive(false);
    }

    public void OnMenuEnter()
    {
        MenuElements.SetActive(true);
    }
}
