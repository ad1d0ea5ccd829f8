/*
 * Fires onChanged when a Vector2 differs from the previous call on an enabled axis. Each axis is
 * compared after CutAfter with that axis's digit count.
 */
using UnityEngine;
using UnityEngine.Events;


public class Vector2ChangeFilter : MonoBehaviour {
    
    ///<summary> The digit number behind comma the value of Left/Right values is checked </summary>
    public bool checkX = true;
    public int xDigits = 3;
    public bool checkY = true;
    public int yDigits = 3;

    public UnityEvent onChanged;

    Vector2 mLastValue = Vector2.zero;

    public void NewValues(Vector2 values) {
        // A disabled axis adds false, so turning both off means the event never fires.
        if((checkX ? values.x.CutAfter(xDigits) != mLastValue.x.CutAfter(xDigits) : false )
            || (checkY ? values.y.CutAfter(yDigits) != mLastValue.y.CutAfter(yDigits) : false)) {

            onChanged.Invoke();      
        }  
        
        // Stored every call, so each call is compared with the one before; the first call is
        // compared with zero.
        mLastValue = values;
    }
}
