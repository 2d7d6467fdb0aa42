/*
 * Keeps this button's sprite in step with the AudioManager's IsMuted, setting it on Awake and
 * again after each toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class VolumeToggleButton : MonoBehaviour {
    [SerializeField] private Sprite musicOnSprite;
    [SerializeField] private Sprite musicOffSprite;
    private AudioManager AM;
    private Image myImage;
    void Awake()
    {
        myImage = GetComponent<Image>();
        AM = AudioManager.Instance;
        UpdateSprite();
    }

    private void UpdateSprite()
    {
        myImage.sprite = AM.IsMuted ? musicOffSprite : musicOnSprite;
    }

	public void ToggleVolumen () {
        // The toggle comes first, so UpdateSprite reads the new state.
        AM.ToggleVolumen();
        UpdateSprite();
	}
}
