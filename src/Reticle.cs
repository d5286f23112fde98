using UnityEngine;

public class Reticle : MonoBehaviour
{
    public static Reticle instance;

    // La camara que sostiene la flecha
    public Transform cam;

    void Awake()
    {
        instance = this;
    }
}
