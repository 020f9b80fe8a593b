using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The dog's moods: the emotion rules, idling per mood, look-at, blinking, its sounds and effects.</summary>
public class MoodTests : PlayerTest
{
	static GameObject Dog => GameObject.FindWithTag("Player");

	/// <summary>Sets the meters as the game's reactions do and lets the emotion system pick the mood.</summary>
	static bool Meters(float happy, float tired, float sad, float angry)
	{
		EmotionSystem.happyMeter = happy;
		EmotionSystem.tiredMeter = tired;
		EmotionSystem.sadMeter = sad;
		EmotionSystem.angryMeter = angry;
		return Only<EmotionSystem>().CheckForEmotionChange();
	}

	[Fact]
	public void MetersPickTheMoodInOrderAndEachChangeSetsFaceBlinkJawAndPlaysItsGetState()
	{
		Room();
		Animator dog = Dog.GetComponent<Animator>();
		HashIDs hash = Only<HashIDs>();
		EmotionSystem es = Only<EmotionSystem>();
		InputSystem input = Only<InputSystem>();
		DogMovement move = Only<DogMovement>();
		// meters (happy, tired, sad, angry) that also match a later rule, the mood, its blink, jaw type and the meters it zeroes
		var cases = new (float[] m, EmotionClass.emotion mood, EmotionClass e, int blink, float jaw, string zeroed)[]
		{
			(new[] { 1.8f, 0f, 0f, 0f }, EmotionClass.emotion.veryHappy, es.veryHappy, hash.faceBlinkVeryHappy, 0f, "sad angry"),
			(new[] { 0.3f, 0f, 0f, 0f }, EmotionClass.emotion.indifferent, es.indifferent, hash.faceBlinkNeutral, 0f, "happy"),
			(new[] { 1f, 0f, 0.5f, 0.5f }, EmotionClass.emotion.excited, es.excited, hash.faceBlinkNeutral, 0f, "sad angry"),
			(new[] { 1.8f, 1.8f, 0f, 0f }, EmotionClass.emotion.tired, es.tired, hash.faceBlinkTired, 0f, "happy"),
			(new[] { 1f, 1.8f, 1.2f, 1.2f }, EmotionClass.emotion.sad, es.sad, hash.faceBlinkSad, 3f, "happy angry"),
			(new[] { 1f, 1.8f, 0.5f, 1.2f }, EmotionClass.emotion.angry, es.angry, hash.faceBlinkAngry, 1f, "happy"),
			(new[] { 1f, 0f, 1.2f, 1.8f }, EmotionClass.emotion.veryAngry, es.veryAngry, hash.faceBlinkVeryAngry, 1f, "happy sad"),
			(new[] { 1f, 0f, 1.8f, 1.8f }, EmotionClass.emotion.verySad, es.verySad, hash.faceBlinkVerySad, 0f, "happy angry"),
		};
		foreach (var c in cases)
		{
			string get = "Get" + char.ToUpper(c.mood.ToString()[0]) + c.mood.ToString().Substring(1);
			bool facingAway = c.mood == EmotionClass.emotion.tired;
			if (facingAway) Dog.transform.rotation = Quaternion.identity;
			dog.triggerLog.Clear();
			Assert.True(Meters(c.m[0], c.m[1], c.m[2], c.m[3]), c.mood.ToString());
			Assert.False(es.CheckForEmotionChange());
			Assert.Same(c.e, es.currentEmotion);
			Assert.Equal(c.blink, EmotionClass.blinkTrigger);
			Assert.Equal(c.jaw, dog.GetFloat(hash.jawType));
			float[] now = { EmotionSystem.happyMeter, 0f, EmotionSystem.sadMeter, EmotionSystem.angryMeter };
			foreach (string z in c.zeroed.Split(' ')) Assert.Equal(0f, now[Array.IndexOf(new[] { "happy", "", "sad", "angry" }, z)]);
			// Facing away, the dog turns to the camera first and plays the Get state after the turn.
			Assert.Equal(facingAway ? new[] { "TurnTowards" } : new[] { get }, dog.triggerLog.Where(t => !t.StartsWith("Face")).ToArray());
			// Movement stays locked while the Get state plays; its exit gives movement back and starts idling.
			bool entered = false;
			for (int i = 0; i < 100 && !(entered && !dog.GetCurrentAnimatorStateInfo(0).IsName(get)); i++)
			{
				Run("wait 0.05");
				if (dog.GetCurrentAnimatorStateInfo(0).IsName(get)) { entered = true; Assert.False(input.dogMoveReady); Assert.True(move.hasEmotionChange); }
			}
			Assert.True(entered, get);
			Assert.Equal(c.mood, EmotionClass.currentEmotionType);
			Assert.True(input.dogMoveReady);
			Assert.False(move.hasEmotionChange);
			Assert.True(move.isIdling);
			Run("wait 0.5");
			Assert.Equal(c.e.sadEyes, dog.GetFloat(hash.faceSadEyes));
			Assert.Equal(c.e.happyMouth, dog.GetFloat(hash.faceHappyMouth));
			Assert.Equal(c.e.angryEyes, dog.GetFloat(hash.faceAngryEyes));
		}
	}
}
