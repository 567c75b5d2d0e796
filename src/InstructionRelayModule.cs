using UnityEngine;

/// <summary>
/// One module of an instruction relay panel: its footprint on the 6x6 grid in cells, the name the
/// relay gives it, and the controls (buttons, dials, sliders) it carries.
/// </summary>
public class InstructionRelayModule : MonoBehaviour
{
    [Range(1, 6)]
    public int width = 1;
    [Range(1, 6)]
    public int height = 1;
    public string moduleName;
    /// <summary>
    /// Label showing the module name; may be left empty.
    /// </summary>
    public TextMesh moduleDisplay;

    private PuzzleInteractableController[] controllers;

    /// <summary>
    /// Shows the current module name on the display, on the second of its two lines as the relay
    /// does for one-line names.
    /// </summary>
    public void UpdateModuleName()
    {
        if (moduleDisplay != null)
        {
            moduleDisplay.text = "\n" + moduleName;
        }
    }

    /// <summary>
    /// The controllers under this module. The first call initialises each of them (id and target
    /// value) and makes this module their parent, so the relay can read controllerID, finalValue
    /// and parentModule.
    /// </summary>
    public PuzzleInteractableController[] GetListOfInteractableControllers()
    {
        if (controllers == null)
        {
            controllers = GetComponentsInChildren<PuzzleInteractableController>(true);
            foreach (PuzzleInteractableController controller in controllers)
            {
                controller.parentModule = this;
                controller.InitializeController();
            }
        }
        return controllers;
    }
}
