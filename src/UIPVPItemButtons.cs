/*
 * Holds the PVP battle button handlers, which log their calls; the second button also sends an
 * item through the shared match manager.
 */
using UnityEngine;

// <summary>
// Display all the battle buttions in PVP MODE
// </summary>
public class UIPVPItemButtons : MonoBehaviour
{
    // ----------------------------------
    // Fields
    // ----------------------------------   
    private PVPComponent _PVPComponent;
    public GameObject cloudGo;
    /// <summary>
    /// Starts true; while it is false, Button02 returns before logging or sending anything.
    /// </summary>
    private bool flag = true;
    // ----------------------------------
    // Methods    
    // ---------------------------------- 
    public void Init(PVPComponent PVPComponent)
    {
        _PVPComponent = PVPComponent;
    }

    private void SetButtons()
    {

    }

    private void Button01()
    {
        Debug.Log("UIPVPItemButtons.Button01 called");
    }


    private void Button02()
    {
        if (!flag)
        {
            return;
        }      
        
        Debug.Log("UIPVPItemButtons.Button02 called");
        // Each permitted press sends the same fixed item identifier.
        Singleton<MatchManager>.instance.SendItem("104");

    }

    private void Button03()
    {
         Debug.Log("UIPVPItemButtons.Button03 called");
    }
}
