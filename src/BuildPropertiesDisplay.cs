/*
 * Fills the Text component on this object, once on Awake, with a brown rich-text block showing the
 * build version, development flag, build date and configuration name.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class BuildPropertiesDisplay : MonoBehaviour
{
    private Text textField;

    void Awake()
    {
        textField = GetComponent<Text>();
        textField.supportRichText = true;

        string txt = "<color=#a52a2aff><b>Version:</b> {0}\n\r" +
                     "<b>Build Type:</b> {1}\n\r" +
                     "<b>Build Date</b>: {2}\n\r" +
                     "<b>Build Configuration:</b> {3}</color>";

        // The format slots follow argument order; the development flag is a bool, so it prints as
        // True or False.
        textField.text = string.Format(txt, BuildProperties.BuildVersion, 
                                        BuildProperties.IsDevelopmentBuild,
                                        BuildProperties.BuildDate,
                                        BuildProperties.BuildConfigurationName);
    }
}
