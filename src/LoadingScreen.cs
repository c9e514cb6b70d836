/*
 * Loads the current level asynchronously behind a loading screen. Scene activation is held back
 * for minLoadingTime seconds, so the screen stays up at least that long even if loading finishes
 * sooner. OnEnable sets the tutorial background and the camera's noise effect by level id, and
 * shows a localized quote for ids 0 to 12.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

public class LoadingScreen : MonoBehaviour
{

    private const float minLoadingTime = 2.0f;

    [SerializeField]
    private List<string> quotes;

    [SerializeField]
    private Text textField;
	[SerializeField]
	private GameObject tutorialBackground;

    protected IEnumerator Start()
    {
        var async = BaseGameManager<LevelGameManager>.GetInstance().LoadLevelAsync();
        async.allowSceneActivation = false;
        yield return new WaitForSeconds(minLoadingTime);
        async.allowSceneActivation = true;
    }

    private void OnEnable()
    {
		NoiseAndScratches noiseAndScratches = Camera.main.GetComponent<NoiseAndScratches>();

		// Level 0 shows the tutorial background and turns off the noise effect; other levels hide
		// the background and turn it on. A camera without the effect is skipped.
		if (BaseGameManager<LevelGameManager>.GetInstance().LevelId == 0)
        {
			this.tutorialBackground.SetActive(true);
			if (noiseAndScratches) {
				noiseAndScratches.enabled = false;
			}
		}
		else
		{
			this.tutorialBackground.SetActive(false);
			if (noiseAndScratches) {
				noiseAndScratches.enabled = true;
			}
		}

        if (BaseGameManager<LevelGameManager>.GetInstance().LevelId >= 0 && BaseGameManager<LevelGameManager>.GetInstance().LevelId <= 12)
        {
            // Each id from 0 to 12 indexes quotes directly, so the list needs at least 13 keys.
            // Other ids leave the text unchanged.
            this.textField.text = BaseGameManager<LevelGameManager>.GetInstance().GetString(this.quotes[BaseGameManager<LevelGameManager>.GetInstance().LevelId]);
        }
    }

}
