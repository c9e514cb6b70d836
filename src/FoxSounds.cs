using UnityEngine;

/// <summary>
/// The fox's sounds; each plays only while sounds are on in the save.
/// </summary>
public class FoxSounds : MonoBehaviour
{
    [SerializeField]
    private AudioSource ice;
    [SerializeField]
    private AudioSource jump;
    [SerializeField]
    private AudioSource fall;
    [SerializeField]
    private AudioSource teleport;
    [SerializeField]
    private AudioSource taDam;
    [SerializeField]
    private AudioSource turn;
    [SerializeField]
    private AudioSource fast;
    [SerializeField]
    private AudioSource slow;

    /// <summary>
    /// Called on every slippery cell; the slide sound keeps playing until IceStop.
    /// </summary>
    public void IceStart()
    {
        if (!ice.isPlaying)
            Play(ice);
    }

    public void IceStop()
    {
        ice.Stop();
    }

    public void Jump() { Play(jump); }
    public void Fall() { Play(fall); }
    public void Teleport() { Play(teleport); }
    public void TaDam() { Play(taDam); }
    public void Turn() { Play(turn); }
    public void Fast() { Play(fast); }
    public void Slow() { Play(slow); }

    private void Play(AudioSource sound)
    {
        if (BaseGameManager<LevelGameManager>.GetInstance().GetSave().shotsEnabled)
            sound.Play();
    }
}
