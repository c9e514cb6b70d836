/*
 * Plays the shot sound whenever any collider enters this trigger, and stops it on every frame in
 * which gameplay reports that the game is paused.
 */
using UnityEngine;

public class SoundCollider : MonoBehaviour
{
    [SerializeField]
    private Gameplay gameplay;

    [SerializeField]
    private AudioSource shot;

    private void OnEnable()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        shot.Play();
    }

    // Update is called once per frame
    void Update()
    {
        if (gameplay.IsGamePaused())
        {
            shot.Stop();
        }
    }
}
