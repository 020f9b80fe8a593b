using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the dog's shelf-item hints and the timed room-object cues, each running as a
/// self-restarting coroutine until its Stop method is called.
/// </summary>
public class HintSystem : MonoBehaviour
{
    #region class from parent
    //class used from parent gameobject

    //hint variables
    public bool isHinting;
    public float hintTimeMin;
    public float hintTimeMax;
    #endregion

    #region variables only used in this class
    //Item specific hint intitiate
    public bool bedIsHinting;
    public bool lampIsHinting;
    public bool hairdryerIsHinting;
    public bool socketIsHinting;
    public bool waterbasinIsHinting;
    public bool waterTapIsHinting;
    public bool windowIsHinting;
    #endregion

    #region GameObject and Class variables
    // Used in all Class
    ItemManagementSystem itemManagementSystem;

    //Dog GameObject
    GameObject dog; // Store the dog gaemobject 

    //Dog Class
    DogMovement dogMovement; //Directly access dogMovement class
    DogEffects dogEffects; //Directly access dogEffects class

    //Shelf GameObject
    GameObject shelf; //Store the shelf gameobject

    //Shelf Class
    ShelfSystem shelfSystem; //Access ShelfSystem class 

    // Variables
    // classes with methods to lower if statments in the following methods
    public RoomClass balloonClass;
    public RoomClass bedClass;
    public RoomClass curtainClass;
    public RoomClass lampClass;
    public RoomClass propellerClass;
    public RoomClass radioClass;
    public RoomClass sausageMachineClass;
    public RoomClass socketClass;
    public RoomClass waterbasinClass;
    public RoomClass waterTapClass;
    public RoomClass wheelClass;
    //window
    public RoomClass windowClass;
    #endregion

    #region Start,Awake and Update
    /// <summary>
    /// Needs objects tagged "Shelf" and "Player" in the scene and an ItemManagementSystem on this
    /// object, or the lookups below fail with a null reference.
    /// </summary>
    private void Awake()
    {
        //Get Gameobjects and components
        itemManagementSystem = this.gameObject.GetComponent<ItemManagementSystem>();
        shelf = GameObject.FindGameObjectWithTag("Shelf");
        shelfSystem = shelf.GetComponent<ShelfSystem>();
        dog = GameObject.FindGameObjectWithTag("Player");
        dogMovement = dog.GetComponent<DogMovement>();
        dogEffects = dog.GetComponent<DogEffects>();

    }
    #endregion

    #region Hint cues for the dog
    /// <summary>
    /// HintInjured(false) and HintSad(false) turn the wet hint back on while the dog is wet, so
    /// HintWet(false) must stay last for every hint to end up off.
    /// </summary>
    public void StopDogHint()
    {
        //Stop all the hints
        //Calling all the corresponding methosd once again to disable the hint
        HintAngry(false);
        HintInjured(false);
        HintSad(false);
        HintWet(false);
    }

    //Hinting the player to cues for lost
    public void HintAngry(bool angry)
    {
        // The wet hint is cleared first so only the angry items (5, 11, 15) stay lit on the shelf.
        if (angry == true)
        {
            //Play hint if the animaition for angry is played
            HintWet(false);

            // Hints
            shelfSystem.ShelfItemHinting(true, 5);
            shelfSystem.ShelfItemHinting(true, 11);
            shelfSystem.ShelfItemHinting(true, 15);

        }
        else
        {
            //Disable hints
            shelfSystem.ShelfItemHinting(false, 5);
            shelfSystem.ShelfItemHinting(false, 11);
            shelfSystem.ShelfItemHinting(false, 15);
        }
    }

    //Hinting the player to cues for bone
    public void HintInjured(bool injured)
    {
        // Clears wet and angry hints so the injured item is the only shelf hint shown.
        if (injured == true)
        {
            //Play hint if the animaition for injured is played
            HintWet(false);
            HintAngry(false);

            // Hints
            shelfSystem.ShelfItemHinting(true, 1);

            //Hint the dogEffect
            dogEffects.DogHint(true);
        }
        else
        {
            //Disable the dog emoji hint
            shelfSystem.ShelfItemHinting(false, 1);
            // Switching this hint off hands the wet hint back if the dog is still wet, since
            // turning it on cleared it.
            dogEffects.DogHint(false);
            // Trigger the dog wet if the dog is wet
            if (dogMovement.isWet)
            {
                HintWet(true);
            }
        }
    }

    //Hinting the player to cues for putting the dog to sleep
    public void HintSad(bool sad)
    {
        // Sad lights no shelf items; it only clears the wet hint and shows the dog effect.
        if (sad == true)
        {
            //Play hint if the animaiton for sad is played
            HintWet(false);

            //Hint the dogEffect
            dogEffects.DogHint(true);
        }
        else
        {
            //disable the dog emoji hint
            dogEffects.DogHint(false);
            //Trigger the dog wet if the dog is wet
            if (dogMovement.isWet)
            {
                HintWet(true);
            }
        }
    }

    //Hinting the player to cues for drying the dog
    public void HintWet(bool wet)
    {
        if (wet == true)
        {
            //Hint
            shelfSystem.ShelfItemHinting(true, 3);
            shelfSystem.ShelfItemHinting(true, 7);
        }
        else
        {
            //Dont hint
            shelfSystem.ShelfItemHinting(false, 3);
            shelfSystem.ShelfItemHinting(false, 7);
        }
    }
    #endregion

    #region Propeller Hint

    /// <summary>
    /// Unlike the random loop, this passes true to PlayHint.
    /// </summary>
    public void HintWetPropeller()
    {
        propellerClass.PlayHint(true);
    }
    #endregion
    #region Random Hint
    //Methods to start and stop the random hint
    public void StartHintCheck()
    {
        // The flag keeps a second random loop from starting; StopCoroutine first also ends any
        // leftover loop with the same name.
        if (!isHinting)
        {
            StopCoroutine("HintCheck");
            StartCoroutine("HintCheck");

            isHinting = true;
        }

    }

    /// <summary>
    /// StopCoroutine by name ends whichever instance is running, including the one started by the
    /// loop's own restart.
    /// </summary>
    public void StopHintCheck()
    {
        isHinting = false;
        StopCoroutine("HintCheck");
    }

    /// <summary>
    /// Waits a random time, plays one random room cue, waits 2 more seconds, then starts a fresh
    /// copy of itself. With hintTimeMin 3 and hintTimeMax 5, cues are 5 to 7 seconds apart.
    /// </summary>
    IEnumerator HintCheck()
    {
        yield return new WaitForSeconds(Random.Range(hintTimeMin, hintTimeMax));

        // The int overload excludes the upper bound, so this yields 1 to 9 and every case below
        // can be hit.
        int randomNumber = Random.Range(1, 10);

        switch (randomNumber)
        {
            case 1:
                curtainClass.PlayHint(false);
                break;
            case 2:
                //Play the lamp sound
                lampClass.PlayHint(false);
                break;
            case 3:
                propellerClass.PlayHint(false);
                break;
            case 4:
                radioClass.PlayHint(false);
                break;
            case 5:
                sausageMachineClass.PlayHint(false);
                break;
            case 6:
                wheelClass.PlayHint(false);
                break;
            case 7:
                windowClass.PlayHint(false);
                break;
            case 8:
                balloonClass.PlayHint(false);
                break;
            case 9:
                //play thet water tap sound
                waterTapClass.PlayHint(false);
                break;
        }

        yield return new WaitForSeconds(2);
        // The loop restarts by name, so only the string overload of StopCoroutine can stop it; a
        // stored Coroutine handle would point at the finished instance.
        StartCoroutine("HintCheck");
    }
    #endregion

    #region SpecialItemHints
    #region bedSpecialHint
    public void StartBedHintCheck()
    {
        // The flag prevents stacking several bed loops, which would play the cue more often.
        if (!bedIsHinting)
        {
            bedIsHinting = true;
            StartCoroutine("BedHintCheck");
        }

    }

    /// <summary>
    /// Only the bed loop also stops its cue on the object; the other item loops just end the
    /// coroutine.
    /// </summary>
    public void StopBedHintCheck()
    {
        // Stop the hint
        bedClass.StopHint();
        StopCoroutine("BedHintCheck");
        bedIsHinting = false;
    }

    IEnumerator BedHintCheck()
    {
        // Bed cue repeats every 5 to 10 seconds until StopBedHintCheck is called.
        yield return new WaitForSeconds(Random.Range(5f, 10f));
        bedClass.PlayHint(true);
        StartCoroutine("BedHintCheck");
    }
    #endregion

    #region lampSpecialHint
    //Lamp Sound Methods
    public void StartLampHintCheck()
    {
        if (!lampIsHinting)
        {
            lampIsHinting = true;
            StartCoroutine("LampHintCheck");
        }

    }

    public void StopLampHintCheck()
    {
        StopCoroutine("LampHintCheck");
        lampIsHinting = false;
    }

    IEnumerator LampHintCheck()
    {
        // The lamp cue is the slowest, repeating every 30 to 40 seconds.
        yield return new WaitForSeconds(Random.Range(30f, 40f));
        lampClass.PlayHint(true);
        StartCoroutine("LampHintCheck");
    }
    #endregion

    #region HairdryerSpecialHint
    //Methods to start and stop the hairdryer hint
    public void StartHairdryerHintCheck()
    {
        if (!hairdryerIsHinting)
        {
            hairdryerIsHinting = true;
            StartCoroutine("HairdryerHintCheck");
        }
    }

    public void StopHairdryerHintCheck()
    {
        StopCoroutine("HairdryerHintCheck");
        hairdryerIsHinting = false;
    }

    IEnumerator HairdryerHintCheck()
    {
        // The hairdryer cue is played by ItemManagementSystem, not by a RoomClass.
        yield return new WaitForSeconds(Random.Range(3f, 4f));
        itemManagementSystem.HintHairdryer();
        StartCoroutine("HairdryerHintCheck");
    }


    #endregion

    #region windowSpecialHint

    public void StartWindowHintCheck()
    {
        if (!windowIsHinting)
        {
            windowIsHinting = true;
            StartCoroutine("WindowHintCheck");
        }

    }

    public void StopWindowHintCheck()
    {
        StopCoroutine("WindowHintCheck");
        windowIsHinting = false;
    }

    IEnumerator WindowHintCheck()
    {
        yield return new WaitForSeconds(Random.Range(3f, 4f));
        windowClass.PlayHint(true);
        StartCoroutine("WindowHintCheck");
    }
    #endregion

    #region socketSpecialHint
    public void StartSocketHintCheck()
    {
        if (!socketIsHinting)
        {
            socketIsHinting = true;
            StartCoroutine("SocketHintCheck");
        }

    }

    public void StopSocketHintCheck()
    {
        StopCoroutine("SocketHintCheck");
        socketIsHinting = false;
    }

    IEnumerator SocketHintCheck()
    {
        // The socket cue repeats fastest, every 2 to 3 seconds.
        yield return new WaitForSeconds(Random.Range(2f, 3f));

        socketClass.PlayHint(true);

        StartCoroutine("SocketHintCheck");
    }
    #endregion

    #region waterbasinHint

    public void StartWaterbasinHintCheck()
    {
        if (!waterbasinIsHinting)
        {
            waterbasinIsHinting = true;
            StartCoroutine("WaterbasinHintCheck");
        }

    }

    public void StopWaterbasinHintCheck()
    {
        StopCoroutine("WaterbasinHintCheck");
        waterbasinIsHinting = false;
    }

    IEnumerator WaterbasinHintCheck()
    {
        yield return new WaitForSeconds(Random.Range(3f, 4f));

        waterbasinClass.PlayHint(true);

        StartCoroutine("WaterbasinHintCheck");
    }
    #endregion waterbasinHint

    #region watertapHint
    public void StartWaterTapHintCheck()
    {
        if (!waterTapIsHinting)
        {
            waterTapIsHinting = true;
            StartCoroutine("WaterTapHintCheck");
        }

    }

    public void StopWaterTapHintCheck()
    {
        StopCoroutine("WaterTapHintCheck");
        waterTapIsHinting = false;
    }

    IEnumerator WaterTapHintCheck()
    {
        yield return new WaitForSeconds(Random.Range(3f, 4f));

        waterTapClass.PlayHint(true);

        StartCoroutine("WaterTapHintCheck");
    }
    #endregion
    #endregion

}
