/*
 * Shows or hides an Image to match the active flag; ShowImage stores the flag and applies it at
 * once.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISwitchImage : MonoBehaviour
{
    public bool active;
    public Image activeImage;

    void UpdateImage()
    {
        if(active == true)
        {
            activeImage.enabled = active;
        }
        else
        {
            activeImage.enabled = active;
        }
    }

    public void ShowImage(bool show)
    {
        active = show;
        UpdateImage();
    }
}
