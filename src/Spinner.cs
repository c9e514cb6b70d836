using UnityEngine;

/// <summary>
/// Spins this object around Y from horizontal swipes and lets it coast to a stop after release.
/// </summary>
public class Spinner : MonoBehaviour
{

	[SerializeField]
	private float rotationSpeed = 10;

	[SerializeField]
	private float lerpSpeed = 1;

	// current step max speed
	private Vector3 theSpeed = new Vector3();

	// average speed on X
	private Vector3 avgSpeed = new Vector3();

	bool isDragging = false;

	private Vector3 targetSpeedX;

	//Runs every frame
	private void Update()
	{
		//how many fingers are touching the screen?
		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)
		{
			//add speed on moving phase to "theSpeed" and slow it down with Time
			theSpeed = new Vector3(-Input.GetTouch(0).deltaPosition.x / Time.deltaTime * 0.0008f, 0, 0);

			//average speed
			this.avgSpeed = Vector3.Lerp(this.avgSpeed, this.theSpeed, Time.deltaTime * 5f);
			isDragging = true;
		}
		else
		{
			if (Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					// A new touch stops the spin at once.
					isDragging = false;
					theSpeed = new Vector3();
					avgSpeed = new Vector3();
				}
			}

			if (isDragging)
			{
				this.theSpeed = this.avgSpeed;
				isDragging = false;
			}

			//Make theVel slow down by Lerping
			float lerp = Time.deltaTime * lerpSpeed;
			// Ease the speed toward zero each frame so it decays smoothly.
			this.theSpeed = Vector3.Lerp(theSpeed, Vector3.zero, lerp);
		}

		//Rotate the object
		for (int i = 0; i < transform.childCount; i++)
		{
			// Children turn the opposite way by the same amount, which keeps them facing the same
			// way in world space.
			this.transform.GetChild(i).transform.Rotate(new Vector3(0, -theSpeed.x * rotationSpeed, 0));
		}

		transform.Rotate(new Vector3(0, theSpeed.x * rotationSpeed, 0));
	}
}
