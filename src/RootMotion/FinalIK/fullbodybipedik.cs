using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
	// Four chains are used for solving biped pose.
	[Serializable]
	public enum FullBodyBipedChain
	{
		/// <summary>
		/// Unity serializes these as integers, so reordering changes saved chain and effector
		/// choices.
		/// </summary>
		LeftArm,
		RightArm,
		LeftLeg,
		RightLeg
	}

	// Nine end effectors.
	[Serializable]
	public enum FullBodyBipedEffector
	{
		Body,
		LeftShoulder,
		RightShoulder,
		LeftThigh,
		RightThigh,
		LeftHand,
		RightHand,
		LeftFoot,
		RightFoot
	}
}
