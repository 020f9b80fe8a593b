/*
 * Holds the dog's four emotion meters as static values and picks which of eight EmotionClass
 * states the dog should be in. Awake resets the meters and starts the dog excited, and Start
 * triggers that starting emotion. CheckForEmotionChange tests the meters in a fixed priority
 * order. When it picks a new state, it stops the dog's movement and idle, swaps currentEmotion,
 * calls ChangeEmotion and returns true.
 */
using UnityEngine;

public class EmotionSystem : MonoBehaviour
{
	//animal happiness
	[Range(0f,2f)]
	public static float happyMeter;

	//animal tiredness
	[Range(0f,2f)]
	public static float tiredMeter;
	
	//animal sadness
	[Range(0f,2f)]
	public static float sadMeter;
	
	//animal anger
	[Range(0f,2f)]
	public static float angryMeter;

	public EmotionClass currentEmotion;
	public EmotionClass excited;
	public EmotionClass veryHappy;
	public EmotionClass indifferent;
	public EmotionClass tired;
	public EmotionClass sad;
	public EmotionClass verySad;
	public EmotionClass angry;
	public EmotionClass veryAngry;

	GameObject dog;
	DogMovement dogMovement;
	DogEmotionalState dogEmotionalState;
	
	void Awake ()
	{
		dog = GameObject.FindGameObjectWithTag("Player");
		dogMovement = dog.GetComponent<DogMovement>();
		dogEmotionalState = dog.GetComponent<DogEmotionalState>();

		// These meters are static, so every script reads the same values; each Awake puts them
		// back to these starting values.
		happyMeter = 1;
		tiredMeter = 0;
		sadMeter = 0;
		angryMeter = 0;

		EmotionClass.currentEmotionType = EmotionClass.emotion.excited;
		currentEmotion = excited;
	}

	void Start()
	{
		currentEmotion.StartingEmotion();
	}

	/// <summary>
	/// Only the first branch whose meters match is considered. If that state is already current,
	/// the method returns false and tries no later branch. Example: sad 1.2 and angry 0.4 match the
	/// sad branch, so a dog that is already sad stays sad even if happiness is high.
	/// </summary>
	public bool CheckForEmotionChange ()
	{
		if(sadMeter >= 1.75f)
		{
			if(EmotionClass.currentEmotionType != EmotionClass.emotion.verySad )
			{
				dogMovement.StopMoving();
				dogEmotionalState.StopIdle();

				currentEmotion = verySad;
				currentEmotion.ChangeEmotion();
				return true;
			}
		}
		else if(angryMeter >= 1.75f)
		{
			if(EmotionClass.currentEmotionType != EmotionClass.emotion.veryAngry )
			{
				dogMovement.StopMoving();
				dogEmotionalState.StopIdle();

				currentEmotion = veryAngry;
				currentEmotion.ChangeEmotion();
				return true;
			}
		}
		else if(angryMeter < 1.75f && (sadMeter >= 1f && sadMeter < 1.75f))
		{
			if(EmotionClass.currentEmotionType != EmotionClass.emotion.sad )
			{
				dogMovement.StopMoving();
				dogEmotionalState.StopIdle();

				currentEmotion = sad;
				currentEmotion.ChangeEmotion();
				return true;
			}
		}
		else if(sadMeter < 1.75f && (angryMeter > 0.99f && angryMeter < 1.75f))
		{
			if(EmotionClass.currentEmotionType != EmotionClass.emotion.angry )
			{
				dogMovement.StopMoving();
				dogEmotionalState.StopIdle();

				currentEmotion = angry;
				currentEmotion.ChangeEmotion();
				return true;
			}
		}
		else if(tiredMeter > 1.75f && (sadMeter < 1f && angryMeter < 1f))
		{
			if(EmotionClass.currentEmotionType != EmotionClass.emotion.tired )
			{
				dogMovement.StopMoving();
				dogEmotionalState.StopIdle();

				currentEmotion = tired;
				currentEmotion.ChangeEmotion();
				return true;
			}
		}
		else if(happyMeter >= 1.75f && (tiredMeter < 1.75f && sadMeter < 1f && angryMeter < 1f))
		{
			if(EmotionClass.currentEmotionType != EmotionClass.emotion.veryHappy )
			{
				dogMovement.StopMoving();
				dogEmotionalState.StopIdle();

				currentEmotion = veryHappy;
				currentEmotion.ChangeEmotion();
				return true;
			}
		}
		else if(happyMeter < .5f && (sadMeter < 1f && angryMeter < 1f && tiredMeter < 1.75f))
		{
			if(EmotionClass.currentEmotionType != EmotionClass.emotion.indifferent )
			{
				// Indifferent also clears the reacting flag before movement is stopped.
				if(dogMovement.isReacting)
				{
					dogMovement.isReacting = false;
				}
				dogMovement.StopMoving();
				dogEmotionalState.StopIdle();

				currentEmotion = indifferent;
				currentEmotion.ChangeEmotion();
				return true;
			}
		}
		else if(EmotionClass.currentEmotionType != EmotionClass.emotion.excited )
		{
			dogMovement.StopMoving();
			dogEmotionalState.StopIdle();

			currentEmotion = excited;
			currentEmotion.ChangeEmotion();
			return true;
		}
		return false;
	}
}
