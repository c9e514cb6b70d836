/*
 * Bobs the object vertically around the position it had at Start, following a sine of accumulated
 * time times speed, with amplitude yOffset.
 */
using UnityEngine;

public class YAnimator : MonoBehaviour
{
    public float passedTime;
    public float yOffset;
    public float speed;

    Vector3 normalPosition;

    void Start()
    {
        // The base position is captured only once, so each frame overwrites the whole position
        // from it.
        normalPosition = transform.position;
    }

    void Update()
    {
        passedTime += Time.deltaTime * speed;
        transform.position = normalPosition + Vector3.up * yOffset * Mathf.Sin(passedTime);
    }
}
