/*
 * Tutorial prompt that restarts its animation whenever it is enabled. Disappear turns the
 * character left or right and unpauses the game. It also restores normal tutorial speed and input,
 * then closes the tutorial screen.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class TutorialCircle : MonoBehaviour {

    [SerializeField]
    private Gameplay gameplay;

    [SerializeField]
    private bool left;

    private void OnEnable()
    {
        GetComponent<Animator>().Play("Base Layer.TutorialCircle", 0, 0);
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void Disappear ()
    {
        GetComponent<Animator>().Play("Base Layer.TutorialCircleDisappear", 0, 0);

        if (left)
        {
            gameplay.character.TurnLeft();
        }
        else
        {
            gameplay.character.TurnRight();
        }

        gameplay.SetGamePaused(false);
        gameplay.character.tutorialSpeedMP = 1.0f;
        // Clearing this flag also ends the SlowdownChar loop in TutorialCollider, which runs only
        // while the flag is true.
        gameplay.character.isTutorialSlowActive = false;
        gameplay.character.isInputEnabled = true;

        gameplay.CloseTutorialScreen();

        GetComponent<Animator>().Stop();
    }
}
