/*
 * Creates poolSize arrows at start and hands them out last in, first out. Scored arrows come back
 * through ReturnArrowToPool, while missed ones wait in a blocked list until Restart shrinks them
 * back in.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArrowPool : MonoBehaviour
{
    public int poolSize;
    public List<Arrow> availableArrows;
    public List<Arrow> notAvailableArrows;

    public GameObject arrowPrefab;
    public static ArrowPool instance;

    void Awake()
    {
        instance = this;
    }

	void Start()
    {
        availableArrows = new List<Arrow>();
		for (int i = 0; i < poolSize; i++)
        {
            // Each copy spawns one unit lower than the last (i = 0 at y -1, i = 2 at y -3), and
            // Arrow records this as its parking pose.
            GameObject arrow = GameObject.Instantiate(arrowPrefab, -Vector3.up * (i+1), Quaternion.identity);
            arrow.transform.name = "Arrow" + i.ToString("00");
            Arrow auxScript = arrow.transform.GetChild(0).GetComponent<Arrow>();
            availableArrows.Add(auxScript);
        }
    }

    public bool ArrowIsAvailable()
    {
        return availableArrows.Count > 0;
    }

    public Arrow GetArrowFromPool()
    {
        // Callers must check ArrowIsAvailable first; on an empty list the index is -1 and the call
        // throws.
        Arrow auxArrow = availableArrows[availableArrows.Count-1];
        availableArrows.RemoveAt(availableArrows.Count-1);
        return auxArrow;
    }

    public void ReturnArrowToPool(Arrow newArrow)
    {
        availableArrows.Add(newArrow);
    }

    public void BlockArrowInPool(Arrow newArrow)
    {
        notAvailableArrows.Add(newArrow);
    }

    public void Restart()
    {
        for (int i = 0; i < notAvailableArrows.Count; i++)
        {
            notAvailableArrows[i].GoToSleep();
        }
        notAvailableArrows.Clear();
    }
}
