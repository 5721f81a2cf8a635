/*
 * Returns a pooled trail object to the PathologicalGames SpawnPool named in particlesPoolName five
 * seconds after Despawn is called, then clears the TrailRenderer on its first child.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

public class TireTrail : MonoBehaviour
{
    private SpawnPool trailPool;
    private TrailRenderer myTrail;

    public string particlesPoolName;

    private void Start() {
        trailPool = PoolManager.Pools[particlesPoolName];
        myTrail = transform.GetChild(0).GetComponent<TrailRenderer>();
    }

    public void Despawn() {
        StartCoroutine(DoDespawn());
    }

    IEnumerator DoDespawn() {
        yield return new WaitForSeconds(5f);
        trailPool.Despawn(transform);
        // Clearing after the despawn means the next spawn starts with an empty trail.
        myTrail.Clear();
    }
}
