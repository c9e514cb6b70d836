using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;

    [SerializeField]
    private bool isEnabled;

    void Update()
    {
        // Moving average: each frame closes 10% of the gap. A 0.016 average and a 0.026 frame give
        // 0.017.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
    }
}
