// Stand-in for the PlayFab backend service: takes each client call, applies it to the shared accounts and answers on a later frame (from EngineLoop.OnFrame).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using PlayFab.SharedModels;
using UnityEngine;

namespace PlayFab.StandIn
{
    /// <summary>A failed call: the error code and message the client gets.</summary>
    public class BackendException : Exception
    {
        public readonly PlayFabErrorCode Code;

        public BackendException(PlayFabErrorCode code, string message) : base(message)
        {
            Code = code;
        }
    }

    /// <summary>
    /// The backend. Settings: GAME_BACKEND_DIR (the folder of accounts shared by every running
    /// copy; default "backend" under the current directory), GAME_BACKEND_OFFLINE ("1": every call
    /// fails with ServiceUnavailable, as when the server cannot be reached). Both are read at each call.
    /// </summary>
    public static partial class Backend
    {
        private static readonly object queueLock = new object();
        private static List<Action> answers = new List<Action>();

        /// <summary>The signed-in player of this program, or null before sign-in.</summary>
        public static string SessionPlayFabId { get; private set; }

        public static string Folder
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_BACKEND_DIR");
                return Path.GetFullPath(string.IsNullOrEmpty(dir) ? "backend" : dir);
            }
        }

        public static bool Offline
        {
            get { return Environment.GetEnvironmentVariable("GAME_BACKEND_OFFLINE") == "1"; }
        }

        /// <summary>Drops the session and every answer not yet delivered (tests, between scenes).</summary>
        public static void Reset()
        {
            lock (queueLock)
                answers = new List<Action>();
            SessionPlayFabId = null;
        }

        /// <summary>Takes (and removes) the pushes waiting for a player: what a push service would deliver to their device.</summary>
        public static List<PendingPush> TakePushes(string playFabId)
        {
            using (var tx = new BackendTransaction(Folder))
            {
                var account = tx.Get(playFabId);
                if (account == null || account.PendingPushes.Count == 0)
                    return new List<PendingPush>();
                var pushes = account.PendingPushes;
                account.PendingPushes = new List<PendingPush>();
                tx.Commit();
                return pushes;
            }
        }

        /// <summary>A copy of a stored account (null if there is none), for checks.</summary>
        public static Account GetAccount(string playFabId)
        {
            using (var tx = new BackendTransaction(Folder))
                return TitleContent.Copy(tx.Get(playFabId));
        }

        /// <summary>
        /// Runs one client call: the handler works on the stored accounts inside one locked
        /// transaction now; the answer (or error) reaches the callback at the start of a later frame.
        /// </summary>
        internal static void Call<TRequest, TResult>(string api, TRequest request, Action<TResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData, Func<BackendTransaction, TRequest, TResult> handler,
            bool needsSession = true, Action<TResult> beforeCallback = null)
            where TRequest : PlayFabRequestCommon where TResult : PlayFabResultCommon
        {
            Console.WriteLine("[PlayFab] " + api + " " + Describe(request));
            TResult result = null;
            PlayFabError error = null;
            if (Offline)
                error = NewError(PlayFabErrorCode.ServiceUnavailable, 503, "Cannot reach the backend (GAME_BACKEND_OFFLINE=1)");
            else if (request == null)
                error = NewError(PlayFabErrorCode.InvalidParams, 400, "The request is missing");
            else if (needsSession && SessionPlayFabId == null)
                error = NewError(PlayFabErrorCode.NotAuthenticated, 401, "Must be logged in to call this method");
            else
            {
                try
                {
                    using (var tx = new BackendTransaction(Folder))
                    {
                        result = handler(tx, request);
                        tx.Commit();
                    }
                }
                catch (BackendException e)
                {
                    error = NewError(e.Code, 400, e.Message);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[PlayFab] " + api + " crashed: " + e);
                    error = NewError(PlayFabErrorCode.InternalServerError, 500, e.Message);
                }
            }

            if (error != null)
            {
                error.CustomData = customData;
                Console.WriteLine("[PlayFab] " + api + " failed: " + error.Error + " " + error.ErrorMessage);
            }
            else
            {
                result.Request = request;
                result.CustomData = customData;
            }

            Enqueue(() =>
            {
                if (error != null)
                {
                    if (errorCallback != null) errorCallback(error);
                    return;
                }
                if (beforeCallback != null) beforeCallback(result);
                if (resultCallback != null) resultCallback(result);
            });
        }

        private static PlayFabError NewError(PlayFabErrorCode code, int httpCode, string message)
        {
            return new PlayFabError { Error = code, HttpCode = httpCode, HttpStatus = code.ToString(), ErrorMessage = message };
        }

        private static string Describe(object request)
        {
            try
            {
                var text = JsonConvert.SerializeObject(request, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                return text.Length > 300 ? text.Substring(0, 300) + "…" : text;
            }
            catch (Exception)
            {
                return request == null ? "null" : request.GetType().Name;
            }
        }

        private static void Enqueue(Action answer)
        {
            lock (queueLock)
                answers.Add(answer);
            // Subscribed again on every call, so an engine reset that clears the event does not lose answers.
            EngineLoop.OnFrame -= Deliver;
            EngineLoop.OnFrame += Deliver;
        }

        private static void Deliver()
        {
            List<Action> due;
            lock (queueLock)
            {
                if (answers.Count == 0) return;
                due = answers;
                answers = new List<Action>();
            }
            foreach (var answer in due)
            {
                try
                {
                    answer();
                }
                catch (Exception e)
                {
                    // As in Unity, an exception in one callback is logged and the rest go on.
                    Debug.LogError(e);
                }
            }
        }

        /// <summary>The signed-in player's account.</summary>
        internal static Account Me(BackendTransaction tx)
        {
            var account = tx.Get(SessionPlayFabId);
            if (account == null)
                throw new BackendException(PlayFabErrorCode.NotAuthenticated, "The session's player no longer exists");
            return account;
        }
    }
}
