/*
 * Gives each player event its configured clip and plays it through the shared AudioManager, which
 * is fetched in Awake so these methods work once the object is awake; FinishSound lowers the music
 * volume before playing its clip.
 */
using UnityEngine;

public class PlayerSound : MonoBehaviour
{
    [SerializeField]
    private AudioClip jumpSound;
    [SerializeField]
    private AudioClip starSound;
    [SerializeField]
    private AudioClip fishSound;
    [SerializeField]
    private AudioClip springSound;
    [SerializeField]
    private AudioClip deadSound;
    [SerializeField]
    private AudioClip finishSound;

    private AudioManager AM;

    void Awake() {
        AM = AudioManager.Instance;
    }

    public void JumpSound() {
        AM.PlaySound(jumpSound);
    }

    public void StarSound() {
        AM.PlaySound(starSound);
    }

    public void FishSound() {
        AM.PlaySound(fishSound);
    }

    public void SpringSound() {
        AM.PlaySound(springSound);
    }

    public void DeadSound() {
        AM.PlaySound(deadSound);
    }

    public void FinishSound() {
        AM.LowMusicVolume();
        AM.PlaySound(finishSound);
    }
}
