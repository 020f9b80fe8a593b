// Stand-in for Unity's navigation: the walkable area is one flat rectangle (NavMesh.floor) and agents walk straight across it.
namespace UnityEngine.AI
{
	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public float distance { get; set; }
		public bool hit { get; set; }
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		/// <summary>Host: the walkable floor, a flat rectangle (its y size is ignored).</summary>
		public static Bounds floor = new Bounds(Vector3.zero, new Vector3(10f, 0f, 10f));

		internal static Vector3 Project(Vector3 p)
		{
			Vector3 lo = floor.min, hi = floor.max;
			return new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), floor.center.y, Mathf.Clamp(p.z, lo.z, hi.z));
		}

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = default(NavMeshHit);
			if (areaMask == 0) return false;
			Vector3 p = Project(sourcePosition);
			float d = Vector3.Distance(p, sourcePosition);
			if (d > maxDistance) return false;
			hit = new NavMeshHit { position = p, distance = d, hit = true };
			return true;
		}
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f, angularSpeed = 120f, stoppingDistance;
		public bool updateRotation = true, isStopped;
		public int areaMask = NavMesh.AllAreas;
		public Vector3 velocity;
		Vector3 target;
		bool hasTarget;
		const float Acceleration = 8f, ArriveDistance = 0.05f;

		public Vector3 destination { get { return hasTarget ? target : transform.position; } set { SetDestination(value); } }
		public Vector3 steeringTarget { get { return destination; } }
		public float remainingDistance { get { return hasTarget ? Flat(target - transform.position).magnitude : 0f; } }

		public bool SetDestination(Vector3 target)
		{
			this.target = NavMesh.Project(target);
			hasTarget = true;
			return true;
		}

		/// <summary>The nearest point on the floor rectangle's edge to the agent.</summary>
		public bool FindClosestEdge(out NavMeshHit hit)
		{
			Vector3 p = NavMesh.Project(transform.position), lo = NavMesh.floor.min, hi = NavMesh.floor.max;
			float toMinX = p.x - lo.x, toMaxX = hi.x - p.x, toMinZ = p.z - lo.z, toMaxZ = hi.z - p.z;
			float best = Mathf.Min(Mathf.Min(toMinX, toMaxX), Mathf.Min(toMinZ, toMaxZ));
			if (best == toMinX) p.x = lo.x; else if (best == toMaxX) p.x = hi.x; else if (best == toMinZ) p.z = lo.z; else p.z = hi.z;
			hit = new NavMeshHit { position = p, distance = Vector3.Distance(p, transform.position), hit = true };
			return true;
		}

		static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0f, v.z); }

		// Walks toward the destination on the floor plane: the velocity accelerates toward speed (so a velocity the game
		// zeroes each frame restarts from zero, as in Unity) and is cleared on arrival. As on a NavMesh, the agent stays on
		// the floor: a transform moved off it (Translate, root motion) is put back on its edge.
		internal override void EngineFrame()
		{
			Vector3 p = transform.position, on = NavMesh.Project(p);
			if (on.x != p.x || on.z != p.z) transform.position = new Vector3(on.x, p.y, on.z);
			float dt = Time.deltaTime;
			Vector3 to = Flat(target - transform.position);
			float dist = to.magnitude;
			if (!hasTarget || isStopped || dist <= Mathf.Max(stoppingDistance, ArriveDistance)) { velocity = Vector3.zero; return; }
			Vector3 dir = to * (1f / dist);
			velocity = Vector3.MoveTowards(Flat(velocity), dir * speed, Acceleration * dt);
			Vector3 step = velocity * dt;
			if (step.magnitude >= dist) { step = to; velocity = Vector3.zero; }
			transform.position += step;
			if (updateRotation)
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), angularSpeed * dt);
		}
	}

	public class NavMeshObstacle : Behaviour
	{
		public bool carving;
	}
}
