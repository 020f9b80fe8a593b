// Stand-in for the dog's and the shelf's Animator Controllers: their states filled into the plain controller (Animation.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static partial class Scenes
{
	// One row a state: name|tag|length|flags|next|behaviours|events. The first row is the layer's default state.
	// A trigger or bool enters the state of its name (plain controller). A row of length 0 only leads on to its next
	// (a trigger whose target has another name); it comes before a state of the same name.
	// flags: loop; home (the state a finished state returns to, until another home is entered), home:State (set on
	// entering); over:Bool (returned to instead while the bool is true); while:Bool (a loop left for next when the bool
	// goes false); turn (turns by the TurnOnSpot float over its length), turn:N (degrees per second).
	// next: options "Bool>State" (taken when the bool is true) or "State", the first that holds wins; "~" is the home;
	// none: back to the default state at the end, as the plain controller does.
	// behaviours: E Excited, V VeryHappy, N Indifferent, T Tired, S Sad, W VerySad, A Angry, X VeryAngry, F Scared,
	// R Reactions, I Interactions, P PlayWithItems, O TurnOnSpot, U TurnTowards, H HopStop, B Shelf.
	// events: Function:Parameter@time, sent to the dog (DogSound.PlaySound, DogEffects.PlayParticle).
	static readonly string[] dogBase =
	{
		"Idle|Idle|1|loop|||",
		"Hopping|Hopping|1|loop|||",
		"TurnOnSpotTrigger|Turning|1|turn||O|",
		"TurnTowards|Turning|1|turn||U|",
		// Moods
		"GetExcited|Emotion|2|home:ExcitedIdle|ExcitedIdle|E|PlaySound:RandomBark@0.4",
		"ExcitedIdle|Idle|1|loop home||E|",
		"GetVeryHappy|Emotion|2|home:VeryHappyIdle|VeryHappyIdle|V|PlaySound:RandomLaugh@0.4",
		"VeryHappyIdle|Idle|1|loop home||V|",
		"GetIndifferent|Emotion|2|home:IndifferentIdle|IndifferentIdle|N|PlaySound:RandomBreathe@0.4",
		"IndifferentIdle|Idle|1|loop home||N|",
		"GetTired|Emotion|2.5|home:TiredIdle|TiredIdle|T|PlaySound:RandomBreathe@0.4",
		"TiredIdle|Idle|1|loop home||T|",
		"TiredSitDown|Tired|0||TiredSitDownStart||",
		"TiredSitDownStart|Tired|1.5||TiredSitDownIdle|T|",
		"TiredSitDownIdle|Tired|1|loop while:TiredSitting|TiredSitDownEnd|T|",
		"TiredSitDownEnd|Tired|1.5|||T|",
		"GetSad|Emotion|2|home:SadIdle|SadIdle|S|PlaySound:RandomWhine@0.4",
		"SadIdle|SadIdle|1|loop home||S|",
		"InteractComfortSad|Comfort|0||ComfortSad||",
		"ComfortSad|Comfort|3||~|S|PlaySound:RandomSatisfied@0.5",
		"GetVerySad|Emotion|2.5|home:VerySadIdle|VerySadIdle|W|PlaySound:RandomWhine@0.2 PlayParticle:DogTearsBursting@0.4",
		"VerySadIdle|Idle|1|loop home||W|",
		"VerySadLyingDown|VerySad|0||VerySadLyingDownStart||",
		"VerySadLyingDownStart|VerySad|2|home:VerySadLyingDownIdle|VerySadLyingDownIdle|W|",
		"VerySadLyingDownIdle|VerySadLyingDownIdle|1|loop home||W|",
		"InteractComfortVerySad|Comfort|0||ComfortVerySad||",
		"ComfortVerySad|Comfort|3||~|W|PlaySound:RandomSatisfied@0.5",
		"ReactionPokeVerySad|Poke|1.5||~|W|PlaySound:RandomWhine@0.2",
		"ReactionRefuseVerySad|Refuse|1.5||~|W|PlaySound:RandomWhine@0.2",
		"ReactionHitVerySad|Hit|1.2||~|W|",
		"GetAngry|Emotion|2|home:AngryIdle|AngryIdle|A|PlaySound:RandomBark@0.3",
		"AngryIdle|Idle|1|loop home||A|",
		"GetVeryAngry|Emotion|2|home:VeryAngryIdle|VeryAngryIdle|X|PlaySound:RandomBark@0.3",
		"VeryAngryIdle|Idle|1|loop home||X|",
		// Scared: the run away, then the scared idle for as long as IsScared holds
		"ScaredRun|ScaredRun|0.5|||H|PlaySound:RandomScared@0.1",
		"GetScared|GetScared|1.5||IsScared>ScaredIdle,ScaredEnd|F|PlaySound:RandomScared@0.1",
		"ScaredIdle|ScaredIdle|1|loop while:IsScared over:IsScared|ScaredEnd|F|",
		"ScaredEnd|ScaredEnd|1.5|||F|",
		"InteractComfortScared|Comfort|0||ScaredComfort||",
		"ScaredComfort|Comfort|3||~|F|PlaySound:RandomSatisfied@0.5",
		"ReactionPokeScared|Poke|1.5||~|F|PlaySound:RandomScared@0.2",
		"ReactionRefuseScared|Refuse|1.5||~|F|PlaySound:RandomWhine@0.2",
		"ReactionHitScared|Hit|1.2||~|F|",
		// Injured: a stumble, the turn to the camera the behaviour picks by bools, the injured loop while IsHurt
		"Stumble|Injured|0||GetInjured||",
		"GetInjured|Injured|2||InjuredTurn>InjuredTurnL,InjuredTurnRight>InjuredTurnR,IsHurt>InjuredLoop,InjuredEnd|V|PlaySound:DogFall@0.2 PlayParticle:DogFall@0.25",
		"InjuredTurnL|InjuredTurn|1.2|turn:-100|InjuredLoop|V|",
		"InjuredTurnR|InjuredTurn|1.2|turn:70|InjuredLoop|V|",
		"InjuredLoop|InjuredIdle|1|loop over:IsHurt||V|",
		"InjuredEnd|EndInjured|1.5|||V|",
		"InteractComfortInjured|Comfort|0||InjuredComfort||",
		"InjuredComfort|Comfort|3||InjuredEnd|V|PlaySound:RandomSatisfied@0.5",
		"InteractBandaid|EndInjured|0||InjuredBandaid||",
		"InjuredBandaid|EndInjured|2|||V|PlaySound:RandomSatisfied@0.5",
		"ReactionPokeInjured|Poke|1.5||~|V|PlaySound:RandomWhine@0.2",
		"ReactionRefuseInjured|Refuse|1.5||~|V|PlaySound:RandomWhine@0.2",
		"ReactionHitInjured|Hit|1.2||~|V|",
		// Reactions (CancelReaction leaves them)
		"ReactionBarkBig|Bark|1.5|||R|PlaySound:RandomBark@0.2",
		"ReactionBarkSmall|Bark|1|||R|PlaySound:RandomBark@0.2",
		"ReactionBarkSmallB|Bark|1|||R|PlaySound:RandomBark@0.2",
		"ReactionBarkTired|Bark|1.5|||R|PlaySound:RandomBark@0.3",
		"ReactionBarkVeryAngryA|Bark|1.5|||R|PlaySound:RandomBark@0.2",
		"ReactionBarkVeryAngryB|Bark|1.5|||R|PlaySound:RandomBark@0.2",
		"ReactionChasingTail|VeryHappy|3|||R|PlaySound:RandomLaugh@0.3",
		"ReactionVeryHappyA|VeryHappy|2.5|||R|PlaySound:RandomLaugh@0.3",
		"ReactionDeepBreath|DeepBreath|3|||R|PlaySound:RandomBreathe@0.3",
		"ReactionGiggleShort|Giggle|1.5|||R|PlaySound:RandomLaugh@0.2",
		"ReactionGiggleLong|Giggle|2.5|||R|PlaySound:RandomLaugh@0.2",
		"ReactionHitExcited|Hit|1.2|||R|",
		"ReactionHitIndifferent|Hit|1.2|||R|",
		"ReactionHitSad|Hit|1.2|||R|",
		"ReactionHitVeryAngry|Hit|1.2|||R|",
		"ReactionLaughLeft|Laugh|2|||R|PlaySound:RandomLaugh@0.2",
		"ReactionLaughRight|Laugh|2|||R|PlaySound:RandomLaugh@0.2",
		"ReactionLaughShortA|Laugh|1.5|||R|PlaySound:RandomLaugh@0.2",
		"ReactionLaughShortB|Laugh|1.5|||R|PlaySound:RandomLaugh@0.2",
		"ReactionPokeExcited|Poke|1.5|||R|PlaySound:RandomExclamation@0.2",
		"ReactionPokeIndifferent|Poke|1.5|||R|PlaySound:RandomExclamation@0.2",
		"ReactionPokeSad|Poke|1.5|||R|PlaySound:RandomWhine@0.2",
		"ReactionPokeAngry|Poke|1.5|||R|PlaySound:RandomBark@0.2",
		"ReactionPokeVeryAngry|Poke|1.5|||R|PlaySound:RandomBark@0.2",
		"ReactionPokeTired|Poke|1.5|||R|PlaySound:RandomBreathe@0.2",
		// The radio dance loops for as long as the radio plays: ReactionRadioStop cancels it.
		"ReactionRadioA|Radio|4|loop||R|",
		"ReactionRadioB|Radio|4|loop||R|",
		"ReactionReadyA|Ready|1.5|||R|PlaySound:RandomExclamation@0.2",
		"ReactionReadyB|Ready|1.5|||R|PlaySound:RandomExclamation@0.2",
		"ReactionReadyBark|Ready|1.5|||R|PlaySound:RandomBark@0.2",
		"ReactionRefuse|Refuse|1.5|||R|PlaySound:RandomExclamation@0.2",
		"ReactionRefuseIndifferent|Refuse|1.5|||R|PlaySound:RandomBreathe@0.2",
		"ReactionRefuseSad|Refuse|1.5|||R|PlaySound:RandomWhine@0.2",
		"ReactionRefuseAngry|Refuse|1.5|||R|PlaySound:RandomBark@0.2",
		"ReactionRefuseVeryAngry|Refuse|1.5|||R|PlaySound:RandomBark@0.2",
		"ReactionShakeOffWater|ShakeOffWater|2|||R|PlayParticle:DogShakeOffWater@0.3",
		"ReactionSneeze|Sneeze|1.5|||R|PlaySound:RandomExclamation@0.3",
		"ReactionSurprisedA|Surprised|1.5|||R|PlaySound:RandomSurprised@0.1",
		"ReactionSurprisedB|Surprised|1.5|||R|PlaySound:RandomSurprised@0.1",
		"ReactionYawningBig|Yawning|2.5|||R|PlaySound:RandomBreathe@0.3",
		"ReactionYawningShake|Yawning|2.5|||R|PlaySound:RandomBreathe@0.3",
		"ReactionYawningSmall|Yawning|1.5|||R|PlaySound:RandomBreathe@0.3",
		// Interactions
		"InteractFeather|Feather|0||FeatherLoop||",
		"FeatherLoop|Feather|2.5|||I|PlaySound:RandomLaugh@0.3",
		"InteractHairdryer|Hairdryer|0||HairdryerStart||",
		"HairdryerStart|Hairdryer|1||HairdryerLoop|I|",
		"HairdryerLoop|Hairdryer|3||IsWet>HairdryerThanks,HairdryerEnd|I|",
		"HairdryerThanks|Hairdryer|1.5|||I|PlaySound:RandomSatisfied@0.3",
		"HairdryerEnd|Hairdryer|1|||I|",
		"InteractTickle|Tickle|0||TickledStart||",
		"TickledStart|Tickle|1||Interacting>TickledReaction,TickledEnd|I|",
		"TickledReaction|Tickle|1.5||TickledEnd|I|PlaySound:RandomLaugh@0.2",
		"TickledEnd|Tickle|1|||I|",
		"InteractTowel|Towel|0||TowelStart||",
		"TowelStart|Towel|1.5||Interacting>TowelThanks,TowelEnd|I|",
		"TowelThanks|Towel|1.5|||I|PlaySound:RandomSatisfied@0.3",
		"TowelEnd|Towel|1|||I|",
		// Play with items and room objects
		"PlayBedStart|Bed|3||PlayBedSleeping|P|",
		"PlayBedSleeping|Bed|8||PlayBedEnd|P|",
		"PlayBedEnd|Bed|3|||P|PlaySound:RandomBreathe@0.3",
		"PlayCushion|Play|3|||P|PlaySound:RandomLaugh@0.6",
		"PlayDrinkWater|Play|3|||P|PlayParticle:DogDrinkWater@0.4",
		"PlayEatInAir|Eat|2|||P|PlaySound:RandomChewing@0.4 PlayParticle:Chewing@0.45",
		"PlayEatOnFloorA|Eat|3|||P|PlaySound:RandomChewing@0.3 PlayParticle:Chewing@0.35",
		"PlayEatOnFloorB|Eat|3|||P|PlaySound:RandomChewing@0.3 PlayParticle:Chewing@0.35",
		"PlayFootball|Play|0||PlayFootballStart||",
		"PlayFootballStart|Play|0.5||PlayFootball|P|",
		"PlayFootball|Play|1.5||PlayFootballEnd|P|",
		"PlayFootballEnd|Play|1|||P|PlaySound:RandomBark@0.3",
		"PlayFootballHead|Play|0||PlayFootballHeadStart||",
		"PlayFootballHeadStart|Play|0.5||PlayFootballHead|P|",
		"PlayFootballHead|Play|1||PlayFootballHeadEnd|P|",
		"PlayFootballHeadEnd|Play|1|||P|PlaySound:RandomBark@0.3",
		"PlayFootballTrash|Play|3|||P|PlaySound:RandomChewing@0.3 PlayParticle:FootballChew@0.3",
		"PlayHelmet|Play|2|||P|PlayParticle:DogHelmet@0.5",
		"PlayPillow|Play|3|||P|",
		"PlayPillowTrash|Play|3|||P|PlaySound:RandomChewing@0.3 PlayParticle:PillowChew@0.3",
		"PlayPropeller|Play|0||PlayPropellerStart||",
		"PlayPropellerStart|Play|1.5||PlayPropellerLoop|P|",
		"PlayPropellerLoop|Play|1|loop while:PlayPropellerIsOn||P|",
		"PlayReturnStickA|ReturnStick|2|||P|",
		"PlayReturnStickB|ReturnStick|2|||P|",
		"PlaySqueakyToyTrash|Play|3|||P|PlaySound:RandomChewing@0.2",
		"PlayStick|Play|0||PlayStickStart||",
		"PlayStickStart|Play|1.5|||P|",
		"PlayWindowJumpOut|Play|1.5||PlayWindowOutside|P|PlaySound:RandomBark@0.2",
		"PlayWindowOutside|Play|1|loop||P|",
		"PlayWindowJumpIn|Play|1.5|||P|",
	};

	// The blink layer: the blink triggers of DogAnimation.Blink. (Layers 1-8 only get weights from the code.)
	static readonly string[] dogBlink =
	{
		"EyesOpen|Idle|1|loop|||",
		"FaceBlinkNeutral|Blink|0.2||||", "FaceBlinkVeryHappy|Blink|0.2||||", "FaceBlinkTired|Blink|0.3||||",
		"FaceBlinkSad|Blink|0.3||||", "FaceBlinkVerySad|Blink|0.3||||", "FaceBlinkAngry|Blink|0.2||||",
		"FaceBlinkVeryAngry|Blink|0.2||||", "FaceBlinkScared|Blink|0.15||||",
	};

	static readonly string[] shelfStates =
	{
		"ShelfIsUp|Idle|1|loop home|||",
		"ShelfGoDown|ShelfMoving|1.5||ShelfIsDown|B|",
		"ShelfIsDown|Idle|1|loop home|||",
		"ShelfGoUp|ShelfMoving|1.5||ShelfIsUp|B|",
		"ShelfHint|Hint|1.5||||",
	};

	static void DogController(Animator dog)
	{
		var behaviours = new Dictionary<char, StateMachineBehaviour>
		{
			['E'] = new ExcitedBehaviour(), ['V'] = new VeryHappyBehaviour(), ['N'] = new IndifferentBehaviour(),
			['T'] = new TiredBehaviour(), ['S'] = new SadBehaviour(), ['W'] = new VerySadBehaviour(), ['A'] = new AngryBehaviour(),
			['X'] = new VeryAngryBehaviour(), ['F'] = new ScaredBehaviour(), ['R'] = new ReactionsBehaviour(),
			['I'] = new InteractionsBehaviour(), ['P'] = new PlayWithItemsBehaviour(), ['O'] = new TurnOnSpotBehaviour(),
			['U'] = new TurnTowardsBehaviour(), ['H'] = new HopStopBehaviour(),
		};
		StateLayer(dog, 0, dogBase, behaviours, "CancelReaction");
		StateLayer(dog, 9, dogBlink, behaviours, null);
	}

	static void ShelfController(Animator shelf)
	{
		StateLayer(shelf, 0, shelfStates, new Dictionary<char, StateMachineBehaviour> { ['B'] = new ShelfBehaviour() }, null);
		shelf.AddBehaviour(new ShelfLift { down = shelf.transform.position, planes = shelf.GetComponent<ShelfSystem>().shelfPlanesGroup.GetComponent<SpringJoint>() });
		shelf.SetFloat("ShelfPosition", 1f); // the parameter's default: the shelf starts up
	}

	/// <summary>The shelf's clips: the shelf hangs raised by ShelfPosition (1: up, its items above the ceiling, out of reach);
	/// ShelfGoDown and ShelfGoUp carry it down and up by the time ShelfBehaviour sets the float. The planes' spring anchor goes along.</summary>
	sealed class ShelfLift : StateMachineBehaviour
	{
		public Vector3 down;
		public SpringJoint planes;
		float from;
		const float Rise = 3f;

		public override void OnStateEnter(Animator a, AnimatorStateInfo info, int layer) { from = (a.transform.position.y - down.y) / Rise; }

		public override void OnStateUpdate(Animator a, AnimatorStateInfo info, int layer)
		{
			float p = a.GetFloat("ShelfPosition");
			if (info.IsTag("ShelfMoving")) p = Mathf.Lerp(from, info.IsName("ShelfGoUp") ? 1f : 0f, info.normalizedTime / 0.7f);
			Vector3 at = down + Vector3.up * (p * Rise);
			planes.connectedAnchor += at - a.transform.position;
			a.transform.position = at;
		}
	}

	/// <summary>Adds a layer's rows (see dogBase): each state gets its behaviours, then a Flow, then its events.</summary>
	static void StateLayer(Animator animator, int layer, string[] rows, Dictionary<char, StateMachineBehaviour> behaviours, string cancel)
	{
		var shared = new StateFlows { cancel = cancel };
		foreach (string row in rows)
		{
			string[] c = row.Split('|');
			float length = float.Parse(c[2], CultureInfo.InvariantCulture);
			AnimatorState s = animator.AddState(c[0], c[1], length, layer);
			shared.first ??= s;
			var flow = new Flow { shared = shared, state = s, next = c[4].Split(',', StringSplitOptions.RemoveEmptyEntries), passOn = length == 0f };
			if (flow.passOn) shared.passOns.Add(s);
			foreach (string flag in c[3].Split(' ', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] kv = flag.Split(':');
				if (kv[0] == "loop") s.loop = true;
				else if (kv[0] == "home") flow.home = kv.Length > 1 ? kv[1] : s.name;
				else if (kv[0] == "over") shared.overs.Add(kv[1] + ">" + s.name);
				else if (kv[0] == "while") flow.whileBool = kv[1];
				else if (kv[0] == "turn" && kv.Length > 1) s.turn = float.Parse(kv[1], CultureInfo.InvariantCulture);
				else if (kv[0] == "turn") flow.turnByFloat = true;
			}
			foreach (char k in c[5]) s.behaviours.Add(behaviours[k]);
			flow.cancellable = c[5].Contains('R');
			s.behaviours.Add(flow);
			foreach (string e in c[6].Split(' ', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] at = e.Split('@'), fn = at[0].Split(':');
				bool sound = fn[0] == "PlaySound";
				s.events.Add(new AnimationEvent { functionName = fn[0], stringParameter = fn[1], time = float.Parse(at[1], CultureInfo.InvariantCulture), floatParameter = sound ? 0.1f : 0f, intParameter = sound ? 1 : 0 });
			}
		}
	}

	/// <summary>What the Flows of one layer share: the default state, the home a finished state returns to, the
	/// over-homes ("Bool>State") and the pass-on rows.</summary>
	class StateFlows
	{
		public AnimatorState first;
		public string home, cancel;
		public readonly List<string> overs = new List<string>();
		public readonly List<AnimatorState> passOns = new List<AnimatorState>();

		public string Home(Animator a)
		{
			foreach (string o in overs)
				if (a.GetBool(o.Substring(0, o.IndexOf('>')))) return o.Substring(o.IndexOf('>') + 1);
			return home ?? first.name;
		}

		/// <summary>Plays a state by name; a pass-on row of the same name is hidden meanwhile, so that Play finds the state itself.</summary>
		public void Go(Animator a, string name, int layer)
		{
			List<AnimatorState> hidden = passOns.FindAll(s => s.name == name);
			foreach (AnimatorState s in hidden) s.name = "";
			try { a.Play(name, layer); }
			finally { foreach (AnimatorState s in hidden) s.name = name; }
		}

		/// <summary>Leaves a state as the plain controller does at a state's end: to the default state (the animator
		/// tells the state's behaviours of the state machine's exit).</summary>
		public void Leave(Animator a, int layer) => Go(a, first.name, layer);
	}

	/// <summary>Host: a state's transitions that the plain controller has no rule for, played with Animator.Play: the
	/// state that follows at its end (by bools), a loop left when its bool goes false, a trigger leading on to a state of
	/// another name, the default state handing over to the home, CancelReaction leaving a reaction, and a turn by the
	/// TurnOnSpot float. It is the last behaviour of its state, so the others have had their callbacks first.</summary>
	class Flow : StateMachineBehaviour
	{
		public StateFlows shared;
		public AnimatorState state;
		public string[] next;
		public string home, whileBool;
		public bool passOn, turnByFloat, cancellable;

		public override void OnStateEnter(Animator a, AnimatorStateInfo info, int layer)
		{
			if (home != null) shared.home = home;
			if (turnByFloat) state.turn = a.GetFloat("TurnOnSpot") / state.length;
			if (passOn) Next(a, layer);
			else if (state == shared.first && shared.Home(a) != state.name) shared.Go(a, shared.Home(a), layer);
		}

		// OnStateMove is a state's last callback in a frame.
		public override void OnStateMove(Animator a, AnimatorStateInfo info, int layer)
		{
			if (shared.cancel != null && a.GetBool(shared.cancel))
			{
				a.ResetTrigger(shared.cancel);
				if (cancellable) { shared.Leave(a, layer); return; }
			}
			if (whileBool != null ? !a.GetBool(whileBool) : !state.loop && next.Length > 0 && info.normalizedTime >= 1f) Next(a, layer);
		}

		void Next(Animator a, int layer)
		{
			foreach (string option in next)
			{
				int k = option.IndexOf('>');
				if (k >= 0 && !a.GetBool(option.Substring(0, k))) continue;
				string target = option.Substring(k + 1);
				shared.Go(a, target == "~" ? shared.Home(a) : target, layer);
				return;
			}
			shared.Leave(a, layer);
		}
	}
}
