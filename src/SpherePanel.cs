/// <summary>
/// Panel shown on the sphere around the player (game over, victory, videos, questions,
/// statistics). The states move the player to its centre; subclasses extend Show.
/// </summary>
public class SpherePanel : BasePanel
{
}
