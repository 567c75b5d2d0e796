/// <summary>
/// Local axis that a SlideRotationProperty turns its object about.
/// </summary>
public enum RotationAxis
{
    X,
    Y,
    Z
}
