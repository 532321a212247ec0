/*
 * Repositions two HUD buttons each time the component is enabled, depending on screen width. On
 * screens 1920 pixels wide or narrower, the start/pause button goes one button-height below the
 * previous-wave button and the speed button one height below the menu button. On wider screens
 * both go back to the positions captured in OnEnable.
 */
using UnityEngine;

public class ButtonLayoutAdjuster : MonoBehaviour
{
    public RectTransform startPauseButton;
    public RectTransform speedButton;
    public RectTransform previousWaveButton;
    public RectTransform menuButton;

    private Vector3 originalStartPausePosition;
    private Vector3 originalSpeedPosition;

    private void OnEnable()
    {
        // Captured on every enable, before any adjustment, so these hold wherever the buttons sit
        // at that moment.
        originalStartPausePosition = startPauseButton.localPosition;
        originalSpeedPosition = speedButton.localPosition;
        AdjustButtonLayout();
    }

    private void AdjustButtonLayout()
    {
        const int width = 1920;

        if (Screen.width <= width)
        {
            float buttonHeight = previousWaveButton.rect.height;
            float buttonWidth = previousWaveButton.rect.width;
            
            startPauseButton.localPosition = new Vector3(previousWaveButton.localPosition.x, previousWaveButton.localPosition.y - buttonHeight, previousWaveButton.localPosition.z);
            // Also shifted right by one eighth of the previous-wave button's width; e.g. a
            // 160-wide button gives a 20-unit offset.
            speedButton.localPosition = new Vector3(menuButton.localPosition.x + buttonWidth / 8, menuButton.localPosition.y - buttonHeight, menuButton.localPosition.z);
        }
        else
        {
            startPauseButton.localPosition = originalStartPausePosition;
            speedButton.localPosition = originalSpeedPosition;
        }
    }
}
