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

	/// <summary>The room as a fresh app start has it: the emotions' static blink values are still unset when the
	/// dog's first blink is timed (an earlier test's room would leave its own).</summary>
	static void FreshRoom()
	{
		EmotionClass.blinkRateMin = EmotionClass.blinkRateMax = 0f;
		EmotionClass.blinkTrigger = 0;
		Room();
	}

	[Fact]
	public void MetersPickTheMoodInOrderAndEachChangeSetsFaceBlinkJawAndPlaysItsGetState()
	{
		FreshRoom();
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

	[Fact]
	public void NearItemsJoinTheLookListTheDogCyclesThemAndARemovedItemLeavesIt()
	{
		FreshRoom();
		DogLookAt look = Only<DogLookAt>();
		LookAtSystem scene = Only<LookAtSystem>();
		Mood(0.3f, 0f, 0f, 0f);
		// Items that landed in the room announce themselves to the LookAtSystem (ItemClass.FromShelf).
		Transform[] items = new[] { "Football(Clone)", "Cushion(Clone)", "Stick(Clone)" }.Select(n => GameObject.Find(n).transform).ToArray();
		items[0].position = new Vector3(-1f, 0.1f, -2.5f);
		items[1].position = new Vector3(1f, 0.1f, -2.5f);
		items[2].position = new Vector3(0f, 0.1f, 1.8f);
		foreach (Transform t in items) scene.AddToLookAtList(t);
		Run("wait 1.1");
		Assert.Contains(items[0], look.lookAtList);
		Assert.Contains(items[1], look.lookAtList);
		Assert.DoesNotContain(items[2], look.lookAtList);
		Assert.Same(look.dogLooking, look.lookAtList[0]);
		// The dog cycles its list every 4-5 s; index 0 is where it looks between items: the camera or forward.
		var seen = new List<(float time, Transform target)>();
		for (int i = 0; i < 240; i++)
		{
			Run("wait 0.05");
			if (seen.Count == 0 || seen[seen.Count - 1].target != look.newLookAtTarget) seen.Add((Time.time, look.newLookAtTarget));
		}
		Assert.Contains(seen, s => s.target == items[0]);
		Assert.Contains(seen, s => s.target == items[1]);
		Assert.InRange(seen.First(s => s.target == items[1]).time - seen.First(s => s.target == items[0]).time, 3.95f, 5.05f);
		Assert.True(Vector3.Distance(look.dogLooking.position, look.lookInCamera.position) < 0.01f || Vector3.Distance(look.dogLooking.position, look.lookForward.position) < 0.01f);
		Assert.True(Vector3.Distance(look.lookAtTarget.position, look.newLookAtTarget.position) < 0.5f);

		// An item that leaves the room (DestroyItem) leaves both lists, also while the dog looks at the list's last entry.
		ItemClass Earlier() { return look.lookCount == look.lookAtList.Count - 1 ? look.lookAtList.Take(look.lookCount).Select(t => t.GetComponent<ItemClass>()).FirstOrDefault(c => c != null) : null; }
		for (int i = 0; i < 400 && Earlier() == null; i++)
		{
			Transform d = Dog.transform;
			items[0].position = d.position + d.forward * 1.5f - d.right * 0.8f + Vector3.up * 0.1f;
			items[1].position = d.position + d.forward * 1.5f + d.right * 0.8f + Vector3.up * 0.1f;
			Run("wait 0.05");
		}
		ItemClass gone = Earlier();
		Assert.NotNull(gone);
		gone.DestroyItem();
		// The next cycle step, as an idle routine starts it again once the dog stands in the centre.
		DogEmotionalState state = Dog.GetComponent<DogEmotionalState>();
		state.StopCycleLookAt();
		state.StartCycleLookAt();
		Run("wait 0.5");
		Assert.Empty(Engine.Exceptions);
		Assert.DoesNotContain(look.lookAtList, t => ReferenceEquals(t, gone.transform));
		Assert.DoesNotContain(scene.SceneLookAtList, t => ReferenceEquals(t, gone.transform));
		Assert.Same(look.lookAtList[look.lookCount], look.newLookAtTarget);
	}

	[Fact]
	public void SadAngryInjuredAndWetDogsShowTheirEffects()
	{
		FreshRoom();
		DogEffects fx = Only<DogEffects>();
		Animator dog = Dog.GetComponent<Animator>();
		float Rage() { return fx.dogMaterials.Max(m => m.GetFloat("_Rage")); }
		float Glow(float seconds)
		{
			float max = 0f;
			for (int i = 0; i < seconds / 0.05f; i++) { Run("wait 0.05"); max = Math.Max(max, fx.dogMaterials.Max(m => m.GetColor("_EmissionColor").r)); }
			return max;
		}
		// Sad: tears once GetSad ends, and the sad hint glow flashes every 5-7 s.
		Meters(1f, 0f, 1.2f, 0f);
		Run("wait 2.5");
		Assert.True(fx.dogTearsFallingLeft.isPlaying && fx.dogTearsFallingRight.isPlaying);
		Assert.True(fx.isHinting);
		Assert.InRange(Glow(8f), 0.1f, 0.5f);
		// Very sad: the tears burst from GetVerySad's event.
		Meters(1f, 0f, 1.8f, 0f);
		Run("wait 3.5");
		Assert.True(Logged("particles: dogTearsBurstingLeft play") && Logged("particles: dogTearsBurstingRight play"));
		// Angry: no tears, _Rage rises towards 0.4; calmed early, it cools down to 0.
		Meters(1f, 0f, 0f, 1.2f);
		Assert.False(fx.dogTearsFallingLeft.isPlaying);
		Run("wait 1");
		Assert.InRange(Rage(), 0.01f, 0.39f);
		Meters(0.3f, 0f, 0f, 0f);
		Run("wait 6");
		Assert.Equal(0f, Rage());
		Assert.False(fx.isHinting);
		Assert.Equal(Color.black, fx.dogMaterials[0].GetColor("_EmissionColor"));
		// Very angry: _Rage pulses between 0.4 and 0.6, and cools down once the dog calms.
		Meters(1f, 0f, 0f, 1.8f);
		Run("wait 6");
		float low = 1f, high = 0f;
		for (int i = 0; i < 40; i++) { Run("wait 0.05"); low = Math.Min(low, Rage()); high = Math.Max(high, Rage()); }
		Assert.InRange(low, 0.35f, 0.5f);
		Assert.InRange(high, 0.5f, 0.6f);
		Meters(0.3f, 0f, 0f, 0f);
		Run("wait 6");
		Assert.Equal(0f, Rage());
		// Injured: bumps on the head and the injured hint glow.
		dog.Play("GetInjured");
		Run("wait 2.5");
		Assert.True(fx.bumpA || fx.bumpB || fx.bumpC);
		Assert.True(fx.dogBumpA.activeSelf || fx.dogBumpB.activeSelf || fx.dogBumpC.activeSelf);
		Assert.InRange(Glow(8f), 0.1f, 0.5f);
		// Wet: gloss, drips and the IsWet bool.
		fx.ToggleWetParticle(true);
		Assert.True(dog.GetBool("IsWet") && Only<DogMovement>().isWet && fx.dogWetBackParticle.isPlaying);
		Assert.Equal(fx.dogGlossWet, fx.dogMaterials[2].GetFloat("_Gloss"));
		// The particles the animation events name.
		foreach (var (name, particle) in new[] { ("DogDrinkWater", fx.dogDrinkWaterParticle), ("DogFall", fx.dogFallParticle), ("DogShakeOffWater", fx.dogShakeOffWaterParticle),
			("Chewing", fx.sausageLeftParticle), ("FootLeftFront", fx.dogLeftFrontFoot), ("FootRightRear", fx.dogRightRearFoot), ("FootballChew", fx.footballChewParticle), ("PillowChew", fx.pillowChewParticle) })
		{
			particle.Stop();
			Dog.SendMessage("PlayParticle", name);
			Assert.True(particle.isPlaying, name);
		}
	}

	[Fact]
	public void TheMoodsBlinkTriggerFiresOncePerIntervalBetweenItsBlinkRates()
	{
		FreshRoom();
		Animator dog = Dog.GetComponent<Animator>();
		var blinks = new List<(float time, string trigger)>();
		void Watch(float seconds)
		{
			for (int i = 0; i < seconds / 0.05f; i++)
			{
				int before = dog.triggerLog.Count;
				Run("wait 0.05");
				blinks.AddRange(dog.triggerLog.Skip(before).Where(t => t.StartsWith("FaceBlink")).Select(t => (Time.time, t)));
			}
		}
		Watch(16f);
		Meters(1f, 0f, 1.2f, 0f);
		Watch(16f);
		// Blink rates 2 to 5 s in the room.
		for (int i = 1; i < blinks.Count; i++) Assert.InRange(blinks[i].time - blinks[i - 1].time, 1.95f, 5.1f);
		Assert.True(blinks.Count >= 6);
		Assert.Contains(blinks, b => b.trigger == "FaceBlinkNeutral" && b.time < 16f);
		Assert.True(blinks.Where(b => b.time > 22f).All(b => b.trigger == "FaceBlinkSad"));
	}

	[Fact]
	public void AnimationEventsPlayTheDogsSoundsAndThrownItemsItsHitSounds()
	{
		FreshRoom();
		DogSound sound = Only<DogSound>();
		AudioSource audio = sound.dogAudio;
		// A soft item thrown at the excited dog gives hit sound 2.
		Run("tap ShelfToggle", "wait 3", "drag Football(Clone) 0 0.5 -1 0.1", "wait 1");
		Assert.True(Logged("dogAudio plays dogHit02"));
		Assert.False(Logged("dogAudio plays dogHit01") || Logged("dogAudio plays dogHit03"));
		foreach (var (name, clips) in new[] { ("RandomBark", "dogBark"), ("RandomBreathe", "dogBreathe"), ("RandomChewing", "dogChewing"), ("RandomExclamation", "dogExclamation"),
			("RandomLaugh", "dogLaugh"), ("RandomSatisfied", "dogSatisfied"), ("RandomScared", "dogScared"), ("RandomSurprised", "dogSurprised"), ("RandomWee", "dogWee"), ("RandomWhine", "dogWhine") })
		{
			var picked = new HashSet<string>();
			for (int i = 0; i < 12; i++)
			{
				audio.Stop();
				Dog.SendMessage("PlaySound", new AnimationEvent { stringParameter = name, floatParameter = 0.2f, intParameter = 1 });
				Assert.True(audio.isPlaying, name);
				Assert.StartsWith(clips, audio.clip.name);
				Assert.InRange(audio.pitch, 0.8f, 1.2f);
				picked.Add(audio.clip.name);
			}
			Assert.True(picked.Count >= 2, name);
		}
		Dog.SendMessage("PlaySound", new AnimationEvent { stringParameter = "DogFall" });
		Assert.Equal(sound.dogFall01, audio.clip);
		Assert.Equal(0.8f, audio.pitch);
		// The event's own clip wins over its string; its int sets the odds (4: one in three).
		AudioClip own = AudioClip.Create("EventClip", 1f);
		int played = 0;
		for (int i = 0; i < 60; i++)
		{
			audio.Stop();
			Dog.SendMessage("PlaySound", new AnimationEvent { stringParameter = "RandomBark", objectReferenceParameter = own, floatParameter = 0.1f, intParameter = 4 });
			if (audio.isPlaying) { played++; Assert.Same(own, audio.clip); }
		}
		Assert.InRange(played, 10, 32);
		// The Get state's event barks.
		audio.Stop();
		Meters(1f, 0f, 0f, 1.2f);
		Run("wait 1.5");
		Assert.StartsWith("dogBark", audio.clip.name);
	}

	[Fact]
	public void EachMoodIdlesItsOwnWay()
	{
		FreshRoom();
		Animator dog = Dog.GetComponent<Animator>();
		DogEmotionalState state = Only<DogEmotionalState>();
		DogMovement move = Only<DogMovement>();
		DogLookAt look = Only<DogLookAt>();
		state.angryIdleTime = state.sadIdleTime = 4f;
		state.thirstyIdleTime = 8f;
		// Excited: three routine steps, then the happy meter drops by 0.5.
		Run("wait 11");
		Assert.Equal(1f, EmotionSystem.happyMeter);
		Run("wait 2.5");
		Assert.Equal(0.5f, EmotionSystem.happyMeter);
		// Indifferent: dances while the radio is on.
		Run("tap Radio");
		Mood(0.3f, 0f, 0f, 0f);
		dog.triggerLog.Clear();
		Run("wait 5");
		Assert.Contains(dog.triggerLog, t => t.StartsWith("ReactionRadio"));
		Run("tap Radio", "wait 1");
		// Tired: walks to the centre, yawns or sits down.
		Meters(0f, 1.8f, 0f, 0f);
		dog.triggerLog.Clear();
		Run("wait 15");
		Assert.Contains(dog.triggerLog, t => t.StartsWith("ReactionYawning") || t == "TiredSitDown");
		// Angry and very angry calm down to indifferent after angryIdleTime.
		foreach (float angry in new[] { 1.2f, 1.8f })
		{
			Mood(0f, 0f, 0f, angry);
			Assert.NotEqual(EmotionClass.emotion.indifferent, EmotionClass.currentEmotionType);
			for (int i = 0; i < 40 && EmotionClass.currentEmotionType != EmotionClass.emotion.indifferent; i++) Run("wait 0.5");
			Assert.Equal(EmotionClass.emotion.indifferent, EmotionClass.currentEmotionType);
		}
		// Thirsty after eating: looks at the tap, asks for water, and turns sad without any.
		Run("wait 3");
		for (int i = 0; i < move.thirstyLimit; i++) move.EatCount();
		Run("wait 4.5");
		Assert.True(state.thirstyIdle);
		Assert.Same(state.waterTapLookAt, look.newLookAtTarget);
		Run("wait 8");
		Assert.Equal(EmotionClass.emotion.sad, EmotionClass.currentEmotionType);
		// Sad turns very sad after sadIdleTime; very sad walks to its place and lies down.
		for (int i = 0; i < 40 && EmotionClass.currentEmotionType != EmotionClass.emotion.verySad; i++) Run("wait 0.5");
		Assert.Equal(EmotionClass.emotion.verySad, EmotionClass.currentEmotionType);
		for (int i = 0; i < 40 && !dog.triggerLog.Contains("VerySadLyingDown"); i++) Run("wait 0.5");
		Assert.Contains("VerySadLyingDown", dog.triggerLog);
		Assert.True(Vector3.Distance(Dog.transform.position, state.verySadPosition.position) < 1f || move.CheckCenterOfRoom(1.5f));
	}
}
