/*
 * Component method that passes a given URL string to Application.OpenURL.
 */
using UnityEngine;

public class URLOpener : MonoBehaviour
{
    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }
}
