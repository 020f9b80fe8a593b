/*
 * Drives a Final IK LookAtIK on a dog so that its head and eyes ease toward a chosen point.
 * Callers choose the goal by assigning the newLookAtTarget transform or by moving dogLooking.
 * LateUpdate then blends the three solver weights toward Animator float parameters and moves
 * lookAtTarget toward the goal. That move is a straight ease, or a curve swung around the dog's
 * side when CalculateLookAtWaypoint has found the goal behind it. A list of nearby scene
 * transforms from LookAtSystem can be refreshed and cycled to pick goals in turn.
 */
using System.Collections.Generic;
using UnityEngine;
using RootMotion.FinalIK;

public class DogLookAt : MonoBehaviour
{
    public Transform tempLookAt;
    public Transform tempLookAtDogLooking;
    /// <summary>
    /// Degrees from the dog's forward within which the main camera counts as in view for
    /// UpdateDogLooking.
    /// </summary>
    public float cameraAngle;
    /// <summary>
    /// ResetLookAtTarget treats index 0 as the default target; Awake appends dogLooking here.
    /// </summary>
    public List<Transform> lookAtList = new List<Transform>();
    public LookAtIK lookAt;
    public Transform dogLooking;
    public Transform lookInCamera;
    public Transform lookForward;
    /// <summary>
    /// Index into lookAtList of the current cycled target.
    /// </summary>
    public int lookCount;
    /// <summary>
    /// Smoothed point copied to the solver target each frame; it chases newLookAtTarget.
    /// </summary>
    public Transform lookAtTarget;
    public Transform newLookAtTarget;
    public float lookAtSpeed;
    public float lookAtWeightDamping;
    private Vector3 oldLookAtPoint;
    /// <summary>
    /// Vector3.zero means no curve is in progress, so a waypoint at the world origin would count as
    /// none.
    /// </summary>
    public Vector3 lookAtWaypoint = Vector3.zero;
    public float lookAtWaypointSpeed;
    private float startTime;
    private float journeyLength;
    public bool isUpdatingLookAt;
    public bool isCyclingLookAt;
    
    private GameObject gameController;
    private LookAtSystem lookAtSystem;
    private HashIDs hash;
    private Animator dogAnimator;

    void Awake()
    {
        dogAnimator = GetComponent<Animator>();
        gameController = GameObject.FindGameObjectWithTag("GameController");
        lookAtSystem = gameController.GetComponent<LookAtSystem>();
        hash = gameController.GetComponent<HashIDs>();

        // Moves the transform itself, so the dog starts out looking toward the camera point.
        newLookAtTarget.position = lookInCamera.position;
        lookCount = 0;
        lookAtList.Add(dogLooking);
    }

    void LateUpdate()
    {
        UpdateSolverWeights();
        // The solver gets the position from before this frame's move below.
        lookAt.solver.target.transform.position = lookAtTarget.position;

        if (lookAtTarget.position != newLookAtTarget.position)
        {
            ChangeLookAtTarget(newLookAtTarget);
        }
    }

    public void ChangeLookAtTarget(Transform newTarget)
    {
        // Without a waypoint, each frame closes a fixed share of the gap: lookAtSpeed 5 at 0.02 s
        // per frame covers 10% of it.
        if (lookAtWaypoint == Vector3.zero)
        {
            lookAtTarget.position = Vector3.Lerp(lookAtTarget.position, newLookAtTarget.position, lookAtSpeed * Time.deltaTime);
        }
        else
        {
            // Progress is elapsed time times speed over the straight distance, e.g. journeyLength
            // 4 at speed 2 ends after 2 seconds.
            float distCovered = (Time.time - startTime) * lookAtWaypointSpeed;
            float fractionOfJourney = distCovered / journeyLength;

            if (fractionOfJourney > 1)
            {
                // Clearing the waypoint hands later frames to the plain ease above.
                lookAtWaypoint = Vector3.zero;
            }
            else
            {
                Vector3 lerpOne;
                Vector3 lerpTwo;

                // Nested lerps form a quadratic Bezier from the old point through the waypoint to
                // the goal.
                lerpOne = Vector3.Lerp(oldLookAtPoint, lookAtWaypoint, fractionOfJourney);
                lerpTwo = Vector3.Lerp(lookAtWaypoint, newLookAtTarget.position, fractionOfJourney);
                lookAtTarget.position = Vector3.Lerp(lerpOne, lerpTwo, fractionOfJourney);
            }
        }
    }

    public void CalculateLookAtWaypoint(Vector3 newTarget)
    {
        lookAtWaypoint = Vector3.zero;
        Vector3 targetDir = transform.forward;
        Vector3 newTargetDir = newTarget - transform.position;
        float targetAngle = Vector3.Angle(targetDir, newTargetDir);

        // Only goals more than 135° off the dog's forward, roughly behind it, get a curve.
        if (targetAngle > 135f)
        {
            oldLookAtPoint = lookAtTarget.position;
            startTime = Time.time;
            journeyLength = Vector3.Distance(oldLookAtPoint, newTarget);
            // In Unity's left-handed axes a positive y here means the goal is on the dog's right;
            // Mathf.Sign gives 1 for a goal dead behind.
            Vector3 crossDog = Vector3.Cross(targetDir, newTargetDir);
            float distanceOut = Vector3.Distance(transform.position, newTarget);
            Vector3 sideline = Vector3.Cross(newTargetDir, transform.up).normalized;
            sideline *= Mathf.Sign(crossDog.y);
            // The waypoint lies beside the dog on the goal's side, as far out as the goal, so the
            // gaze sweeps around rather than through the body.
            lookAtWaypoint = transform.position + (sideline * distanceOut);
        }
        else
        {
            lookAtWaypoint = Vector3.zero;
        }
    }

    public void SetNewLookAtTarget(Transform newTarget)
    {
        // Swaps the reference only and computes no waypoint.
        newLookAtTarget = newTarget;
    }

    public void SetNewLookAtTarget(Vector3 newTarget)
    {
        CalculateLookAtWaypoint(newTarget);
        dogLooking.position = newTarget;
    }

    public void SetNewLookAtTargetFloor(Vector3 newTarget)
    {
        Vector3 targetDir = newTarget - transform.position;
        Vector3 newDirection;
        // Pushes the point up to one unit further from the dog: a point 3 units away ends up 4
        // away, and one 0.5 away ends up 1 away.
        newDirection = newTarget + Vector3.ClampMagnitude(targetDir, 1f);
        CalculateLookAtWaypoint(newDirection);
        dogLooking.position = newDirection;
    }

    public void UpdateDogLooking()
    {
        Vector3 dogRelativePos = transform.forward;
        // Needs a camera tagged MainCamera.
        Vector3 cameraPos = (Camera.main.transform.position - transform.position);
        float angle = Vector3.Angle(dogRelativePos, cameraPos);

        if (angle < cameraAngle)
        {
            dogLooking.position = lookInCamera.position;
        }
        else
        {
            dogLooking.position = lookForward.position;
        }
    }

    public void DogLookingCamera()
    {
        CalculateLookAtWaypoint(lookInCamera.position);
        dogLooking.position = lookInCamera.position;
    }

    public void ResetLookAtTarget()
    {
        UpdateDogLooking();
        SetNewLookAtTarget(lookAtList[0]);
        lookCount = 0;
    }
    
    public void AddToLookAtList(Transform newTransform)
    {
        bool check = lookAtList.Contains(newTransform);
        if (!check)
        {
            // Inserting at index 1 keeps the default at index 0 and puts the newest entry first in
            // the cycle.
            lookAtList.Insert(1, newTransform);
        }
    }

    public void RemoveFromLookAtList(Transform removeTransform)
    {
        lookAtList.Remove(removeTransform);
    }

    public void UpdateLookAtList()
    {
        foreach (Transform newTransform in lookAtSystem.SceneLookAtList)
        {
            Vector3 targetDir = transform.forward;
            Vector3 newDirection = newTransform.position - transform.position;
            float angle = Vector3.Angle(targetDir, newDirection);
            float distance = Vector3.Distance(transform.position, newTransform.position);

            // Entries at exactly 100° or 4 units pass neither this test nor the removal test
            // below, so they stay as they are.
            if (angle < 100f && distance < 4f)
            {
                bool check = lookAtList.Contains(newTransform);
                if (!check)
                {
                    lookAtList.Add(newTransform);
                }
            }
        }

        float count = lookAtList.Count;
        for (int i = 1; i < count; i++)
        {
            Transform newTransform = lookAtList[i];
            Vector3 targetDir = transform.forward;
            Vector3 newDirection = newTransform.position - transform.position;
            float angle = Vector3.Angle(targetDir, newDirection);
            float distance = Vector3.Distance(transform.position, newTransform.position);

            if (angle > 100f || distance > 4f)
            {
                // dogLooking is never pruned, even when out of range.
                if(newTransform != dogLooking)
                {
                    if (newTransform == newLookAtTarget)
                    {
                        // Resets first so the dog does not keep tracking a transform that is being
                        // dropped.
                        ResetLookAtTarget();
                    }

                    lookAtList.Remove(newTransform);
                    count--;
                    // Stepping i and count back makes up for the shift after Remove.
                    i--;

                    if(lookCount > 0)
                    {
                        lookCount--;
                    }
                }
            }
        }
    }

    public void CycleLookAtList()
    {
        lookCount++;

        // Wraps back to index 0 after the last entry, or past it once an entry has left the list.
        if (lookCount >= lookAtList.Count)
        {
            lookCount = 0;
        }

        SetNewLookAtTarget(lookAtList[lookCount].transform);
    }

    private void UpdateSolverWeights()
    {
        if (lookAt.solver.IKPositionWeight != dogAnimator.GetFloat(hash.lookAtWeight))
        {
            // Gaps above 0.02 ease by lookAtWeightDamping times deltaTime, e.g. 0 toward 1 with
            // damping 5 at 0.02 s moves to 0.1. Smaller gaps snap to the target, so the weight
            // does not keep creeping toward it without ever reaching it.
            if (Mathf.Abs(lookAt.solver.IKPositionWeight - dogAnimator.GetFloat(hash.lookAtWeight)) > 0.02)
            {
                lookAt.solver.IKPositionWeight = Mathf.Lerp(lookAt.solver.IKPositionWeight, dogAnimator.GetFloat(hash.lookAtWeight), lookAtWeightDamping * Time.deltaTime);
            }
            else
            {
                lookAt.solver.IKPositionWeight = dogAnimator.GetFloat(hash.lookAtWeight);
            }
        }

        // Same easing for the head weight.
        if (lookAt.solver.headWeight != dogAnimator.GetFloat(hash.headLookAtWeight))
        {
            if (Mathf.Abs(lookAt.solver.headWeight - dogAnimator.GetFloat(hash.headLookAtWeight)) > 0.02)
            {
                lookAt.solver.headWeight = Mathf.Lerp(lookAt.solver.headWeight, dogAnimator.GetFloat(hash.headLookAtWeight), lookAtWeightDamping * Time.deltaTime);
            }
            else
            {
                lookAt.solver.headWeight = dogAnimator.GetFloat(hash.headLookAtWeight);
            }
        }

        // Same easing for the eyes weight.
        if (lookAt.solver.eyesWeight != dogAnimator.GetFloat(hash.eyesLookAtWeight))
        {
            if (Mathf.Abs(lookAt.solver.eyesWeight - dogAnimator.GetFloat(hash.eyesLookAtWeight)) > 0.02)
            {
                lookAt.solver.eyesWeight = Mathf.Lerp(lookAt.solver.eyesWeight, dogAnimator.GetFloat(hash.eyesLookAtWeight), lookAtWeightDamping * Time.deltaTime);
            }
            else
            {
                lookAt.solver.eyesWeight = dogAnimator.GetFloat(hash.eyesLookAtWeight);
            }
        }
    }
}
