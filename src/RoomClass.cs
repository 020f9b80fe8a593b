/*
 * Base class for room objects the player can click, hold or hit. Awake looks up tagged scene
 * objects and caches their components in public fields for subclasses: the game controller's
 * systems, sound, emotion, shelf and the dog tagged Player. Subclasses override the empty virtual
 * hooks to react to activation, holding, hints and scene events. RoomInputPos turns the primary
 * pointer into a world point at this object's depth, which the hold hooks compare between frames
 * through prevRoomInputPos. ActivateFlash pulses the emission of roomMaterial, so a subclass has
 * to assign roomMaterial before a flash runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomClass : MonoBehaviour
{
    public ActivityClass.roomActivityType thisRoomType;

    public Collider roomCollider;
    public Collider roomTrigger;

    /// <summary>
    /// Pointer world position saved by subclasses, either when a hold starts or on the previous
    /// held frame, and compared with the current RoomInputPos.
    /// </summary>
    [HideInInspector] public Vector3 prevRoomInputPos;

    // Hinting
    [HideInInspector] public float hintTimer;
    /// <summary>
    /// True while ActivationFlash runs; ActivateFlash will not start another flash until the
    /// coroutine clears it.
    /// </summary>
    [HideInInspector] public bool isFlashing;
    public Color activateColor;
    public Material roomMaterial;
    public float hintDuration = 1f;
    public float hintLoopDuration = 0.5f;
    public float activateDuration = 0.3f;
    public float activateLoopDuration = 0.3f;

    // Systems
    [HideInInspector] public GameObject gameController;
    [HideInInspector] public GameSystem gameSystem;
    [HideInInspector] public InputSystem inputSystem;
    [HideInInspector] public HintSystem hintSystem;
    [HideInInspector] public LookAtSystem lookAtSystem;
    [HideInInspector] public ItemManagementSystem itemManagementSystem;
    [HideInInspector] public HashIDs hash;

    [HideInInspector] public GameObject soundController;
    [HideInInspector] public SoundSystem soundSystem;

    [HideInInspector] public GameObject emotionController;
    [HideInInspector] public EmotionSystem emotionSystem;

    [HideInInspector] public GameObject shelf;
    [HideInInspector] public ShelfSystem shelfSystem;
    
    // Dog
    [HideInInspector] public GameObject dog;
    [HideInInspector] public DogMovement dogMovement;
    [HideInInspector] public DogAnimation dogAnimation;
    [HideInInspector] public DogEmotionalState dogEmotionalState;
    [HideInInspector] public DogEffects dogEffects;
    [HideInInspector] public DogLookAt dogLookAt;
    [HideInInspector] public Animator dogAnimator;
    
    /// <summary>
    /// Subclasses that override Awake call base.Awake first, so these references exist before their
    /// own setup uses them. Each tag must match an object in the scene, since FindGameObjectWithTag
    /// returns null otherwise and the GetComponent call after it throws.
    /// </summary>
    protected virtual void Awake()
    {
        // Setup game controller and components
        gameController = GameObject.FindGameObjectWithTag("GameController");
        gameSystem = gameController.GetComponent<GameSystem>();
        inputSystem = gameController.GetComponent<InputSystem>();
        hintSystem = gameController.GetComponent<HintSystem>();
        lookAtSystem = gameController.GetComponent<LookAtSystem>();
        itemManagementSystem = gameController.GetComponent<ItemManagementSystem>();
        hash = gameController.GetComponent<HashIDs>();

        soundController = GameObject.FindGameObjectWithTag("SoundController");
        soundSystem = soundController.GetComponent<SoundSystem>();

        emotionController = GameObject.FindGameObjectWithTag("EmotionController");
        emotionSystem = emotionController.GetComponent<EmotionSystem>();

        // Shelf
        shelf = GameObject.FindGameObjectWithTag("Shelf");
        shelfSystem = shelf.GetComponent<ShelfSystem>();

        // Dog
        dog = GameObject.FindGameObjectWithTag("Player");
        dogMovement = dog.GetComponent<DogMovement>();
        dogAnimation = dog.GetComponent<DogAnimation>();
        dogEmotionalState = dog.GetComponent<DogEmotionalState>();
        dogEffects = dog.GetComponent<DogEffects>();
        dogLookAt = dog.GetComponent<DogLookAt>();
        dogAnimator = dog.GetComponent<Animator>();
    }

    public virtual void ActivateObject(bool clicked)
    {
        //called when room object has been clicked        
    }

    public virtual void HoldRoomObject()
    {
        //called when player starts holding the object
    }
    public virtual void HoldingRoomObject()
    {
        //called every frame for as long as the object is being held
    }
    public virtual void ReleaseRoomObject()
    {
        //called when the input is released
    }

    public virtual void ResetRoomObject()
    {
        //called when item can't be dropped in the right container

    }

    public virtual Vector3 RoomInputPos()
    {
        Vector3 tempInput = inputSystem.primaryInputPos;
        // The screen point's z becomes the z distance from the camera to this object.
        // ScreenToWorldPoint reads z as depth in front of the camera, so the returned point lies
        // at this object's depth and not on the near plane.
        tempInput.z = (transform.position - Camera.main.transform.position).z;
        Vector3 finalInput = Camera.main.ScreenToWorldPoint(tempInput);

        return finalInput;
    }

    public virtual void RemoveFromLookAtList()
    {
        // This transform is taken out of both the dog's and the system's look-at lists before the
        // dog's look target is reset.
        dogLookAt.RemoveFromLookAtList(this.gameObject.transform);
        lookAtSystem.RemoveFromLookAtList(this.gameObject.transform);

        dogLookAt.ResetLookAtTarget();
    }

    public virtual void ActivateFlash(bool effect)
    {
        // During a running flash a call does nothing, click effect included. Stopping by name
        // before starting keeps a single ActivationFlash running, which works because it is
        // started by name.
        if (!isFlashing)
        {
            if (effect)
            {
                inputSystem.EffectClickActivate();
            }

            isFlashing = true;
            StopCoroutine("ActivationFlash");
            StartCoroutine("ActivationFlash");
        }
    }

    IEnumerator ActivationFlash()
    {
        float activateTimer = 0;
        
        //Animation length
        while (activateTimer - 0.3f < 0)
        {
            //The emission (intensity) rises and falls back to 0 over the animation length
            float emission = Mathf.PingPong(activateTimer, 0.15f);
            // PingPong(t, 0.15) climbs from 0 to 0.15 over the first 0.15 s and falls back toward
            // 0 by 0.3 s, when the loop ends. For example, t = 0.1 and t = 0.2 both give 0.1,
            // which LinearToGammaSpace converts before it scales activateColor.
            Color finalColor = activateColor * Mathf.LinearToGammaSpace(emission);
            roomMaterial.SetColor("_EmissionColor", finalColor);
            
            activateTimer += Time.deltaTime;
            yield return null;
        }

        // The last loop step can leave a small non-zero emission, so after one more frame it is
        // set to black and isFlashing is cleared for the next flash.
        yield return null;
        roomMaterial.SetColor("_EmissionColor", Color.black);
        isFlashing = false;

    }

    /// <summary>
    /// This method and every virtual method below it have empty bodies here, so calling one on a
    /// subclass that does not override it has no effect.
    /// </summary>
    public virtual void PlayHint(bool flash)
    {
        
    }

    public virtual void StopHint()
    {
        
    }

    public virtual void PlaySoundEffect()
    {

    }

    public virtual void SetupLamp(bool ipad)
    {
    }

    public virtual void LightFlicker()
    {
    }

    public virtual void DogReaction()
    {

    }

    public virtual void CheckSleeping()
    {

    }

    public virtual void SpawnSausage(string arm)
    {

    }

    public virtual void DropFakeSausage()
    {

    }

    public virtual void FunnelReload()
    {

    }

    public virtual void FunnelReloadSpecial(ActivityClass.activityType itemType)
    {

    }

    public virtual void FunnelSuck()
    {

    }

    public virtual void FunnelReloadSound()
    {

    }

    public virtual void DrinkWater()
    {

    }

    public virtual void ToggleWaterTap()
    {

    }

    public virtual void SleepyTime()
    {

    }

    public virtual void SetLampIntensity(float intensity, float range)
    {

    }

    public virtual void ChangeToNight()
    {

    }

    public virtual void ChangeToDay()
    {

    }

    public virtual void BedHug()
    {

    }

    public virtual void RobotButton()
    {
    }

    public virtual void PotDisableCollider()
    {

    }
}
