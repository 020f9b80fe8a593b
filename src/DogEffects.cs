/*
 * Drives the dog's visual and sound feedback: a periodic emission flash while a hint is active, a
 * pulsing "_Rage" shader value, wet gloss and drips, head bumps, and one-shot particles chosen by
 * string name. Awake gathers three materials from the child skinned meshes, and the hint, rage and
 * wet effects all write shader properties on that same array. The flags isHinting, isRaging and
 * isCoolingDown decide whether DogHint and DogRage start, stop or leave alone the coroutines,
 * which are run by name so StopCoroutine can end them. Other components reach this one through its
 * public methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DogEffects : MonoBehaviour
{

    private GameObject gameController;
    private GameSystem gameSystem;
    private HintSystem hintSystem;
    private HashIDs hash;

    private GameObject soundController;
    private SoundSystem soundSystem;

    private DogMovement dogMovement;
    private Animator dogAnimator;

    /// <summary>
    /// Whatever is assigned here is replaced in Awake by the renderers found in the children.
    /// </summary>
    public SkinnedMeshRenderer[] dogMeshRenderers;
    public Material[] dogMaterials;

    public ParticleSystem dogLeftFrontFoot;
    public ParticleSystem dogLeftRearFoot;
    public ParticleSystem dogRightFrontFoot;
    public ParticleSystem dogRightRearFoot;
    public ParticleSystem dogDrinkWaterParticle;
    public ParticleSystem dogHelmetParticle;
    public AudioSource dogHelmetAudioSource;
    public ParticleSystem dogHitParticle;
    public ParticleSystem dogFallParticle;
    public ParticleSystem dogSnoreParticle;
    public ParticleSystem dogShakeOffWaterParticle;
    public ParticleSystem dogTearsBurstingLeft;
    public ParticleSystem dogTearsBurstingRight;
    public ParticleSystem dogTearsFallingLeft;
    public ParticleSystem dogTearsFallingRight;
    public ParticleSystem dogWetBackParticle;
    public ParticleSystem dogWetFrontParticle;
    /// <summary>
    /// The "_Gloss" values ToggleWetParticle applies when the dog is dry (Def) and wet (Wet).
    /// </summary>
    public float dogGlossDef;
    public float dogGlossWet;


    public ParticleSystem waterDropFloorParticle;
    public ParticleSystem crackerLeftParticle;
    public ParticleSystem crackerRightParticle;
    public ParticleSystem sausageLeftParticle;
    public ParticleSystem sausageRightParticle;
    public ParticleSystem footballChewParticle;
    public ParticleSystem pillowChewParticle;

    /// <summary>
    /// Each flag records that its bump object below has been activated, so DogBump(false) only
    /// hides those that are showing.
    /// </summary>
    public bool bumpA;
    public bool bumpB;
    public bool bumpC;
    public GameObject dogBumpA;
    public GameObject dogBumpB;
    public GameObject dogBumpC;

    /// <summary>
    /// Seconds elapsed in the current one-second flash of HintFlash.
    /// </summary>
    private float hintTimer;
    public bool isHinting;
    public bool isRaging;
    public bool isCoolingDown;


    private void Awake()
    {
        gameController = GameObject.FindGameObjectWithTag ("GameController");
        gameSystem = gameController.GetComponent<GameSystem> ();
        hintSystem = gameController.GetComponent<HintSystem> ();
        hash = gameController.GetComponent<HashIDs> ();
        soundController = GameObject.FindGameObjectWithTag ("SoundController");
        soundSystem = soundController.GetComponent<SoundSystem> ();
        dogMovement = GetComponent<DogMovement> ();
        dogAnimator = GetComponent<Animator> ();

        dogMeshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer> ();
        // Indexes 0 to 2 directly, so the dog needs at least three SkinnedMeshRenderers in its
        // children or Awake throws.
        dogMaterials = new[]
        {
            dogMeshRenderers [0].material,
            dogMeshRenderers [1].material,
            dogMeshRenderers [2].material
        };
        foreach (Material dogMaterial in dogMaterials)
        {
            // With the emission keyword on, later "_EmissionColor" writes show on the dog.
            dogMaterial.EnableKeyword ("_EMISSION");
        }
    }



    public void DogHint(bool hint)
    {
        if (hint)
        {
            // A repeated hint request while already hinting leaves the running flash cycle and its
            // timing alone.
            if (!isHinting)
            {
                isHinting = true;

                StopCoroutine ("HintFlash");
                StartCoroutine ("HintFlash");
            }
        }
        else
        {
            // Stops the pending or running flash, then forces emission to black, since stopping
            // mid-flash would leave the last grey on the materials.
            StopCoroutine ("HintFlash");
            foreach (Material dogMaterial in dogMaterials)
            {
                dogMaterial.SetColor ("_EmissionColor", Color.black);
            }
            isHinting = false;
        }
    }
    
    private IEnumerator HintFlash()
    {
        // Random 4 to 6 second pause before each flash, so the flash does not arrive on a fixed
        // beat.
        yield return new WaitForSeconds(Random.Range(4f, 6f));
        soundSystem.PlayHintSound();
        hintTimer = 0;
        // Loops while hintTimer is under 1, giving one second of flashing.
        while (hintTimer - 1 < 0)
        {
            // PingPong with length 0.25 rises and falls every 0.5 s, so the second holds two
            // pulses; at hintTimer 0.3 it returns 0.2.
            var emission = Mathf.PingPong(hintTimer, 0.25f);
            var finalColor = Color.grey*Mathf.LinearToGammaSpace(emission);
 
            foreach (Material dogMaterial in dogMaterials)
            {
                dogMaterial.SetColor("_EmissionColor", finalColor);  
            }
            hintTimer += Time.deltaTime;
            yield return null;
        }

        yield return null;
        foreach (Material dogMaterial in dogMaterials)
        {
            dogMaterial.SetColor("_EmissionColor", Color.black);  
        }
        yield return new WaitForSeconds(1f);
        // Restarts itself by name after a one-second pause, so the cycle repeats until
        // DogHint(false) stops "HintFlash".
        StartCoroutine("HintFlash");
    }
    
    

    public void DogRage(bool rage, float rageMin, float rageMax)
    {
        if (rage)
        {
            // A new rage during cooldown cancels the fade-out and snaps "_Rage" to 0, so the
            // raging coroutine always eases in from zero.
            if (isCoolingDown)
            {
                StopCoroutine("DogCooldown");
                StopCoroutine("DogRaging");

                isCoolingDown = false;
                isRaging = false;

                foreach (Material dogMaterial in dogMaterials)
                {
                    dogMaterial.SetFloat("_Rage", 0f);
                }
            }

            if (!isRaging)
            {
                StopCoroutine("DogRaging");
                isRaging = true;
                // Started by name, with both limits in one value, so StopCoroutine("DogRaging")
                // stops this instance too.
                StartCoroutine("DogRaging", new Vector2(rageMin, rageMax));
            }            
        }
        else
        {
            // Only the first calm request starts a cooldown; further ones while isCoolingDown is
            // set are ignored.
            if (!isCoolingDown)
            {
                isRaging = false;

                StopCoroutine("DogRaging");
                StartCoroutine("DogCooldown");
                isCoolingDown = true;
            }
        }
    }
    
    private IEnumerator DogRaging(Vector2 rageLimits)
    {
        float rageMin = rageLimits.x, rageMax = rageLimits.y;
        // Ease-in phase: runs until the first material's "_Rage" is within 0.05 of rageMin. The
        // inner loop yields after each material, so one material changes per frame, each stepping
        // from material 0's current value toward rageMin.
        while (Mathf.Abs(dogMaterials[0].GetFloat("_Rage") - rageMin) > 0.05f)
        {
            foreach (Material mat in dogMaterials)
            {
                float rageAmount = Mathf.Lerp(dogMaterials[0].GetFloat("_Rage"), rageMin, Time.deltaTime * 2f);
                mat.SetFloat("_Rage", rageAmount);
                yield return null;
            }
        }
        // Runs until DogRage clears isRaging and stops this coroutine.
        while (isRaging)
        {
            // PingPong(Time.time, 1) sweeps 0 to 1 and back every 2 seconds, and SmoothStep maps
            // it between the limits; at Time.time 1.5 the sweep is 0.5, giving the midpoint of
            // rageMin and rageMax.
            float rage = Mathf.SmoothStep(rageMin, rageMax, Mathf.PingPong(Time.time, 1f));
            foreach (Material dogMaterial in dogMaterials)
            {
                dogMaterial.SetFloat("_Rage", rage);
            }
            yield return null;
        }
    }
    
    private IEnumerator DogCooldown()
    {
        // Same per-material easing as DogRaging's first loop, aiming at 0 and stopping once
        // material 0 is within 0.05 of it.
        while (Mathf.Abs(dogMaterials[0].GetFloat("_Rage")) > 0.05f)
        {
            foreach (Material mat in dogMaterials)
            {
                float rageAmount = Mathf.Lerp(dogMaterials[0].GetFloat("_Rage"), 0f, Time.deltaTime * 2f);
                mat.SetFloat("_Rage", rageAmount);
                yield return null;
            }
        }

        yield return null;
        // Removes the leftover amount under 0.05 by writing exactly 0 to every material.
        foreach (Material dogMaterial in dogMaterials)
        {
            dogMaterial.SetFloat ("_Rage", 0f);
        }

        // Cleared last, so a new rage request before this point takes the cancel path in DogRage.
        isCoolingDown = false;
    }
    
    
    

    /// <summary>
    /// Keeps four things in step: the drip particles, material gloss, the movement and animator wet
    /// state, and the wet hint; each branch sets them all to the same value.
    /// </summary>
    public void ToggleWetParticle(bool on)
    {
        if (on)
        {
            dogWetBackParticle.Play ();
            dogWetFrontParticle.Play ();
            foreach (Material dogMaterial in dogMaterials)
            {
                dogMaterial.SetFloat ("_Gloss", dogGlossWet);
            }
            waterDropFloorParticle.Play ();
            dogMovement.isWet = true;
            dogAnimator.SetBool (hash.isWetBool, true);
            hintSystem.HintWet (true);
        }
        else
        {
            dogWetBackParticle.Stop ();
            dogWetFrontParticle.Stop ();
            foreach (Material dogMaterial in dogMaterials)
            {
                dogMaterial.SetFloat ("_Gloss", dogGlossDef);
            }
            waterDropFloorParticle.Stop ();
            dogMovement.isWet = false;
            dogAnimator.SetBool (hash.isWetBool, false);
            hintSystem.HintWet (false);
        }
    }

    public void DogBump(bool bump)
    {
        // With a helmet on, both adding and clearing bumps are skipped.
        if (!dogMovement.hasHelmet)
        {
            if (bump)
            {
                // Integer Random.Range excludes its upper bound, so this picks 1, 2 or 3 with
                // equal chance. Repeated bumps can show more than one bump object.
                switch (Random.Range (1, 4))
                {
                    case 1:
                        dogBumpA.SetActive (true);
                        bumpA = true;
                        break;
                    case 2:
                        dogBumpB.SetActive (true);
                        bumpB = true;
                        break;
                    case 3:
                        dogBumpC.SetActive (true);
                        bumpC = true;
                        break;
                }
            }
            else
            {
                if (bumpA)
                {
                    dogBumpA.SetActive (false);
                    bumpA = false;
                }
                if (bumpB)
                {
                    dogBumpB.SetActive (false);
                    bumpB = false;
                }
                if (bumpC)
                {
                    dogBumpC.SetActive (false);
                    bumpC = false;
                }
            }
        }
    }

    public void DogHelmetParticle()
    {
        // A hit while the effect is still playing adds no new sound or burst.
        if (!dogHelmetParticle.isPlaying)
        {
            // Resetting to 1 before adding the offset keeps the pitch between 0.9 and 1.1 rather
            // than drifting with each call.
            dogHelmetAudioSource.pitch = 1f;
            dogHelmetAudioSource.pitch += Random.Range(-0.1f, 0.1f);
            dogHelmetAudioSource.Play();
            dogHelmetParticle.Play();
        }
    }

    public void DogHitParticle(Vector3 impactPoint)
    {
        // The single hit particle is moved to each impact, so a new hit moves any burst still
        // playing.
        dogHitParticle.transform.position = impactPoint;
        dogHitParticle.Play();
    }

    public void DogTearsFalling(bool tears)
    {
        if (tears)
        {
            dogTearsFallingLeft.Play ();
            dogTearsFallingRight.Play ();
        }
        else
        {
            dogTearsFallingLeft.Stop ();
            dogTearsFallingRight.Stop ();
        }
    }

    public void DogSnoreParticle()
    {
        // Each call flips snoring on or off based on whether the particle is playing.
        if (!dogSnoreParticle.isPlaying)
        {
            dogSnoreParticle.Play ();
        }
        else
        {
            dogSnoreParticle.Stop ();
        }
    }

    public void PlayParticle(string particle)
    {
        // Names with no matching case play nothing.
        switch (particle)
        {
            case "DogDrinkWater":
                dogDrinkWaterParticle.Play ();
                break;
            case "DogFall":
                // With a helmet, a fall plays the helmet clang and sparks in place of the fall
                // particle.
                if (dogMovement.hasHelmet)
                {
                    DogHelmetParticle ();
                }
                else
                {
                    dogFallParticle.Play ();
                }
                break;
            case "DogHelmet":
                if (dogMovement.hasHelmet)
                {
                    DogHelmetParticle ();
                }
                break;
            case "DogShakeOffWater":
                dogShakeOffWaterParticle.Play ();
                break;
            case "DogTearsBursting":
                dogTearsBurstingLeft.Play ();
                dogTearsBurstingRight.Play ();
                break;
            case "Chewing":
                // Any activity other than cracker plays the sausage crumbs.
                if (gameSystem.currentActivityType == ActivityClass.activityType.cracker)
                {
                    crackerLeftParticle.Play ();
                    crackerRightParticle.Play ();
                }
                else
                {
                    sausageLeftParticle.Play ();
                    sausageRightParticle.Play ();
                }
                break;
            case "FootLeftFront":
                dogLeftFrontFoot.Play ();
                break;
            case "FootLeftRear":
                dogLeftRearFoot.Play ();
                break;
            case "FootRightFront":
                dogRightFrontFoot.Play ();
                break;
            case "FootRightRear":
                dogRightRearFoot.Play ();
                break;
            case "FootballChew":
                footballChewParticle.Play ();
                break;
            case "PillowChew":
                pillowChewParticle.Play ();
                break;
        }
    }
}
