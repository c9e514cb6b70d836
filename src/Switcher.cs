/*
 * When currentState is true, sets the SpeedMP float to -1 and plays the Switcher state from
 * normalized time 1. Otherwise it sets SpeedMP to 1 and plays from time 0.
 */
using UnityEngine;

public class Switcher : MonoBehaviour 
{
    public bool currentState = true;

    public void Clicked()
    {
        if (currentState)
        {
            GetComponent<Animator>().SetFloat("SpeedMP", -1);
            gameObject.GetComponent<Animator>().Play("Base Layer.Switcher", 0, 1);
        }
        else 
        {
            GetComponent<Animator>().SetFloat("SpeedMP", 1);
            GetComponent<Animator>().Play("Base Layer.Switcher", 0, 0);
        }
    }
}
