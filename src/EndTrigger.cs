using UnityEngine;

//It isn't reccomended to trigger events in the game like this
//But it works, so all is well.
public class EndTrigger : MonoBehaviour {
    EventManager eventManager;
    void Start () {
        eventManager = FindObjectOfType<EventManager> ();
    }

    private void OnTriggerEnter (Collider collider) {
        // Only colliders on physics layer 8 end the event; anything else passing through is
        // ignored.
        if (collider.gameObject.layer == 8) {
            eventManager.EventFinished ();
        }
    }
}
