using UnityEngine;

/// <summary>
/// The pop-up a guest gets instead of a members-only feature, asking them to sign up or log in.
/// </summary>
public class UIGuestLogin : MonoBehaviour
{
    public static UIGuestLogin Instance;

    public GameObject popUp;

    private void Awake()
    {
        Instance = this;
    }

    public void InitPopUp()
    {
        popUp.SetActive(true);
    }
}
