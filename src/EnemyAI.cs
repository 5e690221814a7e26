/*
 * Drives an enemy character through patrol, attack and search behaviour. A patrol loop walks
 * between connected waypoints and watches for the nearest visible object tagged Friend or Player,
 * then hands control to an attack loop that aims, fires in bursts, chases, backs off or searches
 * the last known position. The coroutines nest: Patrol yields on AttackPlayer and Idle, and
 * AttackPlayer yields on Shoot and SearchPlayer, so only one behaviour advances each frame. Side
 * coroutines toggle the shared danger, reloading and playing flags that these loops read. All
 * movement goes through FindPath, which either asks another component for a route or steers
 * straight at the destination.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Enemy AI")]
public class EnemyAI : MonoBehaviour
{
    /// <summary>
    /// Sight limit used by every CanSeeTarget call here, and the distance beyond which AttackPlayer
    /// gives up and returns to patrol.
    /// </summary>
    public float attackRange = 50f;
    /// <summary>
    /// Targets closer than this but farther than dontComeCloserRange get mid-range bursts; it is
    /// also the value currDistance resets to.
    /// </summary>
    public float shootRange = 30f;
    /// <summary>
    /// A new mid-range burst starts once the target's distance has changed by more than this since
    /// the last burst, even before shootTimer runs out.
    /// </summary>
    public float shootDistStep = 5f;

    /// <summary>
    /// Base delay between mid-range bursts, scaled by a random 0.75 to 1.25 each time.
    /// </summary>
    public float shootTimeStep = 5f;

    /// <summary>
    /// Degrees between the body's forward and the horizontal direction to the target; firing needs
    /// a smaller angle.
    /// </summary>
    public float shootAngle = 4f;

    /// <summary>
    /// Chasing stops inside this distance, and a separate close-range firing branch takes over.
    /// </summary>
    public float dontComeCloserRange = 5f;

    public bool shootEnemies = true;

    public bool moveTowardsEnemies = true;

    public bool searchForEnemies = true;

    /// <summary>
    /// Once a seen target comes within this distance, moveTowardsEnemies and searchForEnemies are
    /// switched on and stay on.
    /// </summary>
    public float moveOnRange = 10f;

    /// <summary>
    /// Search length in seconds is drawn between searchTimeMin and searchTimeMax.
    /// </summary>
    public float searchTimeMin = 15f;

    public float searchTimeMax = 30f;

    /// <summary>
    /// Length of the aiming phase of a burst, in seconds, before any shot.
    /// </summary>
    public float burstIntervalMin = 0.5f;

    public float burstIntervalMax = 1f;

    /// <summary>
    /// Length of the firing phase of a burst, in seconds.
    /// </summary>
    public float burstTimeMin = 0.05f;

    public float burstTimeMax = 0.3f;

    /// <summary>
    /// Group handed to AutoWayPoint.FindClosest when choosing the first patrol waypoint.
    /// </summary>
    public string waypointsGroupName = "Shared";

    public float pickNextWaypointDistance = 2f;

    /// <summary>
    /// Each sound array pairs with an interval that is a base cooldown, randomised by 0.75 to 1.25
    /// when it is set; an empty array disables that voice.
    /// </summary>
    public AudioClip[] detectionSound;

    public float detectionInterval = 10f;

    public AudioClip[] beforeShootSound;

    public float beforeShootInterval = 10f;

    public AudioClip[] searchSound;

    public float searchInterval = 30f;

    public AudioClip[] playerDeadSound;

    public float playerDeadInterval = 10f;

    /// <summary>
    /// Start point of the line-of-sight linecast; it must be assigned, as CanSeeTarget reads it
    /// without a check.
    /// </summary>
    public Transform lookFrom;

    /// <summary>
    /// Layers the sight linecast can hit; -1 selects all layers.
    /// </summary>
    public LayerMask lookFromLayerMask = -1;

    /// <summary>
    /// Layers the downward ray in GridProjection can land on.
    /// </summary>
    public LayerMask gridProjectionMask;

    public bool usePathfinding = true;

    /// <summary>
    /// True while the attack loop has the target in sight; cleared when the target is lost or
    /// inactive, and on disable.
    /// </summary>
    [HideInInspector]
    public bool wasDetected;

    /// <summary>
    /// While true, patrol runs instead of walking, Idle and SearchPlayer stop, AttackPlayer exits,
    /// and newly seen targets are ignored.
    /// </summary>
    [HideInInspector]
    public bool danger;

    private Transform t;

    private Transform target;

    /// <summary>
    /// Target distance at the last mid-range burst, compared against shootDistStep to decide when
    /// to fire again.
    /// </summary>
    private float currDistance;

    private AIAnimation aiAnim;

    private HeadLookController headLookControl;

    private AIWeapons aiWeapons;

    private AimWeapons[] aimWeapons;

    private AimOffscreen aimOffscreen;

    /// <summary>
    /// Next step toward the pathfinding goal, written by CurrentWaypoint; if nothing writes it, it
    /// keeps its last value.
    /// </summary>
    private Vector3 currentWaypoint;

    /// <summary>
    /// Copied from the current waypoint every patrol frame and used by Idle.
    /// </summary>
    private float patrolPauseTime = 10f;

    private float intuitiveSearchTime = 4f;

    /// <summary>
    /// Each timer holds the Time.time after which its voice may play again; -1 lets the first one
    /// play at once.
    /// </summary>
    private float detectionTimer = -1f;

    private float shootTimer = -1f;

    private float beforeShootTimer = -1f;

    private float searchTimer = -1f;

    private float playerDeadTimer = -1f;

    /// <summary>
    /// Set by Reloading; blocks the start of new bursts and ends any burst in progress.
    /// </summary>
    private bool reloading = false;

    /// <summary>
    /// Stops MaySpeak from starting a clip while another is still playing.
    /// </summary>
    private bool playing = false;

    /// <summary>
    /// Volume captured once in Start and restored before every clip.
    /// </summary>
    private float vol;

    public virtual void Start()
    {
        t = transform;
        aiAnim = GetComponent<AIAnimation>();
        headLookControl = GetComponent<HeadLookController>();
        aiWeapons = GetComponent<AIWeapons>();
        aimWeapons = GetComponentsInChildren<AimWeapons>(true);
        aimOffscreen = GetComponentInChildren<AimOffscreen>();
        vol = audio.volume;
    }

    public virtual void OnEnable()
    {
        // OnEnable resets the per-life state, so a re-enabled enemy starts fresh. playing is
        // cleared because StopAllCoroutines in OnDisable can cut MaySpeak off while a clip is
        // playing.
        currentWaypoint = transform.position;
        currDistance = shootRange;
        danger = false;
        reloading = false;
        playing = false;
        StartCoroutine(FindPlayer());
    }

    public virtual void OnDisable()
    {
        wasDetected = false;
        StopAllCoroutines();
    }

    public virtual IEnumerator FindPlayer()
    {
        // Yielding a plain value only delays by one frame. On the first enable this lets Start
        // cache the components before Patrol uses them, since OnEnable runs before Start.
        yield return Time.timeSinceLevelLoad > 0;
        StartCoroutine(Patrol());
    }

    public virtual void Update()
    {
        // The animation component is kept from waiting whenever the enemy is alarmed or has seen a
        // target.
        aiAnim.stopWaiting = danger || wasDetected;
        if (usePathfinding)
        {
            Debug.DrawLine(t.position, currentWaypoint, Color.blue);
        }
    }

    public virtual void FindPath(Vector3 destination)
    {
        if (usePathfinding)
        {
            // The goal is snapped to the ground within 50 units and sent to any TargetPosition
            // receiver. The body then steers toward currentWaypoint, which that receiver is
            // expected to report back through CurrentWaypoint.
            Vector3 gridDestination = GridProjection(destination, 50f);
            SendMessage("TargetPosition", gridDestination, SendMessageOptions.DontRequireReceiver);
            MoveTowards(currentWaypoint);
        }
        else
        {
            MoveTowards(destination);
        }
    }

    public virtual void CurrentWaypoint(Vector3 position)
    {
        // Receiver for the pathfinding reply; it only stores the point, and FindPath reads it on
        // its next call.
        currentWaypoint = position;
    }

    public virtual IEnumerator Patrol()
    {
        // Patrol runs one iteration per frame, forever, until the component is disabled.
        AutoWayPoint autoWayPoint = AutoWayPoint.FindClosest(t.position, waypointsGroupName);
        while (true)
        {
            if (target == null || !target.gameObject.active)
            {
                wasDetected = false;
            }
            // FindClosest returns null when nothing is visible, and then the previous target is
            // kept.
            if (FindClosest() != null)
            {
                target = FindClosest().transform;
            }
            // AttackPlayer runs to completion before patrol resumes, because its coroutine is
            // yielded on.
            if (!danger && CanSeeTarget(target, attackRange))
            {
                if (detectionSound.Length != 0 && Time.time > detectionTimer)
                {
                    StartCoroutine(MaySpeak(detectionSound, 0.3f));
                    // With detectionInterval 10, the next detection line is allowed 7.5 to 12.5
                    // seconds later.
                    detectionTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * detectionInterval;
                }
                if (shootEnemies)
                {
                    yield return StartCoroutine("AttackPlayer");
                }
            }
            if (headLookControl != null)
            {
                headLookControl.targetTransform = target;
                for (int i = 0; i < headLookControl.segments.Length; i++)
                {
                    // Head-look weights relax toward zero at a rate of three times the frame time,
                    // so the head gradually stops tracking.
                    headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, 0, Time.deltaTime * 3f);
                }
            }
            Vector3 position = autoWayPoint.transform.position;
            patrolPauseTime = autoWayPoint.pauseTime;
            // On reaching a waypoint the next one is chosen, and the enemy idles before walking
            // on.
            if (Vector3.Distance(position, t.position) < pickNextWaypointDistance)
            {
                autoWayPoint = PickNextWaypoint(autoWayPoint);
                yield return StartCoroutine("Idle");
            }
            aiAnim.SetSpeed((!danger) ? aiAnim.aiMovement.walkSpeed : aiAnim.aiMovement.runSpeed);
            FindPath(position);
            yield return null;
        }
    }

    public virtual IEnumerator Idle()
    {
        // The pause lasts patrolPauseTime times 0.75 to 1.25, so a pause time of 10 gives 7.5 to
        // 12.5 seconds. It ends early on danger or a visible target, and speed is zeroed every
        // frame.
        for (float timeout = UnityEngine.Random.Range(0.75f, 1.25f) * patrolPauseTime; timeout > 0f; timeout -= Time.deltaTime)
        {
            if (FindClosest() != null)
            {
                target = FindClosest().transform;
            }
            if (danger || CanSeeTarget(target, attackRange))
            {
                break;
            }
            aiAnim.SetSpeed(0f);
            yield return null;
        }
    }

    public virtual IEnumerator StopAttack()
    {
        // When not already alarmed, danger is held true for a random 2 to 4 seconds and then
        // cleared on the last frame.
        if (!danger)
        {
            float timeout = UnityEngine.Random.Range(2f, 4f);
            while (timeout > 0f)
            {
                danger = true;
                timeout -= Time.deltaTime;
                if (timeout <= 0f)
                {
                    danger = false;
                }
                yield return null;
            }
        }
    }

    public virtual bool CanSeeTarget(Transform target, float distanceToTarget)
    {
        // Null or inactive targets are never visible.
        if (target == null || !target.gameObject.active)
        {
            return false;
        }
        // Range is measured from the body's position, while the sight line starts at lookFrom.
        if (Vector3.Distance(t.position, target.position) > distanceToTarget)
        {
            return false;
        }
        RaycastHit hitInfo = default(RaycastHit);
        // The first collider hit on the mask must belong to the target transform itself, so
        // anything in between blocks sight.
        return Physics.Linecast(lookFrom.position, target.position, out hitInfo, lookFromLayerMask.value) && hitInfo.transform == target;
    }

    /// <summary>
    /// Shoot fires one burst in two timed phases. First it aims for burstInterval seconds while
    /// turning toward the target, then it broadcasts Fire every frame for burstTime seconds.
    /// </summary>
    public virtual IEnumerator Shoot()
    {
        if (FindClosest() != null)
        {
            target = FindClosest().transform;
        }
        aiAnim.aim = true;
        if (aimWeapons.Length != 0)
        {
            for (int i = 0; i < aimWeapons.Length; i++)
            {
                aimWeapons[i].customTarget = target;
                aimWeapons[i].on = true;
            }
        }
        if (aimOffscreen != null)
        {
            aimOffscreen.target = target;
        }
        if (headLookControl != null)
        {
            headLookControl.targetTransform = target;
        }
        // Animation states must be named "aiming" or "shoot" followed by the weapon index.
        animation.CrossFade("aiming" + aiWeapons.weaponIndex, 0.1f);
        float burstTime = UnityEngine.Random.Range(burstIntervalMin, burstIntervalMax);
        while (burstTime > 0f)
        {
            burstTime -= Time.deltaTime;
            if (target == null || !target.gameObject.active)
            {
                yield break;
            }
            if (headLookControl != null)
            {
                for (int i = 0; i < headLookControl.segments.Length; i++)
                {
                    headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, (!headLookControl.segments[i].useForAiming) ? 0 : 1, Time.deltaTime * 6f);
                }
            }
            RotateTowards(target.position);
            yield return null;
        }
        burstTime = UnityEngine.Random.Range(burstTimeMin, burstTimeMax);
        while (burstTime > 0f)
        {
            burstTime -= Time.deltaTime;
            // A hidden target ends the firing phase with a 75 percent chance per frame, so firing
            // at cover continues only in short stretches. Losing the target or starting a reload
            // ends it at once.
            if (target == null || !target.gameObject.active || ((!CanSeeTarget(target, shootRange) && UnityEngine.Random.value > 0.25f) || reloading))
            {
                animation.Stop("shoot" + aiWeapons.weaponIndex);
                yield break;
            }
            // Bullet weapons are checked before rigidbody weapons. The weapon's shoot flag decides
            // whether the shoot animation plays this frame.
            if (aiWeapons.bulletWeapons[aiWeapons.weaponIndex] != null)
            {
                if (aiWeapons.bulletWeapons[aiWeapons.weaponIndex].shoot)
                {
                    animation.CrossFade("shoot" + aiWeapons.weaponIndex, 0f);
                }
                else
                {
                    animation.Stop("shoot" + aiWeapons.weaponIndex);
                }
            }
            else if (aiWeapons.rigidbodyWeapons[aiWeapons.weaponIndex] != null)
            {
                if (aiWeapons.rigidbodyWeapons[aiWeapons.weaponIndex].shoot)
                {
                    animation.CrossFade("shoot" + aiWeapons.weaponIndex, 0f);
                }
                else
                {
                    animation.Stop("shoot" + aiWeapons.weaponIndex);
                }
            }
            if (headLookControl != null)
            {
                for (int i = 0; i < headLookControl.segments.Length; i++)
                {
                    headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, (!headLookControl.segments[i].useForAiming) ? 0 : 1, Time.deltaTime * 6f);
                }
            }
            RotateTowards(target.position);
            // Fire goes to this object and all its children, whether or not any receiver exists.
            BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
            yield return null;
        }
        animation.Stop("shoot" + aiWeapons.weaponIndex);
        yield return null;
    }

    public virtual void StopAim()
    {
        // Called at the top of every attack iteration, so the aim pose holds only while a Shoot
        // call is in progress. Aiming head segments ease toward 0 and the others toward 1.
        aiAnim.aim = false;
        if (aimWeapons.Length != 0)
        {
            for (int i = 0; i < aimWeapons.Length; i++)
            {
                aimWeapons[i].on = false;
            }
        }
        if (headLookControl != null)
        {
            headLookControl.targetTransform = target;
            for (int i = 0; i < headLookControl.segments.Length; i++)
            {
                headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, headLookControl.segments[i].useForAiming ? 0 : 1, Time.deltaTime * 3f);
            }
        }
        animation.Stop("aiming" + aiWeapons.weaponIndex);
    }

    public virtual IEnumerator Reloading(float reloadTime)
    {
        // While the flag is set, AttackPlayer starts no new burst and Shoot ends any burst in
        // progress.
        reloading = true;
        yield return new WaitForSeconds(reloadTime);
        reloading = false;
    }

    public virtual IEnumerator AttackPlayer()
    {
        // Holds the last seen position, which SearchPlayer uses as its goal after sight is lost.
        Vector3 position = target.position;
        while (true)
        {
            StopAim();
            if (danger)
            {
                break;
            }
            if (target == null || !target.gameObject.active)
            {
                if (playerDeadSound.Length != 0 && Time.time > playerDeadTimer)
                {
                    StartCoroutine(MaySpeak(playerDeadSound, 0.3f));
                    playerDeadTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * playerDeadInterval;
                }
                wasDetected = false;
                break;
            }
            if (FindClosest() != null)
            {
                target = FindClosest().transform;
            }
            float distToTarget = Vector3.Distance(t.position, target.position);
            // The loop is left once the target is beyond attackRange.
            if (!(distToTarget <= attackRange))
            {
                break;
            }
            aiAnim.SetSpeed(aiAnim.aiMovement.runSpeed);
            if (CanSeeTarget(target, attackRange))
            {
                wasDetected = true;
                position = target.position;
                Vector3 forward = t.TransformDirection(Vector3.forward);
                Vector3 to = position - t.position;
                to.y = 0;
                float angleToTarget = Vector3.Angle(to, forward);
                // Chasing and searching, once enabled here, stay enabled for the rest of this
                // instance's life.
                if (distToTarget < moveOnRange && (!moveTowardsEnemies || !searchForEnemies))
                {
                    moveTowardsEnemies = true;
                    searchForEnemies = true;
                }
                if (moveTowardsEnemies)
                {
                    if (distToTarget > dontComeCloserRange)
                    {
                        FindPath(position);
                    }
                }
                // Close-range branch. With dontComeCloserRange 5 and the target at 4, the enemy
                // turns and fires only if the target is farther than 2, within shootAngle, and the
                // weapon is not reloading.
                if (distToTarget < dontComeCloserRange)
                {
                    currDistance = dontComeCloserRange;
                    if (beforeShootSound.Length != 0 && Time.time > beforeShootTimer)
                    {
                        StartCoroutine(MaySpeak(beforeShootSound, 0.1f));
                        beforeShootTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * beforeShootInterval;
                    }
                    RotateTowards(position);
                    if (!((distToTarget <= 2f) || (angleToTarget >= shootAngle || reloading)))
                    {
                        yield return StartCoroutine("Shoot");
                    }
                }
                // Mid-range branch. With shootRange 30, dontComeCloserRange 5 and shootDistStep 5,
                // a target now at 20 after a burst at 12 changed by 8, so a burst fires. Otherwise
                // it waits for shootTimer, which a shootTimeStep of 5 sets 3.75 to 6.25 seconds
                // ahead.
                if (!(distToTarget >= shootRange) && !(distToTarget <= dontComeCloserRange) && (Mathf.Abs(distToTarget - currDistance) > shootDistStep || Time.time > shootTimer))
                {
                    if (beforeShootSound.Length != 0 && Time.time > beforeShootTimer)
                    {
                        StartCoroutine(MaySpeak(beforeShootSound, 0.1f));
                        beforeShootTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * beforeShootInterval;
                    }
                    RotateTowards(position);
                    if (!(angleToTarget >= shootAngle || reloading))
                    {
                        yield return StartCoroutine("Shoot");
                        currDistance = distToTarget;
                        shootTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * shootTimeStep;
                    }
                }
                if (!(distToTarget <= shootRange))
                {
                    // Out of range, the distance reference returns to the range edge. A target
                    // re-entering at 28 then differs by only 2, so it waits for the timer.
                    currDistance = shootRange;
                }
                if (!(distToTarget >= 2f))
                {
                    // Inside 2 units the enemy steps back along the horizontal line to the target.
                    // For example, with the target 1.5 away the step is that vector times 0.5.
                    Vector3 moveTo = t.position - to * (2f - distToTarget);
                    MoveBackwards(moveTo);
                }
            }
            else
            {
                // Sight lost: search the last seen spot if enabled, and leave if the target is
                // still unseen afterwards.
                currDistance = shootRange;
                if (searchForEnemies)
                {
                    yield return StartCoroutine("SearchPlayer", position);
                }
                if (!CanSeeTarget(target, attackRange))
                {
                    break;
                }
            }
            yield return null;
        }
    }

    public virtual IEnumerator SearchPlayer(Vector3 position)
    {
        // Early in the search the goal keeps following the target's true position. With searchTime
        // 20 and a factor of 1, tracking lasts while more than 16 seconds remain, then the goal
        // freezes.
        float searchTime = UnityEngine.Random.Range(searchTimeMin, searchTimeMax);
        float intuitiveSearchTimeWithRandom = searchTime - UnityEngine.Random.Range(0.8f, 1.25f) * intuitiveSearchTime;
        while (searchTime > 0f)
        {
            if (danger)
            {
                break;
            }
            if (target == null || !target.gameObject.active)
            {
                break;
            }
            if (FindClosest() != null)
            {
                target = FindClosest().transform;
            }
            // The search ends as soon as the target is seen again, on danger, on a lost target, or
            // when time runs out. Time only counts down while the target stays unseen.
            if (!CanSeeTarget(target, attackRange))
            {
                if (searchTime > intuitiveSearchTimeWithRandom)
                {
                    position = target.position;
                }
                if (headLookControl != null)
                {
                    headLookControl.targetTransform = target;
                    for (int i = 0; i < headLookControl.segments.Length; i++)
                    {
                        headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, 0, Time.deltaTime * 3f);
                    }
                }
                if (searchSound.Length != 0 && Time.time > searchTimer)
                {
                    StartCoroutine(MaySpeak(searchSound, 0.5f));
                    searchTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * searchInterval;
                }
                aiAnim.SetSpeed(aiAnim.aiMovement.runSpeed);
                FindPath(position);
                searchTime -= Time.deltaTime;
                yield return null;
                continue;
            }
            break;
        }
    }

    public virtual void RotateTowards(Vector3 position)
    {
        // Turning always halts movement first. Points within 0.1 horizontally are ignored, which
        // avoids turning toward a zero-length direction.
        aiAnim.SetSpeed(0f);
        Vector3 direction = position - t.position;
        direction.y = 0;
        if (!(direction.magnitude < 0.1f))
        {
            aiAnim.RotateTowards(direction);
        }
    }

    public virtual void MoveTowards(Vector3 position)
    {
        Vector3 direction = position - t.position;
        direction.y = 0;
        // Within 0.5 units horizontally the enemy stops instead of steering.
        if (direction.magnitude < 0.5f)
        {
            aiAnim.SetSpeed(0f);
        }
        else
        {
            aiAnim.MoveTowards(direction);
        }
    }

    public virtual void MoveBackwards(Vector3 position)
    {
        Vector3 direction = position - t.position;
        direction.y = 0;
        // Only short retreats of up to 2 units are taken; larger offsets stop the enemy instead.
        if (direction.magnitude > 2f)
        {
            aiAnim.SetSpeed(0f);
        }
        else
        {
            aiAnim.MoveBackwards(direction);
        }
    }

    public virtual AutoWayPoint PickNextWaypoint(AutoWayPoint currentWaypoint)
    {
        // The connected waypoint most in front of the body wins, by the dot product of its unit
        // direction with forward. Dot values lie in -1 to 1, so starting at -10 lets the first
        // candidate win. With no other connection, the current waypoint is returned.
        Vector3 forward = t.TransformDirection(Vector3.forward);
        AutoWayPoint nextWaypoint = currentWaypoint;
        float bestDot = -10f;
        foreach (AutoWayPoint waypoint in currentWaypoint.connected)
        {
            Vector3 toWaypoint = Vector3.Normalize(waypoint.transform.position - t.position);
            float dot = Vector3.Dot(toWaypoint, forward);
            if (dot > bestDot && !(waypoint == currentWaypoint))
            {
                bestDot = dot;
                nextWaypoint = waypoint;
            }
        }
        return nextWaypoint;
    }

    public virtual GameObject FindClosest()
    {
        // Every call collects all Friend and Player objects and returns the nearest one that
        // CanSeeTarget accepts within attackRange, or null. With equal distances the earlier entry
        // stays, and Friends are listed first.
        List<GameObject> list = new List<GameObject>();
        GameObject[] friends = GameObject.FindGameObjectsWithTag("Friend");
        foreach (GameObject friend in friends)
        {
            list.Add(friend);
        }
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject player in players)
        {
            list.Add(player);
        }
        GameObject result = null;
        float closestSqrDistance = float.PositiveInfinity;
        Vector3 position = t.position;
        foreach (GameObject candidate in list)
        {
            Vector3 diff = candidate.transform.position - position;
            float sqrMagnitude = diff.sqrMagnitude;
            if (!(sqrMagnitude >= closestSqrDistance) && CanSeeTarget(candidate.transform, attackRange))
            {
                result = candidate;
                closestSqrDistance = sqrMagnitude;
            }
        }
        return result;
    }

    public virtual IEnumerator MaySpeak(AudioClip[] sound, float delay)
    {
        yield return new WaitForSeconds(delay);
        // After the delay a random clip plays unless one is already playing, and playing stays set
        // for the clip's length. Callers check that the array is not empty before starting this.
        if (!playing)
        {
            playing = true;
            audio.clip = sound[UnityEngine.Random.Range(0, sound.Length)];
            audio.volume = vol;
            audio.Play();
            yield return new WaitForSeconds(audio.clip.length);
            playing = false;
        }
    }

    public virtual Vector3 GridProjection(Vector3 target, float gridProjectionDist)
    {
        RaycastHit hitInfo = default(RaycastHit);
        // A ray is cast straight down from the point for up to gridProjectionDist. It returns the
        // ground hit, or the point itself when nothing on the mask is hit.
        if (Physics.Raycast(target, -Vector3.up, out hitInfo, gridProjectionDist, gridProjectionMask.value))
        {
            Debug.DrawRay(target, -Vector3.up * hitInfo.distance, Color.cyan);
            return hitInfo.point;
        }
        return target;
    }
}
