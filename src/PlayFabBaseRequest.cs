/*
 * Base for cloud-script calls: the function named by the action id runs on PlayFab, with this
 * request object itself passed as its parameter. The JSON result is deserialized into TResponse.
 * Call stores the callback, and in offline mode it hands that callback the offline response at
 * once. Otherwise success goes to ResultCallback, which runs the OnResponse hook before the
 * callback. Failure goes to ErrorCallback, which falls back to the offline response.
 */
using System;
using System.Collections;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using PlayFab.Json;

public class PlayFabBaseRequest<TResponse> where TResponse : class
{
  private Action<TResponse> onResponse;
  private string actionId;

  public PlayFabBaseRequest(string ActionId) { this.actionId = ActionId; }

  public void Call(Action<TResponse> onResponseAction = null)
  {
    // Kept in a field because the result and error callbacks run later; calling Call again on the
    // same instance replaces it.
    this.onResponse = onResponseAction;

    if (Assets.Scripts.Managers.OfflineManager.OfflineMode)
    {
      if (onResponse != null)
        onResponse(OnOfflineResponse());
    }
    else
    {
      PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest() { FunctionName = this.actionId, FunctionParameter = this }, new Action<ExecuteCloudScriptResult>(this.ResultCallback), new Action<PlayFabError>(this.ErrorCallback));
    }
  }

  private void ResultCallback(ExecuteCloudScriptResult result)
  {
    if (result.Logs != null && result.Logs.Count > 0)
      Debug.Log("ServerLog: " + string.Join("\n", result.Logs.Select(s => s.Message + "  " + s.Data).ToArray()));

    if(result.Error != null)
    {
      Debug.Log ("ServerError: " + result.Error.Error);
      Debug.Log ("Message: " + result.Error.Message);
      Debug.Log ("Stack: " + result.Error.StackTrace);
    }

    // Runs even when result.Error is set; a result that doesn't convert to TResponse yields null,
    // which OnResponse and the callback both receive.
    TResponse response = SimpleJsonInstance.ApiSerializerStrategy.DeserializeObject(result.FunctionResult, typeof(TResponse)) as TResponse;
    this.OnResponse(response);
    if (this.onResponse != null)
      this.onResponse(response);
  }

  private void ErrorCallback(PlayFabError error)
  {
    if (!string.IsNullOrEmpty(error.ErrorMessage))
    {
      Debug.Log("ErrrLog: " + error.ErrorMessage);

      // The NotAuthenticated check is reached only when an error message is present.
      if (error.Error == PlayFabErrorCode.NotAuthenticated)
        LoginManager.ReloadGame();
    }
    
    if (this.onResponse != null)
    {
      // The callback gets OnOfflineResponse, which is null unless a subclass overrides it;
      // OnResponse is not called on this path.
      this.onResponse(OnOfflineResponse());
    }
  }

  protected virtual void OnResponse(TResponse response)
  {
  }
  
  /// <summary>
  /// Override to supply the value used in offline mode and after failed calls.
  /// </summary>
  public virtual TResponse OnOfflineResponse()
  {
    return null;
  }
}
