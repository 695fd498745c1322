using System;
using UnityEngine;

namespace mivilix
{
    /// <summary>
    /// Follows one car round the checkpoints: near its current checkpoint it heads for the next, the
    /// one that ends a lap adds a lap, and after the last lap the car is FINISHED.
    /// </summary>
    public class RTM_CarTracker : MonoBehaviour, IComparable<RTM_CarTracker>
    {
        const int laps = 3;
        const float reach = 5f;

        public RaceState state;
        public Checkpoint currentWaypoint;
        public int lapsCompleted;
        public int currentPosition;

        int checkpointsPassed;
        float finishTime;

        void Update()
        {
            if (state == RaceState.FINISHED || !currentWaypoint || DistanceToWaypoint() > reach)
                return;
            checkpointsPassed++;
            if (currentWaypoint.endsLap && ++lapsCompleted == laps)
            {
                state = RaceState.FINISHED;
                finishTime = Time.time;
            }
            currentWaypoint = currentWaypoint.nextCheckpoint;
        }

        float DistanceToWaypoint()
        {
            return Vector3.Distance(transform.position, currentWaypoint.transform.position);
        }

        /// <summary>
        /// The leader first: finished cars, the earlier finish first; then more checkpoints passed
        /// (so more laps); then nearer its next checkpoint.
        /// </summary>
        public int CompareTo(RTM_CarTracker other)
        {
            bool finished = state == RaceState.FINISHED;
            if (finished != (other.state == RaceState.FINISHED))
                return finished ? -1 : 1;
            if (finished)
                return finishTime.CompareTo(other.finishTime);
            if (checkpointsPassed != other.checkpointsPassed)
                return other.checkpointsPassed.CompareTo(checkpointsPassed);
            return DistanceToWaypoint().CompareTo(other.DistanceToWaypoint());
        }
    }
}
