/*
 * Moves one pooled arrow through its states. It is parked in SLEEP, loaded in front of the reticle
 * camera as IDLE, launched by physics as FLYING, and stopped as HIT on its first collision. The
 * script sits on a child whose parent holds the second Rigidbody, and that parent is the object
 * moved, reparented and scaled. A hit on a raised target scores and later shrinks the arrow away
 * in DESTROY before it returns to ArrowPool. Any other hit counts an error and parks the arrow in
 * the pool's blocked list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum ArrowState {SLEEP, IDLE, FLYING, HIT, DESTROY}
public class Arrow : MonoBehaviour
{
    public ArrowState currentState;

    // Propiedades de movimiento
    public float animationTime = 1.0f;
    public float coolDownTime = 3.0f;
    public float arrowDistance = 2.0f;
    public float force = 10.0f;
    public float spawnDelay = 0.5f;

    private Rigidbody rb;
    private Rigidbody rbParent;
    
    // Posiciones de dormido
    private Vector3 sleepPos;
    /// <summary>
    /// Taken from the parent in Start, so it is the spot ArrowPool spawned the arrow at; both the
    /// shrink-out and Reset return the arrow to this position.
    /// </summary>
    private Vector3 originalSize;
    private Quaternion originalRot;

    // Timer
    private float timer;
    // Sonidos
    public AudioClip fireSound;
    public AudioClip point;
    public AudioClip fail;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        rbParent = transform.parent.GetComponent<Rigidbody>();
        rb.isKinematic = rbParent.isKinematic = true;
        sleepPos = transform.parent.position;
        originalSize = transform.parent.localScale;
        originalRot = transform.parent.rotation;
    }

    void OnCollisionEnter(Collision col)
    {
        if(currentState == ArrowState.FLYING)
        {
            currentState = ArrowState.HIT;
            // Stopping and freezing both bodies pins the arrow where it struck; with HIT set,
            // later contacts are ignored, so a shot scores or fails only once.
            rbParent.angularVelocity = rb.angularVelocity = rbParent.velocity = rb.velocity = Vector3.zero;
            rb.isKinematic = rbParent.isKinematic = true;
            if (col.transform.CompareTag("Target"))
            {
                // The arrow's root becomes a child of the struck collider so it moves with the
                // target; Target is read one level up, so the tagged collider must sit under the
                // object carrying Target.
                transform.parent.SetParent(col.transform);
                Target auxTarget = col.transform.parent.GetComponent<Target>();
                // A target turning up, raised or turning down all score; hitting a lowered target
                // counts as a miss.
                if (auxTarget.currentState != TargetState.IDLE && auxTarget.currentState != TargetState.SLEEP)
                {
                    // Puntaje
                    AudioManager.instance.PlaySound(point);
                    GameManager.instance.points++;
                    GameManager.instance.targetCounter.text = GameManager.instance.points.ToString("00");
                    StartCoroutine("WaitToDestroy");
                }
                else
                {
                    AudioManager.instance.PlaySound(fail);
                    transform.GetComponent<Collider>().enabled = false;
                    transform.parent.GetComponent<Collider>().enabled = false;
                    // Penalizacion
                    GameManager.instance.errors++;
                    // Shows lives left: arrows 10 and errors 3 give "07", and once errors exceeds
                    // arrows the clamp holds it at "00".
                    GameManager.instance.arrowCounter.text = Mathf.Clamp(GameManager.instance.arrows - GameManager.instance.errors, 0, GameManager.instance.arrows).ToString("00");
                    ArrowPool.instance.BlockArrowInPool(this);
                }
            }
            else
            {
                AudioManager.instance.PlaySound(fail);
                transform.GetComponent<Collider>().enabled = false;
                transform.parent.GetComponent<Collider>().enabled = false;
                GameManager.instance.errors++;
                GameManager.instance.arrowCounter.text = Mathf.Clamp(GameManager.instance.arrows - GameManager.instance.errors, 0, GameManager.instance.arrows).ToString("00");
                ArrowPool.instance.BlockArrowInPool(this);
            }
        }
    }

    IEnumerator WaitToDestroy()
    {
        yield return new WaitForSeconds(coolDownTime);
        GoToSleep();
    }

    // Update is called once per frame
    void Update()
    {
        switch(currentState)
        {
            case ArrowState.SLEEP:
                break;

            case ArrowState.IDLE:
                break;

            case ArrowState.FLYING:
                break;

            case ArrowState.HIT:
                break;

            case ArrowState.DESTROY:
            if (Time.time - timer <= animationTime)
                {
                    // Linear shrink: with animationTime 1 and 0.25 s since GoToSleep, the scale is
                    // 75% of the original.
                    transform.parent.localScale = Vector3.Lerp(originalSize, Vector3.zero, (Time.time - timer) / animationTime);
                }
                else
                {
                    // Only after pose and size are restored is the arrow handed back as available.
                    transform.parent.SetParent(null);
                    transform.parent.position = sleepPos;
                    transform.parent.localScale = originalSize;
                    transform.parent.rotation = originalRot;
                    rbParent.velocity = rb.velocity = Vector3.zero;
                    rbParent.angularVelocity = rb.angularVelocity = Vector3.zero;
                    currentState = ArrowState.SLEEP;
                    ArrowPool.instance.ReturnArrowToPool(this);
                }
                break;

            default:
                break;
        }
    }

    public void GoToSleep()
    {
        // Only starts the shrink; Update finishes it, which is also how ArrowPool.Restart gets
        // blocked arrows back.
        timer = Time.time;
        currentState = ArrowState.DESTROY;
    }

    public void Reset()
    {
        transform.parent.SetParent(null);
        transform.parent.position = sleepPos;
        transform.parent.localScale = originalSize;
        rbParent.velocity = rb.velocity = Vector3.zero;
        rbParent.angularVelocity = rb.angularVelocity = Vector3.zero;
        currentState = ArrowState.SLEEP;
        ArrowPool.instance.ReturnArrowToPool(this);
    }

    public void ReadyToFire()
    {
        rbParent.velocity = rb.velocity = Vector3.zero;
        StartCoroutine("LoadArrow");
    }

    IEnumerator LoadArrow()
    {
        yield return new WaitForSeconds(spawnDelay);
        // After spawnDelay the arrow rides the reticle camera arrowDistance units ahead and only
        // then turns IDLE, the state GameManager waits for before firing.
        this.transform.parent.SetParent(Reticle.instance.cam);
        this.transform.parent.localPosition = Vector3.forward * arrowDistance;
        this.transform.parent.localRotation = Quaternion.identity;
        currentState = ArrowState.IDLE;
    }

    public void Fire()
    {
        // A click during the spawn delay or on an arrow already in flight does nothing.
        if(currentState != ArrowState.IDLE)
            return;
        
        AudioManager.instance.PlaySound(fireSound);
        transform.parent.SetParent(null);
        rb.isKinematic = rbParent.isKinematic = false;
        // The colliders come back on here since a miss turned them off.
        transform.GetComponent<Collider>().enabled = true;
        transform.parent.GetComponent<Collider>().enabled = true;
        rbParent.velocity = rb.velocity = Vector3.zero;
        // The impulse acts on the child body along its forward axis, which LoadArrow aligned with
        // the camera view.
        rb.AddForce(transform.forward * force, ForceMode.Impulse);
        currentState = ArrowState.FLYING;
    }
}
