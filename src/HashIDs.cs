/*
- There are a couple of things you need to take note of in the HashIDs class. This is where we pre-hash our parameters once per pet that are then used throughout the collision script.
- The jawLayerWeight is used by the Animator Controller to make the jawLayer's weight 1. This layer has jaw transitions and states that are in sync with the audio clips that have been generated. The weight of the layer is at 0 otherwise so those jaw movements won't get overridden.
- The jawType parameter is used by the Animator Controller to select one of the jaw barking animations on that layer (unless there is no audio in which case a default is set).
- The tailLayerWeight is used by the Animator Controller in the same way as the jawLayerWeight but allows a separate tail wag layer to override the default base layer.
- happyValue, sadValue, angryValue and tiredValue are used by the Animator Controller to affect the speed of the wag for a mood. Here to alter the speed of wag.
- lookAtWeight is used by the Animator Controller in the TurnTowardState to remove weight from the head and eyes layers which have LookAt scripts on a humanoid avatar. When the weight is 0, they don't look at the object.
- roomIsDarkBool is used by the Animator Controller to dim the eyes if the pet isn't looking at a light.
--------------------------
- Code used programmatically instead of in the inspector can become difficult to keep track of and needs to be carefully noted in comments.
- I have commented all the parameters on which states of the Animators Controller Animator they are used by to try to make it easy with the code here.
- */
using UnityEngine;

/// <summary>
/// Holds Animator.StringToHash results so callers pass ints to the Animator instead of strings.
/// Every field is zero until Awake runs. A script that reads these in its own Awake may still see
/// zeros, because Awake order between scripts is not fixed. Start always runs after every Awake, so
/// values read there are filled.
/// </summary>
public class HashIDs : MonoBehaviour
{
	//Jaw parameters for the Animator Controller
	public int jawLayerWeight;
	public int jawType;

	//Tail parameters for the Animator Controller
	public int tailLayerWeight;

	//Mood values - Idle state uses these to change the speed of the wagspeed.
	public int happyValue;
	/// <summary>
	/// These four, like happyValue, hold the hash of a parameter name, not a mood amount. The
	/// amount itself goes to the Animator through this hash.
	/// </summary>
	public int sadValue;
	public int angryValue;
	public int tiredValue;

	//lookAtWeight is used by the TurnTowardsState to set the weight of the lookAt layers to zero
	public int lookAtWeight;

	public int headLookAtWeight;

	public int eyesLookAtWeight;

	//Used by all AI States' Animator Controller states to dim eyes when in the dark
	public int roomIsDarkBool;

	//Base Layer Idle state parameters
	public int speedFloat;
	public int turnFloat;
	public int turnOnSpotFloat;
	public int turnOnSpotTrigger;


	//Base Layer 'get' parameters so we don't have to type in each of them into the collision code respectively
	public int turnTowardsTrigger;
	/// <summary>
	/// The Bool, Trigger and Float suffixes record the parameter's type in the controller. The hash
	/// carries no type, so the call that uses it must match: SetBool, SetTrigger or SetFloat.
	/// </summary>
	public int hoppingBool;
	/// <summary>
	/// A trigger stays raised until a transition consumes it. If it is set while no transition can
	/// take it, it may fire later than intended.
	/// </summary>
	public int getExcitedTrigger;
	public int getVeryHappyTrigger;
	public int getIndifferentTrigger; //This is the neutral which is why it's called indifferent
	public int getTiredTrigger;
	public int getSadTrigger;
	public int getVerySadTrigger;
	public int getAngryTrigger;
	public int getVeryAngryTrigger;
	public int getScaredTrigger;
	public int isScaredBool;
	public int scaredRunTrigger;
	public int isWetBool;
	public int stumbleBool;
	public int isHurtBool;
	public int tiredSitDownTrigger;
	public int tiredSittingBool;
	public int verySadLyingDownTrigger;
	public int interactingBool;
	public int interactAmountFloat;
	public int interactTimeFloat;//This is so the animation can cap the min and max interact amount.
	public int interactComfortSadTrigger;
	public int interactComfortVerySadTrigger;
	public int interactComfortScaredTrigger;
	public int interactComfortInjuredTrigger;
	public int interactBandaidTrigger;
	public int interactFeatherTrigger;
	public int interactHairdryerTrigger;
	public int interactTickleTrigger;
	public int interactTowelTrigger;
	public int cancelReactionTrigger;

	//Reaction Layer's state triggers so we don't have to type in their names into the collision code each time respectively
	public int reactionBarkBigTrigger;
	public int reactionBarkSmallTrigger;
	public int reactionBarkSmallBTrigger;
	public int reactionBarkTiredTrigger;
	public int reactionBarkVeryAngryATrigger;
	public int reactionBarkVeryAngryBTrigger;
	public int reactionChasingTailTrigger;
	public int reactionDeepBreathTrigger;
	public int reactionGiggleLongTrigger;
	public int reactionGiggleShortTrigger;
	public int reactionHitExcitedTrigger;
	public int reactionHitIndifferentTrigger;
	public int reactionHitSadTrigger;
	public int reactionHitVerySadTrigger;
	public int reactionHitVeryAngryTrigger;
	public int reactionHitScaredTrigger;
	public int reactionHitInjuredTrigger;
	public int reactionLaughLeftTrigger;
	public int reactionLaughRightTrigger;
	public int reactionLaughShortATrigger;
	public int reactionLaughShortBTrigger;
	public int reactionPokeExcitedTrigger;
	public int reactionPokeIndifferentTrigger;
	public int reactionPokeSadTrigger;
	public int reactionPokeVerySadTrigger;
	public int reactionPokeAngryTrigger;
	public int reactionPokeVeryAngryTrigger;
	public int reactionPokeTiredTrigger;
	public int reactionPokeScaredTrigger;
	public int reactionPokeInjuredTrigger;
	public int reactionRadioATrigger;
	public int reactionRadioBTrigger;
	public int reactionReadyATrigger;
	public int reactionReadyBTrigger;
	public int reactionReadyBarkTrigger;
	public int reactionRefuseTrigger;
	public int reactionRefuseIndifferentTrigger;
	public int reactionRefuseSadTrigger;
	public int reactionRefuseVerySadTrigger;
	public int reactionRefuseAngryTrigger;
	public int reactionRefuseVeryAngryTrigger;
	public int reactionRefuseInjuredTrigger;
	public int reactionRefuseScaredTrigger;
	public int reactionScaredTrigger;
	public int reactionShakeOffWaterTrigger;
	public int reactionSneezeTrigger;
	public int reactionSurprisedATrigger;
	public int reactionSurprisedBTrigger;
	public int reactionVeryHappyATrigger;
	public int reactionYawningBigTrigger;
	public int reactionYawningShakeTrigger;
	public int reactionYawningSmallTrigger;

	//Play Layer's state parameters so we don't have to type in the name each time to streamline execution
	public int playBedStartTrigger;
	public int playCushionTrigger;
	public int playDrinkWaterTrigger;
	public int playEatOnFloorATrigger;
	public int playEatOnFloorBTrigger;
	public int playEatInAirTrigger;
	public int playHelmetTrigger;
	public int playFootballTrigger;
	public int playFootballHeadTrigger;
	public int playFootballTrashTrigger;
	public int playPillowTrigger;
	public int playPillowTrashTrigger;
	public int playPropellerTrigger;
	public int playPropellerIsOnBool;
	public int playReturnStickATrigger;
	public int playReturnStickBTrigger;
	public int playStickTrigger;
	public int playSqueakyToyTrashTrigger;
	public int playWindowJumpOutTrigger;
	public int playWindowJumpInBool;

	//Base Layer Animator states compared to Animator.GetCurrentAnimatorStateInfo(0).nameHash - See BarkingControl script for details as to where they are used
	public int excitedState;
	/// <summary>
	/// The Base Layer prefix makes these full-path state hashes, so comparing them with a
	/// short-name hash would never match. TurnTowards is also a trigger name, but the prefix gives
	/// the state a different hash from the trigger.
	/// </summary>
	public int turnTowardsState;

	//Face layer eye parameters
	public int faceEyesOverride;
	/// <summary>
	/// Unlike excitedState and turnTowardsState, these face names have no layer prefix. They only
	/// equal a hash built from the same bare name.
	/// </summary>
	public int faceNeutralEyes;
	public int faceHappyEyes;
	public int faceSadEyes;
	public int faceAngryEyes;
	public int faceSurprisedEyes;

	//Face layer mouth paramters
	public int faceMouthOverride;
	public int faceHappyMouth;
	public int faceSadMouth;
	public int faceSadMouthOverride;
	public int faceAngryMouth;
	public int faceAngryMouthOverride;
	public int faceSurprisedMouth;
	public int faceSurprisedMouthOverride;

	//Blink layer blinking animation parameters
	public int faceBlinkNeutral;
	public int faceBlinkVeryHappy;
	public int faceBlinkTired;
	public int faceBlinkSad;
	public int faceBlinkVerySad;
	public int faceBlinkAngry;
	public int faceBlinkVeryAngry;
	public int faceBlinkScared;

	/// <summary>
	/// Public fields are serialized, so any value typed into the inspector is overwritten here.
	/// StringToHash gives the same int for the same string on every run, so hashing once here is
	/// enough. Each string must match the controller's name exactly, including case. If a parameter
	/// is renamed in the controller but not here, its hash points at nothing and setting it changes
	/// no parameter.
	/// </summary>
	void Awake()
	{
		//Jaw parameters
		jawLayerWeight=Animator.StringToHash("JawWeight");
		jawType=Animator.StringToHash("JawType");

		//Tail parameters
		tailLayerWeight=Animator.StringToHash("TailWeight");

		//Mood value that affects the tail wag speed while in its idle state

		happyValue=Animator.StringToHash("HappyValue");
		sadValue=Animator.StringToHash("SadValue");
		angryValue=Animator.StringToHash("AngryValue");
		tiredValue=Animator.StringToHash("TiredValue");

		//lookAtWeight resets weight for any of the head.head, left.eye and right.eye lookAt weights to 0 so it doesn't keep trying to look at an objec when the TurnTowardsState state has exited to the Idle State

		lookAtWeight=Animator.StringToHash("LookAtWeight");
		headLookAtWeight=Animator.StringToHash("HeadLookAtWeight");
		eyesLookAtWeight=Animator.StringToHash("EyesLookAtWeight");

		roomIsDarkBool=Animator.StringToHash("RoomIsDark");

		//Base Layer Idle State parameters
		speedFloat=Animator.StringToHash("Speed");
		turnFloat=Animator.StringToHash("Turn");
		// TurnOnSpot and TurnOnSpotTrigger are two separate controller parameters, a float and a
		// trigger, and both names must exist.
		turnOnSpotFloat=Animator.StringToHash("TurnOnSpot");
		turnOnSpotTrigger=Animator.StringToHash("TurnOnSpotTrigger");

		//TurnTowardsState trigger and parameters hashed so don't have to be typed into the code each time

		turnTowardsTrigger=Animator.StringToHash("TurnTowards");
		hoppingBool=Animator.StringToHash("Hopping");

		//BaseLayer get hashed tigger names
		getExcitedTrigger=Animator.StringToHash("GetExcited");
		getVeryHappyTrigger=Animator.StringToHash("GetVeryHappy");
		getIndifferentTrigger=Animator.StringToHash("GetIndifferent");
		getTiredTrigger=Animator.StringToHash("GetTired");
		getSadTrigger=Animator.StringToHash("GetSad");
		getVerySadTrigger=Animator.StringToHash("GetVerySad");
		getAngryTrigger=Animator.StringToHash("GetAngry");
		getVeryAngryTrigger=Animator.StringToHash("GetVeryAngry");
		getScaredTrigger=Animator.StringToHash("GetScared");
		isScaredBool=Animator.StringToHash("IsScared");
		scaredRunTrigger=Animator.StringToHash("ScaredRun");
		isWetBool=Animator.StringToHash("IsWet");
		stumbleBool=Animator.StringToHash("Stumble");
		isHurtBool=Animator.StringToHash("IsHurt");
		tiredSitDownTrigger=Animator.StringToHash("TiredSitDown");
		tiredSittingBool=Animator.StringToHash("TiredSitting");
		verySadLyingDownTrigger=Animator.StringToHash("VerySadLyingDown");
		interactingBool=Animator.StringToHash("Interacting");
		interactAmountFloat=Animator.StringToHash("InteractAmount");
		interactTimeFloat=Animator.StringToHash("InteractTime");

		// These assignments are not in field order. Each line is independent, so the order does
		// not matter.
		interactBandaidTrigger=Animator.StringToHash("InteractBandaid");
		interactComfortSadTrigger=Animator.StringToHash("InteractComfortSad");
		interactComfortVerySadTrigger=Animator.StringToHash("InteractComfortVerySad");
		interactComfortScaredTrigger=Animator.StringToHash("InteractComfortScared");
		interactComfortInjuredTrigger=Animator.StringToHash("InteractComfortInjured");

		interactHairdryerTrigger=Animator.StringToHash("InteractHairdryer");
		interactFeatherTrigger=Animator.StringToHash("InteractFeather");
		interactTickleTrigger=Animator.StringToHash("InteractTickle");
		interactTowelTrigger=Animator.StringToHash("InteractTowel");

		cancelReactionTrigger=Animator.StringToHash("CancelReaction");

		//Reaction parameter Animator.StringToHash()ed so don't have to be typed into the code each time

		reactionBarkBigTrigger=Animator.StringToHash("ReactionBarkBig");
		reactionBarkSmallTrigger=Animator.StringToHash("ReactionBarkSmall");
		reactionBarkSmallBTrigger=Animator.StringToHash("ReactionBarkSmallB");
		reactionBarkTiredTrigger=Animator.StringToHash("ReactionBarkTired");
		reactionBarkVeryAngryATrigger=Animator.StringToHash("ReactionBarkVeryAngryA");
		reactionBarkVeryAngryBTrigger=Animator.StringToHash("ReactionBarkVeryAngryB");

		reactionChasingTailTrigger=Animator.StringToHash("ReactionChasingTail");

		reactionDeepBreathTrigger=Animator.StringToHash("ReactionDeepBreath");

		reactionGiggleShortTrigger=Animator.StringToHash("ReactionGiggleShort");
		reactionGiggleLongTrigger=Animator.StringToHash("ReactionGiggleLong");

		reactionHitExcitedTrigger=Animator.StringToHash("ReactionHitExcited");
		reactionHitIndifferentTrigger=Animator.StringToHash("ReactionHitIndifferent");
		reactionHitSadTrigger=Animator.StringToHash("ReactionHitSad");
		reactionHitVerySadTrigger=Animator.StringToHash("ReactionHitVerySad");
		reactionHitVeryAngryTrigger=Animator.StringToHash("ReactionHitVeryAngry");
		reactionHitScaredTrigger=Animator.StringToHash("ReactionHitScared");
		reactionHitInjuredTrigger=Animator.StringToHash("ReactionHitInjured");

		reactionLaughLeftTrigger=Animator.StringToHash("ReactionLaughLeft");
		reactionLaughRightTrigger=Animator.StringToHash("ReactionLaughRight");
		reactionLaughShortATrigger=Animator.StringToHash("ReactionLaughShortA");
		reactionLaughShortBTrigger=Animator.StringToHash("ReactionLaughShortB");

		reactionPokeExcitedTrigger=Animator.StringToHash("ReactionPokeExcited");
		reactionPokeIndifferentTrigger=Animator.StringToHash("ReactionPokeIndifferent");
		reactionPokeSadTrigger=Animator.StringToHash("ReactionPokeSad");
		reactionPokeVerySadTrigger=Animator.StringToHash("ReactionPokeVerySad");
		reactionPokeAngryTrigger=Animator.StringToHash("ReactionPokeAngry");
		reactionPokeVeryAngryTrigger=Animator.StringToHash("ReactionPokeVeryAngry");
		reactionPokeTiredTrigger=Animator.StringToHash("ReactionPokeTired");
		reactionPokeScaredTrigger=Animator.StringToHash("ReactionPokeScared");
		reactionPokeInjuredTrigger=Animator.StringToHash("ReactionPokeInjured");

		reactionRadioATrigger=Animator.StringToHash("ReactionRadioA");
		reactionRadioBTrigger=Animator.StringToHash("ReactionRadioB");

		reactionReadyATrigger=Animator.StringToHash("ReactionReadyA");
		reactionReadyBTrigger=Animator.StringToHash("ReactionReadyB");
		reactionReadyBarkTrigger=Animator.StringToHash("ReactionReadyBark");

		reactionRefuseTrigger=Animator.StringToHash("ReactionRefuse");
		reactionRefuseIndifferentTrigger=Animator.StringToHash("ReactionRefuseIndifferent");
		reactionRefuseSadTrigger=Animator.StringToHash("ReactionRefuseSad");
		reactionRefuseVerySadTrigger=Animator.StringToHash("ReactionRefuseVerySad");
		reactionRefuseAngryTrigger=Animator.StringToHash("ReactionRefuseAngry");
		reactionRefuseVeryAngryTrigger=Animator.StringToHash("ReactionRefuseVeryAngry");
		reactionRefuseInjuredTrigger=Animator.StringToHash("ReactionRefuseInjured");
		reactionRefuseScaredTrigger=Animator.StringToHash("ReactionRefuseScared");

		reactionScaredTrigger=Animator.StringToHash("ReactionScared");

		reactionShakeOffWaterTrigger=Animator.StringToHash("ReactionShakeOffWater");

		reactionSneezeTrigger=Animator.StringToHash("ReactionSneeze");

		reactionSurprisedATrigger=Animator.StringToHash("ReactionSurprisedA");
		reactionSurprisedBTrigger=Animator.StringToHash("ReactionSurprisedB");

		reactionVeryHappyATrigger=Animator.StringToHash("ReactionVeryHappyA");

		reactionYawningBigTrigger=Animator.StringToHash("ReactionYawningBig");
		reactionYawningShakeTrigger=Animator.StringToHash("ReactionYawningShake");
		reactionYawningSmallTrigger=Animator.StringToHash("ReactionYawningSmall");

		//Play layer state name parameters so we don't have to type in the name each time to streamline execution

		playBedStartTrigger=Animator.StringToHash("PlayBedStart");
		playCushionTrigger=Animator.StringToHash("PlayCushion");
		playDrinkWaterTrigger=Animator.StringToHash("PlayDrinkWater");
		playEatOnFloorATrigger=Animator.StringToHash("PlayEatOnFloorA");
		playEatOnFloorBTrigger=Animator.StringToHash("PlayEatOnFloorB");
		playEatInAirTrigger=Animator.StringToHash("PlayEatInAir");
		playHelmetTrigger=Animator.StringToHash("PlayHelmet");
		playFootballTrigger=Animator.StringToHash("PlayFootball");
		playFootballHeadTrigger=Animator.StringToHash("PlayFootballHead");
		playFootballTrashTrigger=Animator.StringToHash("PlayFootballTrash");
		playPillowTrigger=Animator.StringToHash("PlayPillow");
		playPillowTrashTrigger=Animator.StringToHash("PlayPillowTrash");
		playPropellerTrigger=Animator.StringToHash("PlayPropeller");
		playPropellerIsOnBool=Animator.StringToHash("PlayPropellerIsOn");
	
		playReturnStickATrigger=Animator.StringToHash("PlayReturnStickA");
		playReturnStickBTrigger=Animator.StringToHash("PlayReturnStickB");
		playStickTrigger=Animator.StringToHash("PlayStick");
		playSqueakyToyTrashTrigger=Animator.StringToHash("PlaySqueakyToyTrash");
		playWindowJumpOutTrigger=Animator.StringToHash("PlayWindowJumpOut");
		// PlayWindowJumpIn is a bool, while the jump out is a trigger. A bool keeps its value
		// until it is written again, so once set true it stays true until set false.
		playWindowJumpInBool=Animator.StringToHash("PlayWindowJumpIn");

		//Base Layer Animator states hashed so we don't have to type them into the code each time

		excitedState=Animator.StringToHash("Base Layer.ExcitedState");
		turnTowardsState=Animator.StringToHash("Base Layer.TurnTowards");

		//Face layer eye Animator state names hashed so we don't have to type them into the code each time

		faceEyesOverride=Animator.StringToHash("FaceEyesOverride");
		faceNeutralEyes=Animator.StringToHash("FaceNeutralEyes");
		faceHappyEyes=Animator.StringToHash("FaceHappyEyes");
		faceSadEyes=Animator.StringToHash("FaceSadEyes");
		faceAngryEyes=Animator.StringToHash("FaceAngryEyes");
		faceSurprisedEyes=Animator.StringToHash("FaceSurprisedEyes");

		//Face layer mouth Animator state names hashed so we don't have to type them into the code each time

		faceMouthOverride=Animator.StringToHash("FaceMouthOverride");
		faceHappyMouth=Animator.StringToHash("FaceHappyMouth");
		faceSadMouth=Animator.StringToHash("FaceSadMouth");
		faceSadMouthOverride=Animator.StringToHash("FaceSadMouthOverride");
		faceAngryMouth=Animator.StringToHash("FaceAngryMouth");
		faceAngryMouthOverride=Animator.StringToHash("FaceAngryMouthOverride");
		faceSurprisedMouth=Animator.StringToHash("FaceSurprisedMouth");
		faceSurprisedMouthOverride=Animator.StringToHash("FaceSurprisedMouthOverride");

		//Blink layer blink state names hashed so we don't have to type them into the code each time

		faceBlinkNeutral=Animator.StringToHash("FaceBlinkNeutral");
		faceBlinkVeryHappy=Animator.StringToHash("FaceBlinkVeryHappy");
		faceBlinkTired=Animator.StringToHash("FaceBlinkTired");
		faceBlinkSad=Animator.StringToHash("FaceBlinkSad");
		faceBlinkVerySad=Animator.StringToHash("FaceBlinkVerySad");
		faceBlinkAngry=Animator.StringToHash("FaceBlinkAngry");
		faceBlinkVeryAngry=Animator.StringToHash("FaceBlinkVeryAngry");
		faceBlinkScared=Animator.StringToHash("FaceBlinkScared");
	}
}
