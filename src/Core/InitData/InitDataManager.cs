using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Managers;
using Assets.Scripts.Tools;
using ZenleRix;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Core.InitData
{
    public class InitDataManager : Singleton<InitDataManager>
    {
        public bool IsInitDataDownloaded { get; private set; }

        public InitEvent<InitData> OnInitDataDownloaded = new InitEvent<InitData>();

        public InitData initData = new InitData();

        public bool downloadFromBackend;

        private void Start()
        {
            LoginManager.instance.OnLoginSuccess += InstanceOnOnLoginSuccess;
            LoginManager.instance.OnOfflineLogin += OnOfflineLogin;
            OnInitDataDownloaded += CheckCompatibility;
        }

        void CheckCompatibility(InitData data)
        {
            var storeVersion = String.Empty;
#if UNITY_ANDROID
            storeVersion = data.androidStoreAppversion;
#endif
            if (storeVersion.IsNullOrEmpty()) return;
            var serverVersion = new Version(storeVersion);
            var myVersion = new Version(BuildInfo.instance.ReleaseVersion);
            if (serverVersion > myVersion)
            {                                                
                OfflineManager.IsOutdated = OfflineManager.OfflineMode = true;
                ShowVersionNotSupported();
            }
        }

        public void ShowVersionNotSupported()
        {
            var confirmationPopUp = UIWindowManager.instance.GetWindow<UIWindowConfirmation>(UIWindowId.Confirmation);
            if (confirmationPopUp.isActiveAndEnabled)
            {
                StartCoroutine(WaitForWindow(confirmationPopUp));              
                return;
            }
            confirmationPopUp.Initialize(UIWindowConfirmation.Options.Ok | UIWindowConfirmation.Options.Cancel, Foundation.LocalizationService.Instance.Get("Update.Message", false), Foundation.LocalizationService.Instance.Get("Update.Title", false));
            confirmationPopUp.SetButtonCancel(OfflineGame, Foundation.LocalizationService.Instance.Get("Text.PracticeVsBot", false));
            confirmationPopUp.SetButtonOk(UpdateGame, Foundation.LocalizationService.Instance.Get("Update.Button", false));
            confirmationPopUp.OpenAndLock();
        }

        private IEnumerator WaitForWindow(UIWindowConfirmation window)
        {
            while (window.isActiveAndEnabled)
            {
                yield return 0;
            }
            ShowVersionNotSupported();
            yield break;
        }

        private void OfflineGame()
        {
            UIWindowManager.instance.GetWindow<UIWindowConfirmation>(UIWindowId.Confirmation).CloseAndUnLock();
            LoginManager.instance.Offline();
        }

        private void UpdateGame()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);            
        }

        private void OnOfflineLogin()
        {            
            var dataString = PlayerPrefs.GetString(OfflineManager.DataSetKey.InitData.ToString());
            initData = PlayFabSimpleJson.DeserializeObject<InitData>(dataString);            
            IsInitDataDownloaded = true;
            OnInitDataDownloaded.FireEvents(initData);
        }

        private void InstanceOnOnLoginSuccess()
        {
            Debug.Log("[InitDataManager] Init Data downloaded");

            if (downloadFromBackend)
            {
                ImportInitDataFromPlayFab();
            }
            else
            {
                IsInitDataDownloaded = true;
                OnInitDataDownloaded.FireEvents(initData);
            }
        }
        
        public void ImportInitDataFromPlayFab()
        {
            PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), GetTitleDataCallback, PlayFabCalls.OnPlayFabCallbackError);
        }

        private void GetTitleDataCallback(GetTitleDataResult result)
        {
             
            var titleData = result.Data;

            var type = initData.GetType();
            var fields = type.GetFields();

            // It is much easier to reset and populate a deserialized json object (of class InitData) than to call PopulateObject(initData, value)
            // since PopulateObject just overwrites or adds to existing one, which yields that newly deleted PlayFab key/value pairs remain 
            initData = new InitData();

            for (int i = 0; i < fields.Length; i++)
            {
                var field = fields[i];
                if (field.IsLiteral) continue;

                string value;
                if (titleData.TryGetValue(field.Name, out value))
                {
                    try
                    {
                        object deserializedValue = PlayFabSimpleJson.DeserializeObject(value, field.FieldType);
                        field.SetValue(initData, deserializedValue);
                    }
                    catch (Exception exception)
                    {
                        Debug.LogError("[InitDataManager] [GetTitleDataCallback] ERROR when deserializing " + field.Name + " " + exception);
                    }
                }
            }

            PlayerPrefs.SetString(OfflineManager.DataSetKey.InitData.ToString(), PlayFabSimpleJson.SerializeObject(initData));
            IsInitDataDownloaded = true;
            OnInitDataDownloaded.FireEvents(initData);
            Debug.Log("[InitDataManager] [GetTitleDataCallback] Import initData from PlayFab succeeded!");
        }

    }

}
