using UnityEngine;

public class Keyboard : MonoBehaviour
{
    public static Keyboard instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// True when points beat the best score in PlayerPrefs, which then keeps points as the new best.
    /// </summary>
    public bool CheckIfNewRecord(int points)
    {
        if (points <= PlayerPrefs.GetInt("Highscore", 0))
            return false;
        PlayerPrefs.SetInt("Highscore", points);
        return true;
    }
}
