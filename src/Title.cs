/*
 * Plays the AppearDisappear animation, which freezes when Appeared is called. Playback resumes
 * once the remaining lifetime no longer covers the remaining clip, and Finished destroys the
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class Title : MonoBehaviour
{
    [SerializeField]
    public Text textField;

    public float lifetime;

    private float currentPosition;

    private void OnEnable()
    {
        currentPosition = 0.0f;

        GetComponent<Animator>().Play("Base Layer.AppearDisappear");
    }

    private void Update()
    {
        currentPosition += Time.deltaTime;
        // Indexes the first clip on layer 0, so the layer must be playing a clip.
        float animationLength = GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.length;
        float animationTime = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime * animationLength;

        // Example: lifetime 5 with 4 seconds elapsed leaves 1. A 2 s clip frozen at 0.5 s has 1.5
        // s left, and 1 < 1.5, so playback resumes.
        if ((lifetime - currentPosition) < (animationLength - animationTime))
        {
            GetComponent<Animator>().speed = 1;
        }
    }

    private void Appeared()
    {
        GetComponent<Animator>().speed = 0.0f;
    }

    private void Finished()
    {
        Destroy(gameObject);
    }
}
