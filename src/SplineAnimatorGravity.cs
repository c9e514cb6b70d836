/*
 * On each physics step, pushes the rigidbody with a force along the vector returned by
 * spline.GetShortestConnection, scaled like inverse-square gravity by gravityConstant and mass.
 */
using UnityEngine;

public class SplineAnimatorGravity : MonoBehaviour
{
    public Spline spline;
    public float gravityConstant = 9.81f;
    public int iterations = 5;

    void FixedUpdate()
    {
        if (GetComponent<Rigidbody>() == null || spline == null)
            return;

        Vector3 dir = spline.GetShortestConnection(GetComponent<Rigidbody>().position, iterations);

        // Multiplying dir by |dir|^-3 leaves a vector of length 1/|dir|². At distance 2 the force
        // is 9.81·mass/4.
        GetComponent<Rigidbody>().AddForce(dir * (Mathf.Pow(dir.magnitude, -3) * gravityConstant * GetComponent<Rigidbody>().mass));
    }
}
