/*
 * Runs the pause overlay. OnEnable starts its Animator at multiplier 1 and hides the main-menu
 * button on the tutorial level; Appeared then holds it at 0. Resume (also bound to Escape) and
 * LoadMM record a choice in buttonNumber and set the multiplier back to 1. Disappeared resumes
 * gameplay or loads the main menu from that choice.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pause : MonoBehaviour {

    [SerializeField]
    public Text percentText;

    [SerializeField]
    public Text attempt;

    [SerializeField]
    public Text record;

    [SerializeField]
    private Button mainMenuButton;

    /// <summary>
    /// -1 means no choice, so Disappeared does nothing; 0 resumes and 1 loads the main menu.
    /// </summary>
    private int buttonNumber = -1;

    private void OnEnable()
    {
        this.GetComponent<Animator>().SetFloat("SpeedMultiplier", 1.0f);

        this.mainMenuButton.gameObject.SetActive(
            BaseGameManager<LevelGameManager>.GetInstance().FindGameplay().levelID != (int)LevelGameManager.AllLevels.TUTORIAL
        );
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.Resume();
        }
    }

    public void Resume()
    {
        this.buttonNumber = 0;
        this.GetComponent<Animator>().SetFloat("SpeedMultiplier", 1.0f);
    }

    public void LoadMM()
    {
        this.buttonNumber = 1;
        this.GetComponent<Animator>().SetFloat("SpeedMultiplier", 1.0f);
    }

    public void Appeared()
    {
        this.GetComponent<Animator>().SetFloat("SpeedMultiplier", 0.0f);
    }

    public void Disappeared()
    {
        if (this.buttonNumber == 0)
        {
            BaseGameManager<LevelGameManager>.GetInstance().FindGameplay().Resume();
        }
        else if (this.buttonNumber == 1)
        {
            BaseGameManager<LevelGameManager>.GetInstance().LoadMainMenu();
        }
    }
    
}
