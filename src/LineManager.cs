using System.Collections.Generic;
using UnityEngine;

//Used to record ratties distance and get an average distance for post game stats
public class LineManager : MonoBehaviour
{
    //Values
    Transform target;

    float dist;

    //Reference
    EventManager eventManager;

    //List of floats
    public List<float> records = new List<float>();

    void Start()
    {
        //Reference find event manager, find the player in the scene and then start a repeat which will record the distance
        eventManager = FindObjectOfType<EventManager>();
        target = GameObject.FindGameObjectWithTag("Player").transform;
        // First sample after 3 seconds, then one every 3 seconds; samples before the event starts
        // are skipped.
        InvokeRepeating("RecordDistance", 3, 3);
    }


    void RecordDistance()
    {
        //If the event has started
        if (eventManager.eventStarted)
        {
            //Get the distance both line and player
            var distX = Vector3.Distance(target.position, transform.position);

            //Add to the list
            records.Add(distX);
        }
    }

    //Get the average of this list for post game stats
    public float GetAverageDist()
    {
        float sum = 0;

        foreach (float n in records)
        {
            sum += n;
        }

        // With no samples this divides 0 by 0 and returns NaN, so callers should expect it if the
        // event never started.
        float result = sum / records.Count;

        return result;
    }
}
