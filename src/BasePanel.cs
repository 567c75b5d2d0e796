/*
 * Base for UI panels; every hook is an empty virtual that subclasses override.
 */
using UnityEngine;

public class BasePanel : MonoBehaviour
{

	public virtual void ShowMessage(string message)
	{
	}

    public virtual void Show()
    {        
    }

    public virtual void Hide()
    {        
    }

}
