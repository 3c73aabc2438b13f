/*
 * Shared PlayFab error callback that logs the error code, message and details joined with no
 * separators.
 */
using PlayFab;
using UnityEngine;

public static class PlayFabCalls
{
    public static void OnPlayFabCallbackError(PlayFabError error)
    {
        Debug.LogError( "PlayFab error: " + error.Error + error.ErrorMessage + error.ErrorDetails);
    }
}
