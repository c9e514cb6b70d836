/*
 * Spins the object about its local Y axis, speed degrees per second, starting from zero.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    [SerializeField]
    private float speed = 1f;
    private float angleY;

    void Start()
    {
        angleY = 0f;
    }

    void Update()
    {
        angleY += Time.deltaTime * speed;
        transform.localRotation = Quaternion.Euler(0f, angleY, 0f);
    }
}
