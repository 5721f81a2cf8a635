/*
 * Drives a raycast-suspended arcade car. FixedUpdate casts one ray per wheel to push the rigidbody
 * up and seat the wheels, then detects drifts from sideways velocity. It also applies throttle,
 * steering, gravity and a speed cap, and steps a gear counter from 0 to 3. Update reads the brake
 * input, tunes drag, acceleration and the drift threshold, and moves the engine rpm that
 * FixedUpdate passes to the engine sound. Start must run first, because it caches scene objects by
 * name and builds the wheel ray origins; collisions start a cooldown that blocks drifting, and a
 * once-per-second sampler fills records.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using MoreMountains.NiceVibrations;


public class CarController : MonoBehaviour
{
    [Header("Wheel Setup")]
    public Transform[] wheelContainers;
    /// <summary>
    /// Filled in Start from each container's grandchild. The loops elsewhere expect exactly four
    /// wheels: 0 and 1 are steered, and 2 and 3 are the rear pair, where trails spawn and the
    /// wheel-lock effect shows.
    /// </summary>
    private Transform[] wheelVisuals = new Transform[4];
    /// <summary>
    /// Ray origins for the suspension, created in Start as children of the car at each container's
    /// local position, so they follow the body while the visible containers are moved down to the
    /// ground.
    /// </summary>
    private Transform[] wheelPositions= new Transform[4];

    [Header("Physics Setup")]
	public LayerMask myLayerMask; 
	public float gravity;
	private Rigidbody rb;

    [Header("Suspension Tuning")]
	public float rideHeight;          
	public float springForce;
    public float damping;
    public float shiftForce;
    public Transform bodyAnchor;
    public float bodyRoll;

    [Header("Performance Tuning")]
    public float acceleration;
    public float maxSpeed;
    public float brakeForce;
    private float currAcceleration;
    public float turnSpeed = 5f;

    [Header("Drift Tuning")]
    public float driftThreshold;
    public float driftAssist;
    /// <summary>
    /// Live drift trigger: it equals driftThreshold normally and driftThreshold / 1.5 while a
    /// handbrake window is open (6 becomes 4, for example), so a brake tap makes a drift easier to
    /// start.
    /// </summary>
    private float threshold;

    private VirtualWheel virtualWheel;
    private VirtualButton brakeBtn;
    private EventManager eventManager;
    private CameraShake cameraShake;

    [Header("Effects Setup")]
    public ParticleSystem[] smokeParticles;
    public ParticleSystem[] dirtParticles;
    public ParticleSystem[] tireParticles;
    public ParticleSystem[] flameParticles;
    public GameObject tireTrail;
    private RealisticEngineSound_mobile engineSound;
    private SpawnPool trailPool;

    [Header("UI Setup")]
    private EMOpenCloseMotion statusMotion;
    private Text statusText;
    
    private Transform leftTrail;
    private Transform rightTrail;

    private float offset;
    private float startDrag;
    private float handbrakeTimer;
    private float shiftTimer;
    /// <summary>
    /// Counts down from 1 after a graded impact; while it is above 0 no new drift can start and a
    /// running drift ends.
    /// </summary>
    private float collisionTimer;
    [HideInInspector]
    public float driftTime;
    [HideInInspector]
    public List<float> records = new List<float>();
    private float statusTime;

    private bool onTrack;
    private bool drift;
    private bool handbrakeOn;
    private bool footBrakeOn;

    private int gear;
    /// <summary>
    /// Seconds the brake has been held in the current press: under 0.6 it acts as a handbrake, from
    /// 0.6 on as a foot brake.
    /// </summary>
    private float downTime;

    private Dreamteck.Splines.SplineComputer splineComputer; 
    private Dreamteck.Splines.SplineProjector splineProjector;
    private GameObject splineNode;

    [HideInInspector]
    public int initiations;

    public AudioClip[] impacts;
    public AudioClip[] backfires;
    public AudioSource impactSource;
    public AudioSource tireSource;
    public AudioSource backfireSource;
    public AudioSource bovSource;

    [Header("Audio Setup")]
    public float minRPM = 1200;
    public float maxRPM = 7000;
    public float rpmRate = 50;
    /// <summary>
    /// Shared by Update and FixedUpdate; each call moves it by a fixed rpmRate step, not a
    /// per-second rate, and FixedUpdate copies it to the engine sound.
    /// </summary>
    private float rpm = 1200;
    private float fluctuatedRPM;
    

    /// <summary>
    /// Every named lookup here (StatusText, BrakeBTN, DrivingLine, LineNode and the TireTrails
    /// pool) must exist in the scene, or Start throws and the car is left without its references.
    /// </summary>
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        engineSound = GetComponent<RealisticEngineSound_mobile>();
        virtualWheel = GameObject.FindObjectOfType<VirtualWheel>();
        eventManager = GameObject.FindObjectOfType<EventManager>();
        cameraShake = GameObject.FindObjectOfType<CameraShake>();
        GameObject getStatusText = GameObject.Find("StatusText");
        statusMotion = getStatusText.GetComponent<EMOpenCloseMotion>();
        statusText = getStatusText.GetComponent<Text>();
        trailPool = PoolManager.Pools["TireTrails"];

        for (int i = 0; i < wheelContainers.Length; i++)
        {
            wheelPositions[i] = new GameObject("FR").transform;
            wheelPositions[i].parent = transform;
            wheelPositions[i].localPosition = wheelContainers[i].localPosition;
            wheelVisuals[i] = wheelContainers[i].GetChild(0).GetChild(0);
        }

        // Half the height of the first wheel mesh; it lifts the wheel containers above each ray
        // hit and drops the trails to road level.
        MeshRenderer getWheel = wheelContainers[0].GetChild(0).GetChild(0).GetComponent<MeshRenderer>();
        offset = getWheel.bounds.size.y / 2;
        brakeBtn = GameObject.Find("BrakeBTN").GetComponent<VirtualButton>();
        startDrag = rb.drag;
        threshold = driftThreshold;
        splineComputer = GameObject.Find("DrivingLine").GetComponent<Dreamteck.Splines.SplineComputer>();
        splineProjector = GetComponent<Dreamteck.Splines.SplineProjector>();
        splineNode = GameObject.Find("LineNode");
        splineProjector.computer = splineComputer;
        splineProjector.targetObject = splineNode;

        // Samples sideways speed once a second, starting one second after Start, for
        // GetAverageAngle.
        InvokeRepeating("RecordAngle", 1, 1);
    }

    void Update()
    {
        UpdateWheelVisuals();

        // A new press opens a 2 second handbrake window with the lowered threshold. If the button
        // is still held when the window closes below, the next frame opens it again.
        if (brakeBtn.isPressed || Input.GetKey(KeyCode.Z))
        {
            if (!handbrakeOn)
            {
                handbrakeOn = true;
                handbrakeTimer = 2;
                threshold = driftThreshold / 1.5f;
            }

            downTime += Time.deltaTime;

            // Short hold: keeps some throttle (acceleration / 2.5) and near-zero drag so the car
            // can keep sliding.
            if(downTime < 0.6f)
            {
                if(eventManager.eventStarted && onTrack)    
                {
                    rpm = Mathf.MoveTowards(rpm, maxRPM/3, rpmRate * 2.5f);
                }
                
                currAcceleration = acceleration / 2.5f;
                rb.drag = 0.25f;
            }
            else
            {
                // Long hold: heavy drag, no throttle and the normal threshold, plus footBrakeOn,
                // which stops new drifts from starting in FixedUpdate.
                rb.drag = 3;
                currAcceleration = 0;
                threshold = driftThreshold;
                footBrakeOn = true;

                if(onTrack)
                {
                    rpm = Mathf.MoveTowards(rpm, minRPM, rpmRate * 2);
                }
            }
            
        }
        
        else
        {
            // Released: restores full throttle and the drag read in Start.
            footBrakeOn = false;
            handbrakeOn = false;
            downTime = 0;
            currAcceleration = acceleration;
            rb.drag = startDrag;

            if(eventManager.eventStarted)
            {
                if(drift)
                {
                    // During a drift a new target between 4500 and 7499 is drawn each frame, so
                    // the engine note wanders.
                    rpm = Mathf.MoveTowards(rpm, Random.Range(4500, 7500), rpmRate);
                }
                else
                {
                    rpm = Mathf.MoveTowards(rpm, maxRPM, rpmRate);
                }
            } 
        }

        // When the window runs out, only the flag and threshold reset here; the drift itself ends
        // in FixedUpdate once handbrakeTimer is at or below 0.
        if(handbrakeTimer > 0)
        {
            handbrakeTimer -= Time.deltaTime;
        }

        else if(handbrakeOn)
        {
            handbrakeOn = false;
            handbrakeTimer = 0;
            threshold = driftThreshold;
        }

        if(shiftTimer >0)
        {
            shiftTimer -= Time.deltaTime;
        } 

        if(collisionTimer > 0)
        {
            collisionTimer -= Time.deltaTime;
        }
    }

    void UpdateWheelVisuals()
    {
        if(Time.timeScale != 1) {return;}

        Vector3 localVelocity = transform.InverseTransformDirection(rb.velocity);

        for(int i = 0; i < wheelVisuals.Length; i++)
        {
            // Wheels spin by forward local speed each frame. The rear pair stays still for the
            // first half second of a handbrake window, while handbrakeTimer is above 1.5.
            if(i != 2 && i != 3)
            {
                wheelVisuals[i].Rotate(Vector3.right * localVelocity.z);
            }

            else
            {
                if(handbrakeTimer <= 1.5f)
                wheelVisuals[i].Rotate(Vector3.right * localVelocity.z);
            }
            
        }

        // Front steer: the signed yaw between the car and the steering target is multiplied by 4,
        // mirrored during a drift, clamped to ±70 and turned at most 3 degrees per frame. A 10
        // degree gap gives 40, or -40 in a drift; a 20 degree gap gives 80, clamped to 70.
        Quaternion targetRotation2 = Quaternion.Euler(0, -virtualWheel.Rotation(), 0);
        
        float Angle = GetSignedAngle(transform.rotation, targetRotation2, Vector3.up);
        Angle *= 4;
        if(drift)
        {
            Angle *= -1;
        }
        Angle = Mathf.Clamp(Angle, -70, 70);
        Quaternion target = Quaternion.Euler(0, Angle, 0);

        wheelContainers[0].localRotation = Quaternion.RotateTowards(wheelContainers[0].localRotation, target, 3f);
        wheelContainers[1].localRotation = Quaternion.RotateTowards(wheelContainers[1].localRotation, target, 3f);
    }

    /// <summary>
    /// Returns the rotation from A to B as an angle in -180..180 degrees, negated when its axis
    /// points more than 90 degrees away from axis. For example, a 350 degree turn about up comes
    /// back as -10.
    /// </summary>
    public static float GetSignedAngle(Quaternion A, Quaternion B, Vector3 axis)
     {
        float angle = 0;
        Vector3 axis1 = Vector3.zero;

        (B * Quaternion.Inverse(A)).ToAngleAxis(out angle, out axis1); 

        if (Vector3.Angle(axis, axis1) > 90)
            angle = -angle;

        return Mathf.DeltaAngle(0, angle);
    }

    void FixedUpdate()
    {
        // A ray that finds nothing within rideHeight adds no force for that wheel and leaves its
        // container where it was.
        for (int i = 0; i < wheelPositions.Length; i ++)
         {
            RaycastHit hit;

            if(Physics.Raycast(wheelPositions[i].position, -Vector3.up, out hit, rideHeight, myLayerMask))
            {
                // Only layers 13 and 12 change onTrack; hits on other layers in the mask keep the
                // last value.
                if(hit.collider.gameObject.layer == 13)
                {
                    onTrack = false;
                }

                else if(hit.collider.gameObject.layer == 12)
                {
                    onTrack = true;
                }

                // Compression runs from 0 at full ride height to 1 at contact: rideHeight 1 and a
                // hit at 0.25 give 0.75. The spring force minus damping on vertical speed is
                // scaled by this and applied as acceleration, so mass does not matter.
                float convertedDistance = (rideHeight - hit.distance) / rideHeight;
                float suspensionForce = springForce - (damping * rb.velocity.y);
                
                rb.AddForceAtPosition(Vector3.up * suspensionForce * convertedDistance, wheelPositions[i].position, ForceMode.Acceleration);

                wheelContainers[i].position = new Vector3(hit.point.x, hit.point.y + offset, hit.point.z);
            }
        }

        Vector3 localVelocity = transform.InverseTransformDirection(rb.velocity);

        // A drift starts or continues when sideways speed passes threshold in either direction,
        // the car is on track, the impact cooldown is over and the foot brake is off.
        if (((localVelocity.x > threshold  && onTrack && collisionTimer <= 0 && !footBrakeOn) || 
            (localVelocity.x < -threshold && onTrack && collisionTimer <= 0)) && !footBrakeOn)
        {
            // Entering a drift counts an initiation, raises tire volume and spawns a trail under
            // each rear ray origin at road level. It also replays the status banner by forcing it
            // closed before opening it.
            if(!drift)
            {
                drift = true;
                initiations ++;
                tireSource.volume = 0.65f;
                leftTrail = trailPool.Spawn(tireTrail, wheelPositions[2]);
                rightTrail = trailPool.Spawn(tireTrail, wheelPositions[3]);
                leftTrail.localPosition = new Vector3(0, -offset + 0.24f, 0);
                rightTrail.localPosition = new Vector3(0, -offset + 0.24f, 0);
                statusMotion.SetStateToClose();
                statusText.color = Color.white;
                statusText.text = "INITIATION";
                statusMotion.Open();
            }
            
            // Pushes further in the direction the car is already sliding and rolls the body away
            // from it.
            if(localVelocity.x > threshold)
            {
                rb.AddRelativeForce(Vector3.right * driftAssist);

                Quaternion targetRotation = Quaternion.Euler(bodyAnchor.localEulerAngles.x, bodyAnchor.localEulerAngles.y, -bodyRoll);
                bodyAnchor.localRotation = Quaternion.Slerp(bodyAnchor.localRotation, targetRotation, Time.deltaTime * 5);
            }

            else if(localVelocity.x < -threshold)
            {
                rb.AddRelativeForce(Vector3.right * -driftAssist);

                Quaternion targetRotation = Quaternion.Euler(bodyAnchor.localEulerAngles.x, bodyAnchor.localEulerAngles.y, bodyRoll);
                bodyAnchor.localRotation = Quaternion.Slerp(bodyAnchor.localRotation, targetRotation, Time.deltaTime * 5);
            }

            driftTime += Time.deltaTime;
            statusTime += Time.deltaTime;

            // statusTime keeps growing until a drift ends during an event: from 3 to 12 seconds it
            // shows DRIFT, and beyond 12 it shows CONNECTED DRIFT.
            if(statusTime >= 3f && statusTime <= 12f)
            {
                statusText.text = "DRIFT";
            }

            else if(statusTime >= 12f)
            {
                statusText.text = "CONNECTED DRIFT";
            }

            smokeParticles[0].Play();
            smokeParticles[1].Play();
            dirtParticles[0].Stop();
            dirtParticles[1].Stop();
        }

        else
        {
            // A drift ends only when the handbrake window has run out, the car is off the track or
            // an impact cooldown is running. Dropping below threshold on track inside an open
            // window keeps drift true.
            if(((handbrakeTimer <= 0 && drift) || (!onTrack && drift) || (collisionTimer > 0 && drift)))
            {
                drift = false;
                tireSource.volume = 0;
                if(eventManager.eventStarted)
                {
                    statusText.color = Color.red;
                    statusMotion.Close();
                    statusTime = 0;
                }
                
                // The trails are unparented after Despawn so they no longer move with the wheels.
                leftTrail.GetComponent<TireTrail>().Despawn();
                rightTrail.GetComponent<TireTrail>().Despawn();
                leftTrail.parent = null;
                rightTrail.parent = null;

                smokeParticles[0].Stop();
                smokeParticles[1].Stop();
            }
            
            Quaternion targetRotation = Quaternion.Euler(bodyAnchor.localEulerAngles.x, bodyAnchor.localEulerAngles.y, 0);
            bodyAnchor.localRotation = Quaternion.Slerp(bodyAnchor.localRotation, targetRotation, Time.deltaTime * 5);

            if(!onTrack)
            {
                if(rb.velocity.magnitude > 0)
                {
                    dirtParticles[0].Play();
                    dirtParticles[1].Play();
                }

                else
                {
                    dirtParticles[0].Stop();
                    dirtParticles[1].Stop();
                }
                
            }
            else
            {
                dirtParticles[0].Stop();
                dirtParticles[1].Stop();
            }
        }

        // Throttle and steering act only during an event. Otherwise the car is held still every
        // step, and the status banner is closed when its motionState is 0.
        if(eventManager.eventStarted)
        {
            rb.AddRelativeForce(0, 0, currAcceleration, ForceMode.Acceleration);

            rb.rotation = Quaternion.Slerp(rb.rotation, Quaternion.Euler
            (0, -virtualWheel.Rotation(), 0), turnSpeed * Time.deltaTime);
        }

        else
        {
            if((int)statusMotion.motionState == 0)
            {
                statusMotion.Close();
            }
            rb.velocity = Vector3.zero;
        }
        
        // Gravity acts along the car's own down axis, not world down.
        rb.AddRelativeForce(0, -gravity, 0);

        // Caps the speed after all forces and keeps its direction.
        if(rb.velocity.magnitude > maxSpeed)
        {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxSpeed);
        }

        engineSound.engineCurrentRPM = rpm;

        if(!eventManager.eventStarted)
        {
            rpm = Mathf.MoveTowards(rpm, minRPM, rpmRate);
        }

        else
        {
            // Speed bands pick the gear: above 1 and below 10 is gear 1, 15 to 20 is gear 2, and
            // above 25 is gear 3; speeds in the gaps keep the current gear. shiftTimer allows one
            // shift per 1.5 seconds, so slowing from gear 3 to under 10 gives 3 to 2, then 2 to 1
            // after 1.5 seconds.
            if(rb.velocity.magnitude > 1)
            {
                if(rb.velocity.magnitude < 10 && shiftTimer <= 0 && gear != 1)
                {
                    if(gear < 1)
                    {
                        ShiftUp();
                    }

                    else if(gear > 1)
                    {
                        ShiftDown();
                    }
                }

                else if(rb.velocity.magnitude > 15 && rb.velocity.magnitude <= 20 && shiftTimer <= 0 && gear != 2)
                {
                    if(gear < 2)
                    {
                        ShiftUp();
                    }

                    else if(gear > 2)
                    {
                        ShiftDown();
                    }

                    bovSource.Play();
                }

                else if(rb.velocity.magnitude > 25 && shiftTimer <= 0 && gear != 3)
                {
                    if(gear < 3)
                    {
                        ShiftUp();
                    }

                    bovSource.Play();
                }
            }

            else
            {
                // Near standstill the gear drops toward 0 without waiting for shiftTimer, one gear
                // per physics step.
                if(rb.velocity.magnitude < 1 && gear != 0)
                {
                    ShiftDown();
                }
            }
        }
    }

    /// <summary>
    /// Each shift starts the 1.5 second cooldown, pitches the body with shiftForce torque and cuts
    /// rpm by a third, for example 6000 to 4000.
    /// </summary>
    void ShiftUp()
    {
        shiftTimer = 1.5f;
        gear ++;
        rb.AddRelativeTorque(Vector3.right * shiftForce);
        rpm = rpm/1.5f;
    }

    /// <summary>
    /// Same pitch and rpm cut as ShiftUp, with the gear moving down instead.
    /// </summary>
    void ShiftDown()
    {
        shiftTimer = 1.5f;
        gear --;

        rb.AddRelativeTorque(Vector3.right * shiftForce);

        rpm = rpm / 1.5f;
        
    }

    /// <summary>
    /// Impacts with layers 14 or 15 are graded by impulse: above 10 and below 25 is medium, above
    /// 25 is heavy, and exactly 25 or 10 and below gives nothing. Either grade starts a 1 second
    /// cooldown that mutes further impacts and blocks drifting.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if(collisionTimer > 0)
        {
            return;
        }
        if(collision.collider.gameObject.layer == 14 || collision.collider.gameObject.layer == 15)
        {
            float collisionForce = collision.impulse.magnitude;

            if(collisionForce > 10 && collisionForce < 25)
            {
                MMVibrationManager.iOSTriggerHaptics(HapticTypes.MediumImpact);
                impactSource.clip = impacts[Random.Range(0, impacts.Length)];
                impactSource.Play();
                cameraShake.ShakeCamera(0.2f, 0.4f);
                collisionTimer = 1;
            }

            else if(collisionForce > 25)
            {
                MMVibrationManager.iOSTriggerHaptics(HapticTypes.HeavyImpact);
                impactSource.clip = impacts[Random.Range(0, impacts.Length)];
                impactSource.Play();
                cameraShake.ShakeCamera(0.4f, 0.4f);
                collisionTimer = 1;
            }
        }
    }

    /// <summary>
    /// Stores the absolute sideways velocity, not an angle in degrees, and only while an event is
    /// running.
    /// </summary>
    void RecordAngle()
    {
        if(eventManager.eventStarted)
        {
            Vector3 localVel = transform.InverseTransformDirection(rb.velocity);
            float currAngle = localVel.x;
            if(currAngle < 0)
            {
                currAngle *= -1;
            }
            records.Add(currAngle);
        }
    }

    /// <summary>
    /// Mean of every sample so far; with no samples it divides 0 by 0 and returns NaN.
    /// </summary>
    public float GetAverageAngle()
    {
        float total = 0;

        foreach(float i in records)
        {
            total += i;
        }

        float avg = total / records.Count;

        return avg;
    }
}
