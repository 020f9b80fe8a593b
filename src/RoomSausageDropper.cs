/*
 * Drops the fake sausage, but only while the dropper's animator is in an Idle-tagged state.
 * ActivateObject does this for the player, with a flash and a randomly pitched sound.
 * DropFakeSausage, called by the sausage machine, drops silently and without a reload request.
 */
using UnityEngine;

public class RoomSausageDropper : RoomClass
{
    public Animator sausageDropperAnimator;
    public AudioSource sausageDropperAudioSource;

    public GameObject sausageFake;
    RoomSausageFake sausageFakeClass;

    protected override void Awake()
    {
        base.Awake();

        sausageFakeClass = sausageFake.GetComponent<RoomSausageFake>();

        roomMaterial = gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material;
        roomMaterial.EnableKeyword("_EMISSION");
    }

    public override void ActivateObject(bool clicked)
    {
        // The Idle check blocks a new drop while the drop animation is still playing.
        if (sausageDropperAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Idle") == true)
        {
            if (clicked == true)
            {
                ActivateFlash(false);
            }
            sausageDropperAnimator.SetTrigger("DropSausage");
            // Passing true marks the drop as manual, so the sausage landing in the funnel asks the
            // machine to reload.
            sausageFakeClass.DropSausage(true);
            // Pitch varies between 1.15 and 1.25.
            sausageDropperAudioSource.pitch = 1.2f + Random.Range(-0.05f, 0.05f);
            sausageDropperAudioSource.Play();
        }
    }

    public override void DropFakeSausage()
    {
        if (sausageDropperAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Idle") == true)
        {
            sausageDropperAnimator.SetTrigger("DropSausage");
            sausageFakeClass.DropSausage(false);
        }
    }

}
