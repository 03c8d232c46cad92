/*
 * Pages through tutorial panels, keeping one active and wrapping around at both ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialShower : MonoBehaviour
{
    public List<GameObject> helpPanels = new List<GameObject>();
    public int current;

    /// <summary>
    /// Hides every panel, then shows the first, so helpPanels must not be empty.
    /// </summary>
    public void Init()
    {
        current = 0;
        foreach (GameObject hp in helpPanels)
        {
            hp.SetActive(false);
        }
        helpPanels[0].SetActive(true);
    }

    /// <summary>
    /// With a step of +1 or -1, out-of-range results wrap. For example, with 4 panels, going back
    /// from 0 lands on 3 and going forward from 3 lands on 0.
    /// </summary>
    public void ShowNext(int plusOrMinus)
    {
        int indexMax = helpPanels.Count - 1;
        int tempInt = current + plusOrMinus;
        helpPanels[current].SetActive(false);
        current += plusOrMinus;
        if (tempInt >= 0 && tempInt <= indexMax)
        {
            helpPanels[current].SetActive(true);
        }
        else
        {
            if (tempInt < 0)
            {
                current = indexMax;
            }
            if (tempInt > indexMax)
            {
                current = 0;
            }
            helpPanels[current].SetActive(true);
        }
    }
}
