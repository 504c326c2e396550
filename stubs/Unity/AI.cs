// Stand-in for Unity's navigation (UnityEngine.AI): a NavMeshAgent with no navigation mesh. The agent
// goes in a straight line toward its destination at its speed each frame, stops there
// and, if updateRotation is set, turns to face where it goes. Its velocity is the distance
// it moved in the frame over the frame's time, so it reads zero once it has arrived or is stopped.
using System;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private float agentSpeed = 3.5f;
        private bool agentUpdateRotation = true;
        private bool agentUpdatePosition = true;
        private bool agentStopped;
        private bool agentHasPath;
        private Vector3 agentDestination;
        private Vector3 agentVelocity;
        // Where the agent is when updatePosition is off and the transform is left alone.
        private Vector3 simulatedPosition;
        private bool simulatedPositionSet;

        public float speed
        {
            get { return agentSpeed; }
            set { agentSpeed = value; }
        }

        public bool updateRotation
        {
            get { return agentUpdateRotation; }
            set { agentUpdateRotation = value; }
        }

        public bool updatePosition
        {
            get { return agentUpdatePosition; }
            set
            {
                if (value && !agentUpdatePosition && simulatedPositionSet)
                {
                    transform.position = simulatedPosition;
                }
                agentUpdatePosition = value;
            }
        }

        /// <summary>A stopped agent keeps its path but does not move; its velocity reads zero.</summary>
        public bool isStopped
        {
            get { return agentStopped; }
            set
            {
                agentStopped = value;
                if (value)
                {
                    agentVelocity = Vector3.zero;
                }
            }
        }

        /// <summary>The destination while the agent has a path, otherwise where it stands.</summary>
        public Vector3 destination
        {
            get { return agentHasPath ? agentDestination : CurrentPosition(); }
            set { SetDestination(value); }
        }

        public Vector3 velocity
        {
            get { return agentVelocity; }
            set { agentVelocity = value; }
        }

        public Vector3 nextPosition
        {
            get { return CurrentPosition(); }
            set
            {
                simulatedPosition = value;
                simulatedPositionSet = true;
                if (agentUpdatePosition)
                {
                    transform.position = value;
                }
            }
        }

        public bool SetDestination(Vector3 target)
        {
            agentDestination = target;
            agentHasPath = true;
            return true;
        }

        public void ResetPath()
        {
            agentHasPath = false;
            agentVelocity = Vector3.zero;
        }

        private Vector3 CurrentPosition()
        {
            if (agentUpdatePosition || !simulatedPositionSet)
            {
                return transform.position;
            }
            return simulatedPosition;
        }

        private void Update()
        {
            float deltaTime = Time.deltaTime;
            Vector3 from = CurrentPosition();
            if (!agentHasPath || agentStopped || deltaTime <= 0f)
            {
                agentVelocity = Vector3.zero;
                return;
            }

            Vector3 offset = agentDestination - from;
            float distance = Distance(from, agentDestination);
            float step = Math.Min(agentSpeed * deltaTime, distance);
            if (step <= 0f || distance <= 0f)
            {
                agentVelocity = Vector3.zero;
                return;
            }

            Vector3 moved = offset * (step / distance);
            Vector3 to = from + moved;
            simulatedPosition = to;
            simulatedPositionSet = true;
            if (agentUpdatePosition)
            {
                transform.position = to;
            }
            agentVelocity = moved * (1f / deltaTime);

            if (agentUpdateRotation)
            {
                // The body stays upright: only the horizontal part of the motion is faced.
                Vector3 facing = new Vector3(moved.x, 0f, moved.z);
                if (facing.x * facing.x + facing.z * facing.z > 1e-12f)
                {
                    transform.rotation = Quaternion.LookRotation(facing);
                }
            }
        }

        private static float Distance(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x;
            float dy = a.y - b.y;
            float dz = a.z - b.z;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }
}
