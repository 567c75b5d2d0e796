/*
 * Scrolls a credits content rect upward from below its anchor to its resting position, and sends
 * the back action to the current credits game state.
 */
using GameState.LockedInStates;
using UnityEngine;

public class CreditsPanel : BasePanel
{
    public RectTransform contentPanel;

    public UnityEngine.UI.ScrollRect scrollRect;

    public float speed = 0.01f;

    public void Cancel()
    {
        GameFlowManager.Instance.GetCurrentStateAs<CreditsState>().Back();
    }

    private void OnEnable()
    {
        
        // Forces a layout pass so rect.height reflects the content before it is read.
        Canvas.ForceUpdateCanvases();

        Vector2 contentPos = contentPanel.anchoredPosition;
        // Starts the content one full height below the anchor.
        contentPos.y = -contentPanel.rect.height;

        contentPanel.anchoredPosition = contentPos;
    }

    void FixedUpdate()
    {
        Canvas.ForceUpdateCanvases();

        Vector2 contentPos = contentPanel.anchoredPosition;
        // The rate is height*speed per second, so a full pass takes 1/speed seconds whatever the
        // height. At 0.01 that is 100 s.
        contentPos.y += contentPanel.rect.height * speed * Time.deltaTime;

        // Positions past zero are thrown away, so the content stops at its resting place.
        if (contentPos.y <= 0)
        {
            contentPanel.anchoredPosition = contentPos;
        }
    }
}
