using UnityEngine.UI;

/// <summary>
/// Panel that shows one message (PopUpPanel and OtherPlayerLeftGame states).
/// </summary>
public class PopUpPanel : BasePanel
{
    public Text messageText;

    public override void ShowMessage(string message)
    {
        if (messageText != null)
        {
            messageText.text = message;
        }
    }
}
