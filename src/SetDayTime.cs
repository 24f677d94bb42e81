/*
 * Sets the day cycle's progress to a fixed fraction at startup. If the DayCycleManager singleton
 * does not exist yet, it checks for it once per frame until it appears.
 */
using System.Collections;
using UnityEngine;

public class SetDayTime : MonoBehaviour
{
    [SerializeField]
    private bool SetOnStart = true;

    /// <summary>
    /// Written unchanged into DayCycle.Percents.
    /// </summary>
    [SerializeField]
    private float DayTimePercents = 0.72f;


    void Start ()
	{

	    if (!SetOnStart)
	    {

	        return;
	    }


	    if (DayCycleManager.Instance)
	    {
	        DayCycleManager.Instance.DayCycle.Percents = DayTimePercents;

	    }
        else
        {
            StartCoroutine(SetGameTime(DayTimePercents));
        }

    }


    IEnumerator SetGameTime(float time)
    {
        // If the manager never appears, this loop runs until the object is disabled or destroyed.
        while (DayCycleManager.Instance == false)
        {
            yield return null;
        }

        DayCycleManager.Instance.DayCycle.Percents = time;
    }
}
