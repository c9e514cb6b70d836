/*
 * Starts a tutorial step when something enters the trigger. With Slowdown set, it shows the
 * tutorial screen, disables input and slows the character's tutorialSpeedMP to zero. Otherwise it
 * shows the screen for showTime seconds.
 */
using UnityEngine;
using System.Collections;

public class TutorialCollider : MonoBehaviour
{
    [SerializeField]
    private Gameplay gameplay;

    [SerializeField]
    private bool Slowdown;

    private bool isTriggered;

    [SerializeField]
    private float showTime = 1;

    private void OnTriggerEnter(Collider other)
    {
        // Only the slowdown branch sets isTriggered, so the timed branch runs again on every
        // entry, and the slowdown waits for Restart.
        if (isTriggered == false && Slowdown == true)
        {
            isTriggered = true;
            Vector3 positionDifference = gameplay.character.transform.position - gameplay.character.GetNextCellPosition ();
            positionDifference.y = 0;
            float accel = 0.8f;
            StartCoroutine(SlowdownChar(accel));
            gameplay.character.isInputEnabled = false;
        }
        else if (isTriggered == false)
        {
            StartCoroutine(ShowScreenForTime(showTime));
        }
	}

    private IEnumerator SlowdownChar(float accel)
    {
        gameplay.ShowTutorialScreen(true);
         
        gameplay.character.isTutorialSlowActive = true;

        // Stops when the speed reaches zero or when isTutorialSlowActive is cleared, as
        // TutorialCircle.Disappear does.
        while (gameplay.character.tutorialSpeedMP > 0 && gameplay.character.isTutorialSlowActive == true)
        {
            // Drops by accel per second, clamped at zero. Starting from 1.0 with accel 0.8, it
            // reaches zero after 1.25 s.
            gameplay.character.tutorialSpeedMP = Mathf.Max(gameplay.character.tutorialSpeedMP - Time.deltaTime * accel, 0);
            // Yielding 0 resumes on the next frame.
            yield return 0;
        }

        yield break;
    }

   
    private IEnumerator ShowScreenForTime(float time)
    {
        gameplay.ShowTutorialScreen(false);

        yield return new WaitForSeconds(time);

        gameplay.CloseTutorialScreen();
    }

    public void Restart ()
    {
        isTriggered = false;
    }

    
}
