/*
 * Deletes all PlayerPrefs in Awake, so stored coins, counters and unlocks return to first-run
 * defaults.
 */
using UnityEngine;

public class ResetPrefs : MonoBehaviour
{
    private void Awake() {
        PlayerPrefs.DeleteAll();
    }
}
