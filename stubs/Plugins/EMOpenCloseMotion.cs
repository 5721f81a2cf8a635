// Stand-in for the bought UI motion plug-in (EMOpenCloseMotion, EMBase.STATE): Open and Close
// start a short opening or closing that ends in the OPENED or CLOSED state; SetStateToOpen and
// SetStateToClose jump to the end state. Nothing is drawn.
using UnityEngine;

public class EMBase : MonoBehaviour
{
    public enum STATE
    {
        OPENED,
        CLOSED,
        OPENING,
        CLOSING
    }
}

public class EMOpenCloseMotion : EMBase
{
    public STATE motionState = STATE.CLOSED;
    public float duration = 0.3f;

    private float timer;

    public void Open()
    {
        Open(false);
    }

    /// <summary>
    /// The flag is accepted; the stand-in plays every motion the same way.
    /// </summary>
    public void Open(bool flag)
    {
        motionState = STATE.OPENING;
        timer = duration;
    }

    public void Close()
    {
        Close(false);
    }

    public void Close(bool flag)
    {
        motionState = STATE.CLOSING;
        timer = duration;
    }

    public void SetStateToOpen()
    {
        motionState = STATE.OPENED;
        timer = 0;
    }

    public void SetStateToClose()
    {
        motionState = STATE.CLOSED;
        timer = 0;
    }

    void Update()
    {
        if (timer <= 0)
        {
            return;
        }

        timer -= Time.deltaTime;

        if (timer <= 0)
        {
            motionState = motionState == STATE.OPENING ? STATE.OPENED : STATE.CLOSED;
        }
    }
}
