/*
 * Registers itself as the shared instance on Awake and can switch XR rendering off.
 */
using UnityEngine;
using UnityEngine.XR;

public class RuntimeCardboardLoader : MonoBehaviour
{
    public static RuntimeCardboardLoader instance;

    void Awake()
    {
        instance = this;
    }

    public void DisableVR()
    {
        XRSettings.enabled = false;
    }
}
