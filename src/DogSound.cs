/*
 * Plays every dog sound through one shared AudioSource, so each new sound replaces the one
 * playing. PlaySound takes an animation event: an AudioClip in its object slot is played directly,
 * otherwise its string names a group of clips and one is picked at random. Except for DogFall, the
 * event's int sets how seldom the sound plays and its float sets the pitch jitter around 1.
 * PlayHitSound and PlayScary are plain calls. Each of the three entry points sets the volume
 * itself, because DogFall and PlayScary leave it scaled.
 */
using UnityEngine;

public class DogSound : MonoBehaviour
{
    /// <summary>
    /// Base volume for all sounds; DogFall scales it to 0.75 times and PlayScary to 1.5 times, for
    /// that sound only.
    /// </summary>
    public float dogVolume;

    /// <summary>
    /// Not fetched by this code, so it has to be assigned before Start writes its volume.
    /// </summary>
    public AudioSource dogAudio;

    // Hit sounds
    public AudioClip dogHit01;
    public AudioClip dogHit02;
    public AudioClip dogHit03;

    // Breathing sounds
    public AudioClip dogBreathe01;
    /// <summary>
    /// The random cases pick with Random.Range(1, 4) for three-clip groups and Random.Range(1, 3)
    /// for two-clip groups, so adding a clip to a group means widening its range and extending its
    /// if chain.
    /// </summary>
    public AudioClip dogBreathe02;
    public AudioClip dogBreathe03;

    // Barking sounds
    public AudioClip dogBark01;
    public AudioClip dogBark02;
    public AudioClip dogBark03;

    // Chewing sounds
    public AudioClip dogChewing01;
    public AudioClip dogChewing02;

    // Fall sounds
    public AudioClip dogFall01;

    // Exclamation sounds
    public AudioClip dogExclamation01;
    public AudioClip dogExclamation02;
    public AudioClip dogExclamation03;

    // Laugh sounds
    public AudioClip dogLaugh01;
    public AudioClip dogLaugh02;
    public AudioClip dogLaugh03;

    // Satisfied sounds
    public AudioClip dogSatisfied01;
    public AudioClip dogSatisfied02;

    // Scared sounds
    public AudioClip dogScared01;
    public AudioClip dogScared02;
    public AudioClip dogScared03;

    // Surprised sounds
    public AudioClip dogSurprised01;
    public AudioClip dogSurprised02;
    /// <summary>
    /// PlayScary also plays this clip, at one and a half times dogVolume and outside the random
    /// pick.
    /// </summary>
    public AudioClip dogSurprised03;

    // Wee sounds
    public AudioClip dogWee01;
    public AudioClip dogWee02;

    // Whine sounds
    public AudioClip dogWhine01;
    public AudioClip dogWhine02;
    public AudioClip dogWhine03;
    
    private void Start()
    {
        // Applied once here; PlaySound, PlayHitSound and PlayScary each set the volume again
        // before playing.
        dogAudio.volume = dogVolume;
    }

    /// <summary>
    /// Takes an animation event and reads four of its parameters; the string matters only when the
    /// object slot holds no AudioClip.
    /// </summary>
    public void PlaySound(AnimationEvent animationEvent)
    {
        // Dog sound string parameter and float parameter, and audio clip from animation events
        string dogSoundString = animationEvent.stringParameter;
        float dogSoundFloat = animationEvent.floatParameter;
        int dogSoundInt = animationEvent.intParameter;
        // The as cast gives null both for an empty slot and for an object that is not an
        // AudioClip, and either way the string switch decides.
        AudioClip dogSoundAudioClip = animationEvent.objectReferenceParameter as AudioClip;

        // Reset on every call, since DogFall and PlayScary leave the shared source at a scaled
        // volume.
        dogAudio.volume = dogVolume;

        // Play sound from animation event
        if (dogSoundAudioClip != null)
        {
            // A positive int turns on a chance roll: the clip plays only when Random.Range(1, int)
            // returns 1. An int of 4 draws 1 to 3, one chance in three; 1 and 2 always play,
            // because the range then holds only 1.
            if (dogSoundInt > 0)
            {
                int randomSound = Random.Range(1, dogSoundInt);
                if (randomSound == 1)
                {
                    dogAudio.Stop();
                    dogAudio.clip = dogSoundAudioClip;
                    // Pitch goes back to 1 before the jitter so offsets don't pile up over calls;
                    // a float of 0.1 gives 0.9 to 1.1.
                    dogAudio.pitch = 1;
                    dogAudio.pitch += Random.Range(-dogSoundFloat, dogSoundFloat);
                    dogAudio.Play();
                }
            }
            else
            {
                // Zero or a negative int skips the roll, and the clip always plays.
                dogAudio.Stop();
                dogAudio.clip = dogSoundAudioClip;
                dogAudio.pitch = 1;
                dogAudio.pitch += Random.Range(-dogSoundFloat, dogSoundFloat);
                dogAudio.Play();
            }
        }
        else
            // Play random sound
            switch (dogSoundString)
            {
                // Bark
                case "RandomBark":

                    // The string cases roll the same way; an int of 5 draws 1 to 4, so a bark
                    // sounds on about one call in four, and an int of 1 or 2 makes every call
                    // play.
                    int randomBarkSeed = Random.Range(1, dogSoundInt);
                    if (randomBarkSeed == 1)
                    {
                        dogAudio.Stop();

                        // Random.Range(1, 4) returns 1, 2 or 3, one bark each at even odds; the
                        // else takes 3.
                        int pickBark = Random.Range(1, 4);
                        if (pickBark == 1)
                        {
                            dogAudio.clip = dogBark01;
                        }
                        else if (pickBark == 2)
                        {
                            dogAudio.clip = dogBark02;
                        }
                        else
                        {
                            dogAudio.clip = dogBark03;
                        }

                        dogAudio.pitch = 1;
                        dogAudio.pitch += Random.Range(-dogSoundFloat, dogSoundFloat);
                        dogAudio.Play();
                    }
                    break;

                // Breathe
                case "RandomBreathe":

                    // With an int of 11 the draw runs 1 to 10, so breathing plays on about one
                    // call in ten.
                    int randomBreatheSeed = Random.Range(1, dogSoundInt);
                    if (randomBreatheSeed == 1)
                    {
                        dogAudio.Stop();

                        // Same three-way pick as the barks, over the breathing clips.
                        int pickBreathe = Random.Range(1, 4);
                        if (pickBreathe == 1)
                        {
                            dogAudio.clip = dogBreathe01;
                        }
                        else if (pickBreathe == 2)
                        {
                            dogAudio.clip = dogBreathe02;
                        }
                        else
                        {
                            dogAudio.clip = dogBreathe03;
                        }

                        dogAudio.pitch = 1;
                        dogAudio.pitch += Random.Range(-dogSoundFloat, dogSoundFloat);
                        dogAudio.Play();
                    }
                    break;

                // Chewing
                case "RandomChewing":

                    int randomChewingSeed = Random.Range(1, dogSoundInt);
                    if (randomChewingSeed == 1)
                    {
                        dogAudio.Stop();

                        // Two chewing clips, so the pick is Random.Range(1, 3): 1 or 2 with even
                        // odds.
                        int pickChewing = Random.Range(1, 3);
                        if (pickChewing == 1)
                        {
                            dogAudio.clip = dogChewing01;
                        }
                        else
                        {
                            dogAudio.clip = dogChewing02;
                        }

                        dogAudio.pitch = 1;
                        dogAudio.pitch += Random.Range(-dogSoundFloat, dogSoundFloat);
                        dogAudio.Play();
                    }
                    break;

                // Exclamation
                case "RandomExclamation":

                    // Exclamation keeps the bark pattern; from case to case only the clip fields
                    // and the pick range change.
                    int randomExclamationSeed = Random.Range(1, dogSoundInt);
                    if (randomExclamationSeed == 1)
                    {
                        dogAudio.Stop();

                        int pickExclamation = Random.Range(1, 4);
                        if (pickExclamation == 1)
                        {
                            dogAudio.clip = dogExclamation01;
                        }
                        else if (pickExclamation == 2)
                        {
                            dogAudio.clip = dogExclamation02;
                        }
                        else
                        {
                            dogAudio.clip = dogExclamation03;
                        }

                        dogAudio.pitch = 1;
                        dogAudio.pitch += Random.Range(-dogSoundFloat, dogSoundFloat);
                        dogAudio.Play();
                    }
                    break;

                // Laugh
                case "RandomLaugh":

                    // An int of 3 draws 1 or 2, so a laugh plays on about half the calls.
                    int randomLaughSeed = Random.Range(1, dogSoundInt);
                    if (randomLaughSeed == 1)
                    {
                        dogAudio.Stop();

                        int pickLaugh = Random.Range(1, 4);
                        if (pickLaugh == 1)
                        {
                            dogAudio.clip = dogLaugh01;
                        }
                        else if (pickLaugh == 2)
                        {
                            dogAudio.clip = dogLaugh02;
                        }
                        else
                        {
                            dogAudio.clip = dogLaugh03;
                        }

                        dogAudio.pitch = 1;
                        dogAudio.pitch += Random.Range(-dogSoundFloat, dogSoundFloat);
                        dogAudio.Play();
                    }
                    break;

                // Satisfied
                case "RandomSatisfied":

                    int randomSatisfiedSeed = Random.Range(1, dogSoundInt);
                    if (randomSatisfiedSeed == 1)
                    {
                        dogAudio.Stop();

                        // Two satisfied clips, picked like the chewing ones.
                        int pickSatisfied = Random.Range(1, 3);
                        if (pickSatisfied == 1)
                        {
                            dogAudio.clip = dogSatisfied01;
                        }
                        else
                        {
                            dogAudio.clip = dogSatisfied02;
                        }

                        dogAudio.pitch = 1;
                        dogAudio.pitch += Random.Range(-dogSoundFloat, dogSoundFloat);
                        dogAudio.Play();
                    }
                    break;

                // Scared
                case "RandomScared":

                    int randomScaredSeed = Random.Range(1, dogSoundInt);
                    if (randomScaredSeed == 1)
                    {
                        dogAudio.Stop();

                        // The else takes pick 3, so a fourth scared clip would need a wider range
                        // and one more branch.
                        int pickScared = Random.Range(1, 4);
                        if (pickScared == 1)
                        {
                            dogAudio.clip = dogScared01;
                        }
                        else if (pickScared == 2)
                        {
                            dogAudio.clip = dogScared02;
                        }
                        else
                        {
                            dogAudio.clip = dogScared03;
                        }

                        dogAudio.pitch = 1;
                        dogAudio.pitch += Random.Range(-dogSoundFloat, dogSoundFloat);
                        dogAudio.Play();
                    }
                    break;

                // Surprised
                case "RandomSurprised":

                    // The third surprised clip here is the same one PlayScary plays.
                    int randomSurprisedSeed = Random.Range(1, dogSoundInt);
                    if (randomSurprisedSeed == 1)
                    {
                        dogAudio.Stop();

                        int pickSurprised = Random.Range(1, 4);
                        if (pickSurprised == 1)
                        {
                            dogAudio.clip = dogSurprised01;
                        }
                        else if (pickSurprised == 2)
                        {
                            dogAudio.clip = dogSurprised02;
                        }
                        else
                        {
                            dogAudio.clip = dogSurprised03;
                        }

                        dogAudio.pitch = 1;
                        dogAudio.pitch += Random.Range(-dogSoundFloat, dogSoundFloat);
                        dogAudio.Play();
                    }
                    break;

                // Wee
                case "RandomWee":

                    int randomWeeSeed = Random.Range(1, dogSoundInt);
                    if (randomWeeSeed == 1)
                    {
                        dogAudio.Stop();

                        // Two wee clips with an even pick.
                        int pickWee = Random.Range(1, 3);
                        if (pickWee == 1)
                        {
                            dogAudio.clip = dogWee01;
                        }
                        else
                        {
                            dogAudio.clip = dogWee02;
                        }

                        dogAudio.pitch = 1;
                        dogAudio.pitch += Random.Range(-dogSoundFloat, dogSoundFloat);
                        dogAudio.Play();
                    }
                    break;

                // Whine
                case "RandomWhine":

                    // An int of 6 draws 1 to 5, so a whine plays on about one call in five.
                    int randomWhineSeed = Random.Range(1, dogSoundInt);
                    if (randomWhineSeed == 1)
                    {
                        dogAudio.Stop();

                        int pickWhine = Random.Range(1, 4);
                        if (pickWhine == 1)
                        {
                            dogAudio.clip = dogWhine01;
                        }
                        else if (pickWhine == 2)
                        {
                            dogAudio.clip = dogWhine02;
                        }
                        else
                        {
                            dogAudio.clip = dogWhine03;
                        }

                        dogAudio.pitch = 1;
                        dogAudio.pitch += Random.Range(-dogSoundFloat, dogSoundFloat);
                        dogAudio.Play();
                    }
                    break;

                // Fall
                case "DogFall":
                    // The fall skips the roll and the jitter: it always plays at three quarters of
                    // dogVolume and a fixed pitch of 0.8, so a dogVolume of 0.8 gives 0.6.
                    dogAudio.volume = dogVolume * 0.75f;
                    dogAudio.clip = dogFall01;
                    dogAudio.pitch = 0.8f;
                    dogAudio.Play();
                    break;

                // Any other string plays nothing, leaving only the volume reset done above.
                default:
                    break;
            }
    }

    /// <summary>
    /// Called directly with a hit number; 1 to 3 each play their own clip with a ±0.07 jitter, and
    /// any other number plays nothing, though the volume is still reset.
    /// </summary>
    public void PlayHitSound(int hitNumber)
    {
        dogAudio.volume = dogVolume;

        if (hitNumber == 1)
        {
            dogAudio.clip = dogHit01;
            dogAudio.pitch = 1;
            dogAudio.pitch += Random.Range(-0.07f, 0.07f);
            dogAudio.Play();
        }
        else if (hitNumber == 2)
        {
            dogAudio.clip = dogHit02;
            dogAudio.pitch = 1;
            dogAudio.pitch += Random.Range(-0.07f, 0.07f);
            dogAudio.Play();
        }
        else if (hitNumber == 3)
        {
            dogAudio.clip = dogHit03;
            dogAudio.pitch = 1;
            dogAudio.pitch += Random.Range(-0.07f, 0.07f);
            dogAudio.Play();
        }
    }

    /// <summary>
    /// Stops the source, then plays the third surprised clip at one and a half times dogVolume,
    /// e.g. 0.4 becomes 0.6, with a ±0.05 jitter; the next PlaySound or PlayHitSound restores the
    /// volume.
    /// </summary>
    public void PlayScary()
    {
        dogAudio.Stop();
        dogAudio.clip = dogSurprised03;
        dogAudio.volume = dogVolume * 1.5f;
        dogAudio.pitch = 1;
        dogAudio.pitch += Random.Range(-0.05f, 0.05f);
        dogAudio.Play();
    }
}
