/*
 * Spawns a fresh particle system from a prefab once the main character comes within radius, and
 * parents it under this object as the child WhalePS. The isStarted flag latches, so it spawns only
 * once until Restart clears the flag.
 */
using UnityEngine;

public class StartPS : MonoBehaviour
{
    [SerializeField]
    private GameObject psPrefab;

    private ParticleSystem ps;

    [SerializeField]
    private Character mainChar;

    [SerializeField]
    private float radius;

    private bool isStarted;

    // Use this for initialization
    void Start()
    {
        isStarted = false;
    }

    public void Restart ()
    {
        isStarted = false;
    }

    private void ResetPS ()
    {
        // Finds any earlier instance by its name. DestroyImmediate removes it at once, so it does
        // not remain alongside the new instance.
        Transform t = transform.FindChild("WhalePS");

        if (t != null)
        {
            DestroyImmediate(t.gameObject);
        }

        ps = Instantiate(psPrefab).GetComponent<ParticleSystem>();    
        ps.name = "WhalePS";
        ps.transform.parent = transform;
    }

	// Update is called once per frame
	void Update ()
    {
        // The check uses strict less-than, so a character exactly at radius does not trigger it.
        if ((transform.position - mainChar.transform.position).magnitude < radius && isStarted == false)
        {
            ResetPS();
            ps.playbackSpeed = 1.0f;
            isStarted = true;
        }
    }
}
