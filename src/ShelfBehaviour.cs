/*
 * Ties shelf animation progress to ShelfSystem callbacks. Entering any ShelfMoving-tagged state
 * blocks shelf input, and going down also turns the dog to face the shelf. As ShelfGoDown or
 * ShelfGoUp plays, fixed points in normalized time set the ShelfPosition animator float and report
 * the shelf's progress. The goingDown and checkDownUp flags make each report fire once per entry.
 */
using UnityEngine;

public class ShelfBehaviour : StateMachineBehaviour
{
    private GameObject gameController;
    private InputSystem inputSystem;
    private GameObject shelf;
    private ShelfSystem shelfSystem;
    private GameObject dog;
    private DogMovement dogMovement;
    private bool goingDown;
    private bool checkDownUp;
    
    void Awake()
    {
        gameController = GameObject.FindGameObjectWithTag("GameController");
        inputSystem = gameController.GetComponent<InputSystem>();
        shelf = GameObject.FindGameObjectWithTag("Shelf");
        shelfSystem = shelf.GetComponent<ShelfSystem>();
        dog = GameObject.FindGameObjectWithTag("Player");
        dogMovement = dog.GetComponent<DogMovement>();
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsTag("ShelfMoving"))
        {
            inputSystem.shelfInputReady = false;
        }
        if (stateInfo.IsName("ShelfGoDown"))
        {
            dogMovement.FaceShelf();
            goingDown = true;
            checkDownUp = true;
        }
        if (stateInfo.IsName("ShelfGoUp"))
        {
            checkDownUp = true;
        }
    }

     override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("ShelfGoDown"))
        {   
            // At 45% through the descent, ShelfGoingDown and CoverUp run once. goingDown is set
            // only on entering ShelfGoDown, so they don't fire again until the next descent.
            if (stateInfo.normalizedTime > 0.45f && goingDown) 
            {
                shelfSystem.ShelfGoingDown();
                shelfSystem.CoverUp();
                goingDown = false;
            }
            // From 70% onward ShelfPosition is set every frame: 0 on the way down and 1 on the way
            // up. ShelfIsDown or ShelfIsUp then follows once at 80%.
            if (stateInfo.normalizedTime > 0.7f)
            {
                animator.SetFloat("ShelfPosition", 0f);
            }
            if (stateInfo.normalizedTime > 0.8f && checkDownUp) 
            {
                shelfSystem.ShelfIsDown();
                checkDownUp = false;
            }
        }
        if (stateInfo.IsName("ShelfGoUp"))
        {   
            if (stateInfo.normalizedTime > 0.7f)
            {
                animator.SetFloat("ShelfPosition", 1f);
            }
            if (stateInfo.normalizedTime > 0.8f && checkDownUp) 
            {
                shelfSystem.ShelfIsUp();
                checkDownUp = false;
            }
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("ShelfGoDown"))
        {
            
        }
        if (stateInfo.IsName("ShelfGoUp"))
        {
            
        }
    }

    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
    }
}
