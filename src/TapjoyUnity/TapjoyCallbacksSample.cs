/*
 * Supplies Tapjoy's runtime callbacks with an empty Fyber user id.
 */
using UnityEngine;

namespace TapjoyUnity {
    
    public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
    {
        override public string GetFyberUserId ()
        {
            return string.Empty;
        }
    }
}
