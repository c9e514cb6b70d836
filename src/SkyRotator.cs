/*
 * Turns the sky about the character's right axis by speed degrees per unit the character travels,
 * and in gradient mode advances the material's _FogOffsetY by the same amount. Restart returns
 * both to their values from Start.
 */
using UnityEngine;

public class SkyRotator : MonoBehaviour
{
    [SerializeField]
    private Character character;
    [SerializeField]
    public float speed = 2f;

    [SerializeField]
    public GameObject starPrefab;

    [SerializeField]
    public int starAmount = 40;

    [SerializeField]
    public float radius = 300f;

    [SerializeField]
    bool isGradientRotator;

    float startOffsetPos;
    float currentPos;
    Vector3 prevPos;
    Quaternion startRot;

    void Start()
    {
        prevPos = character.transform.position;
        startRot = transform.rotation;

        if (isGradientRotator && GetComponent<Renderer>())
        {
            Material material = GetComponent<Renderer>().material;

            startOffsetPos = material.GetFloat("_FogOffsetY");
            currentPos = startOffsetPos;
        }
    }

    public void Restart()
    {
        // Resetting prevPos keeps the jump back to the start from counting as travel.
        prevPos = character.transform.position;
        transform.rotation = startRot;

        if (isGradientRotator && GetComponent<Renderer>())
        {
            Material material = GetComponent<Renderer>().material;

            material.SetFloat("_FogOffsetY", startOffsetPos);
            currentPos = startOffsetPos;
        }
    }

    void Update()
    {
        Vector3 offset = character.transform.position - prevPos;
        prevPos = character.transform.position;

        Quaternion prevTransform = transform.rotation;
		// Only distance counts, not direction: speed 2 and a 0.5-unit step give 1 degree. The
		// angle-axis quaternion is turned into Euler angles, which Rotate applies back as the same
		// world-space rotation.
		Vector3 rotDiff = Quaternion.AngleAxis(speed * offset.magnitude, character.transform.right).eulerAngles;
        transform.Rotate(rotDiff, Space.World);

        currentPos += speed * offset.magnitude;

        if (isGradientRotator && GetComponent<Renderer>())
        {
            Material material = GetComponent<Renderer>().material;

            material.SetFloat("_FogOffsetY", currentPos);
        }
    }
}
