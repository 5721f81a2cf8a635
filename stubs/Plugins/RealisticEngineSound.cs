// Stand-in for the bought engine sound plug-in (RealisticEngineSound_mobile): it holds the RPM the
// car sets and plays nothing.
using UnityEngine;

public class RealisticEngineSound_mobile : MonoBehaviour
{
    public float engineCurrentRPM;
}
