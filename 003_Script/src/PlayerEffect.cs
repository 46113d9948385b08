/*
 * Shows hand effects for a limited time. ShowLeftHand activates and plays the left particle
 * system, and ShowRightHand activates only the animator matching a 1-based phase and fires its
 * attack trigger. Each schedules its own close with Invoke, and CloseAll hides both sides at once.
 */
using UnityEngine;

public class PlayerEffect : MonoBehaviour
{

    public ParticleSystem leftHandParticleSystem;
    public Animator[] RightHandParticleSystem;

    public void ShowLeftHand(float closeTime)
    {
        // Cancelling the pending close first means a repeated call extends the display to the new
        // closeTime instead of closing early.
        this.CancelInvoke("CloseLeftHand");
        Invoke("CloseLeftHand", closeTime);
        if (leftHandParticleSystem)
        {
            leftHandParticleSystem.gameObject.SetActive(true);
            leftHandParticleSystem.Play(true);
        }
    }

    public void ShowRightHand(float closeTime,int phase)
    {
        this.CancelInvoke("CloseRightHand");
        Invoke("CloseRightHand", closeTime);
        if (RightHandParticleSystem == null)
        {
            return;
        }
        for (int i = 0; i < RightHandParticleSystem.Length; i++)
        {
            // phase is 1-based, so phase 2 shows element 1 and hides the rest. A phase of 0, or
            // one greater than Length, hides all of them.
            if (i == phase - 1)
            {
                RightHandParticleSystem[i].gameObject.SetActive(true);
                RightHandParticleSystem[i].SetTrigger("attack");
            }
            else
            {
                RightHandParticleSystem[i].gameObject.SetActive(false);
            }
        }

        
    }
    private void CloseLeftHand()
    {
        if (leftHandParticleSystem)
            leftHandParticleSystem.gameObject.SetActive(false);
    }

    private void CloseRightHand()
    {
        for(int i=0;i< RightHandParticleSystem.Length; i++)
        {
            if (RightHandParticleSystem[i])
                RightHandParticleSystem[i].gameObject.SetActive(false);
        }
    }

    public void CloseAll()
    {
        CloseLeftHand();
        CloseRightHand();
    }

   
}
