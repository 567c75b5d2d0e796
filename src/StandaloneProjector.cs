/*
 * Cycles through projectorScreenHelper.easySlides with the previous and next buttons. It shows one
 * slide at a time, wraps at both ends and plays a press sound. Start subscribes to both buttons
 * and then calls the next handler once to go from none shown to slide 0.
 */
using UnityEngine;

public class StandaloneProjector : MonoBehaviour
{
    [SerializeField]
    private XmasProjectorHelper projectorHelper;
    [SerializeField]
    private XmasProjectorScreen projectorScreenHelper;

    /// <summary>
    /// -1 means no slide is shown yet. Calling the previous handler while it is still -1 would
    /// index out of range.
    /// </summary>
    private int currentSlideIndex = -1;
	// Use this for initialization
	void Start()
    {
        projectorHelper.previousButton.OnButtonPressed += OnProjectorPreviousSlide;
        projectorHelper.nextButton.OnButtonPressed += OnProjectorNextSlide;

        OnProjectorNextSlide(projectorHelper.nextButton);
	}

    private void OnProjectorPreviousSlide(ClickableButton button)
    {
        var easySlides = projectorScreenHelper.easySlides;
        var currentSlide = easySlides[currentSlideIndex];
        currentSlide.Hide();
        currentSlideIndex--;
        // Stepping back from slide 0 wraps to the last slide.
        if (currentSlideIndex < 0)
        {
            currentSlideIndex = easySlides.Count - 1;
        }
        var previousSlide = easySlides[currentSlideIndex];
        previousSlide.Show();
        AkSoundEngine.PostEvent(AK.EVENTS.PLAY_PZ1_KP_BUTTON_PRESS, button.gameObject);
    }

    private void OnProjectorNextSlide(ClickableButton button)
    {
        var easySlides = projectorScreenHelper.easySlides;
        if (currentSlideIndex >= 0 && currentSlideIndex < easySlides.Count)
        {
            var previousSlide = easySlides[currentSlideIndex];
            previousSlide.Hide();
        }

        // With 5 slides, 4 steps to 0. easySlides must not be empty, or this modulo divides by
        // zero.
        currentSlideIndex = (currentSlideIndex + 1) % easySlides.Count;
        if (currentSlideIndex >= 0 && currentSlideIndex < easySlides.Count)
        {
            var nextSlide = easySlides[currentSlideIndex];
            nextSlide.Show();
        }
        AkSoundEngine.PostEvent(AK.EVENTS.PLAY_PZ1_KP_BUTTON_PRESS, button.gameObject);
    }
}
