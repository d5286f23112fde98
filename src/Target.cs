/*
 * Raises and lowers one target by turning it between its starting rotation and that rotation
 * turned rotateDegrees about its own x axis. Once Play is called it loops: it waits a random idle
 * time, turns up over movingTime, stays up for a random time taken from GameManager's current
 * range, then turns down again. Stop ends the loop, and the target settles in SLEEP, which Update
 * leaves alone until Play.
 */
using UnityEngine;

public enum TargetState {SLEEP, IDLE, MOVING_IN, ACTIVE, MOVING_OUT}
public class Target : MonoBehaviour
{
    /// <summary>
    /// Starts IDLE but does not move, because start stays false until Play.
    /// </summary>
    public TargetState currentState = TargetState.IDLE;
    
    // Movimiento de targets
    public float movingTime = 0.5f;
    public float minIdleTime = 1.0f;
    public float maxIdleTime = 10.0f;
    [Range(0,180)] public float rotateDegrees = 90.0f;

    private float idleTime;
    private float stayTime;
    private float timer;
    private bool start;
    
    private Quaternion hide;
    private Quaternion show;

    // Use this for initialization
    void Start()
    {
        hide = transform.rotation;
        // Multiplying on the right turns about the target's own x axis rather than the world's.
        show = hide * Quaternion.Euler(rotateDegrees, 0, 0);
    }

    void Update()
    {
        switch(currentState)
        {
            case TargetState.IDLE:
                if(start)
                {
                    if (Time.time - timer >= idleTime)
                    {
                        timer = Time.time;
                        currentState = TargetState.MOVING_IN;
                    }
                }
                break;

            case TargetState.MOVING_IN:
                // Quaternion.Lerp clamps its fraction, and the final rotation is snapped once
                // movingTime has passed; with movingTime 0.5, the target is halfway up 0.25 s in.
                transform.rotation = Quaternion.Lerp(hide, show, (Time.time - timer) / movingTime);
                if(Time.time - timer >= movingTime)
                {
                    transform.rotation = show;
                    // Read when the target arrives, so each rise uses the range as narrowed so far
                    // by GameManager, never below minLimit.
                    stayTime = Random.Range(GameManager.instance.minTargetStayTime, GameManager.instance.maxTargetStayTime);
                    if (stayTime < GameManager.instance.minLimit)
                        stayTime = GameManager.instance.minLimit;
                    timer = Time.time;
                    if(start)
                    {
                    currentState = TargetState.ACTIVE;
                    }
                    else
                    {
                    currentState = TargetState.MOVING_OUT;
                    }
                }
                break;

            case TargetState.MOVING_OUT:
                transform.rotation = Quaternion.Lerp(show, hide, (Time.time - timer) / movingTime);
                if(Time.time - timer >= movingTime)
                {
                    transform.rotation = hide;
                    timer = Time.time;

                    if(start)
                    {
                    // Each new idle wait is drawn afresh between minIdleTime and maxIdleTime.
                    idleTime = Random.Range(minIdleTime, maxIdleTime);
                    currentState = TargetState.IDLE;
                    }
                    else
                    {
                    currentState = TargetState.SLEEP;
                    }
                }
                break;

            case TargetState.ACTIVE:
                if(Time.time - timer >= stayTime)
                {
                    timer = Time.time;
                    currentState = TargetState.MOVING_OUT;
                }
                break;
        }
    }

    public void Play()
    {
        start = true;
        idleTime = Random.Range(minIdleTime, maxIdleTime);
        timer = Time.time;
        currentState = TargetState.IDLE;
    }

    public void Stop()
    {
        start = false;
        // An idle target is already down and goes to SLEEP at once; one that is turning finishes
        // its turn, and one turning up then goes straight back down.
        if (currentState == TargetState.IDLE)
        {
            timer = Time.time;
            currentState = TargetState.SLEEP;
        }
    }
}
