/*
 * Tracks one car's progress round the checkpoint loop and ranks cars by it. Update moves
 * currentWaypoint along nextCheckpoint once the car is within 5 m, counting a lap at each
 * checkpoint marked endsLap and calling Finish at the third. Finish can also be called from
 * outside, and CompareTo orders trackers so that a sort puts the leader first.
 */
using System;
using UnityEngine;

namespace mivilix
{
    /// <summary>Follows one car round the checkpoints and laps; after the last lap it is FINISHED.</summary>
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
            // Nothing advances once finished, or while no waypoint is set.
            if (state == RaceState.FINISHED || !currentWaypoint || DistanceToWaypoint() > reach)
                return;
            checkpointsPassed++;
            // The lap is counted before moving on: the third pass of the endsLap checkpoint makes
            // lapsCompleted 3 and finishes, and the next Update returns at once.
            if (currentWaypoint.endsLap && ++lapsCompleted == laps)
                Finish();
            currentWaypoint = currentWaypoint.nextCheckpoint;
        }

        /// <summary>Once, though the opponent's message may come again.</summary>
        public void Finish()
        {
            if (state == RaceState.FINISHED)
                return;
            state = RaceState.FINISHED;
            // Keeps the finish time so CompareTo can order finished cars by it.
            finishTime = Time.time;
        }

        float DistanceToWaypoint()
        {
            return Vector3.Distance(transform.position, currentWaypoint.transform.position);
        }

        /// <summary>The leader first: the earlier finish, more checkpoints passed, nearer the next.</summary>
        public int CompareTo(RTM_CarTracker other)
        {
            bool finished = state == RaceState.FINISHED;
            if (finished != (other.state == RaceState.FINISHED))
                return finished ? -1 : 1;
            if (finished)
                return finishTime.CompareTo(other.finishTime);
            if (checkpointsPassed != other.checkpointsPassed)
                return other.checkpointsPassed.CompareTo(checkpointsPassed);
            // Both trackers need a currentWaypoint here, since DistanceToWaypoint reads it.
            return DistanceToWaypoint().CompareTo(other.DistanceToWaypoint());
        }
    }
}
