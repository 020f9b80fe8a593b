// Stand-in for Final IK (a third-party asset not available here): the solver values the game sets, with no IK solving.
// src/RootMotion declares its own RootMotion types; only those it lacks are here.
using UnityEngine;

namespace RootMotion.FinalIK
{
	public class IKSolver
	{
		public Vector3 IKPosition;
		public float IKPositionWeight = 1f;

		internal IKSolver Copy() { return (IKSolver)MemberwiseClone(); }
	}

	public class IKSolverLookAt : IKSolver
	{
		public Transform target;
		public float headWeight = 0.5f;
		public float eyesWeight;
	}

	public class IKSolverCCD : IKSolver { }

	public class LookAtIK : MonoBehaviour
	{
		public IKSolverLookAt solver = new IKSolverLookAt();

		internal override void OnInstantiated() { solver = (IKSolverLookAt)solver.Copy(); }
	}

	public class CCDIK : MonoBehaviour
	{
		public IKSolverCCD solver = new IKSolverCCD();

		internal override void OnInstantiated() { solver = (IKSolverCCD)solver.Copy(); }
	}
}
