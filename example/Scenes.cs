// The host's scenes: registers the scene builders and the resources the scripts load, and starts
// the first scene, as the engine would on launch. A builder makes only the objects the scripts
// look up or bind, with the fields a scene file would set; there is no art.
using Assets.Scripts.GamePlay.Managers;
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        /// <summary>Registers everything and loads LoadingScene (build order: Loading 0, Menu 1, Game 2).</summary>
        public static void Start()
        {
            RegisterPopups();
            MenuScene.RegisterResources();
            GameScene.RegisterResources();
            Engine.RegisterScene("LoadingScene", BuildLoading);
            Engine.RegisterScene("MenuScene", MenuScene.Build);
            Engine.RegisterScene("GameScene", GameScene.Build);
            Engine.LoadScene("LoadingScene");
        }

        /// <summary>The NGUI root every scene has, with its camera.</summary>
        public static GameObject UIRoot()
        {
            GameObject root = Kit.Child(null, "UI Root");
            root.layer = 5;
            Kit.Child<Camera>(root, "Camera").gameObject.AddComponent<UICamera>();
            return root;
        }

        /// <summary>The global object with every manager component it fetches, and the loader of the menu.</summary>
        static void BuildLoading()
        {
            UIRoot();
            GameObject global = Kit.Child(null, "GlobalGameObject");
            global.AddComponent<GlobalGameObject>();
            global.AddComponent<GlobalPhotonNetworkManager>();
            global.AddComponent<UnityFacebookManager>();
            global.AddComponent<UnityAnalyticsIntegration>();
            global.AddComponent<UnityStandardAssets.ImageEffects.GenerateBlur>();
            global.AddComponent<MyKiiInitializeBehaviour>();
            global.AddComponent<UnityAdColonyManager>();
            global.AddComponent<AdmobManager>();
            UnityAdsManager ads = global.AddComponent<UnityAdsManager>();
            ads.androidGameId = ads.iosGameId = "ads";
            global.AddComponent<LocalNotificationManager>();
            global.AddComponent<LeaderboardsManager>();
            Kit.Child<LoadingBehaviour>(null, "Loading").sceneName = "MenuScene";
        }

        /// <summary>The popups and overlays that GlobalGameObject and the loading behaviours load by name.</summary>
        static void RegisterPopups()
        {
            GameObject confirm = Engine.Prefab("ConfirmationPopup");
            confirm.AddComponent<UIPanel>();
            ConfirmationPopup popup = confirm.AddComponent<ConfirmationPopup>();
            popup.messageLabel = Kit.Label(confirm, "Message", "Are you sure?");
            Kit.Button(confirm, "Yes", popup, "Yes", "Yes");
            Kit.Button(confirm, "No", popup, "No", "No");
            Engine.RegisterResource("ConfirmationPopup", confirm);

            GameObject message = Engine.Prefab("MessagePopup");
            message.AddComponent<UIPanel>();
            MessagePopup messagePopup = message.AddComponent<MessagePopup>();
            Kit.Set(messagePopup, "messageLbl", Kit.Label(message, "Message"));
            Kit.Button(message, "OK", messagePopup, "Close", "OK");
            Engine.RegisterResource("MessagePopup", message);

            GameObject sceneLoading = Engine.Prefab("SceneLoading");
            sceneLoading.AddComponent<UIPanel>();
            sceneLoading.AddComponent<SceneLoadingBehaviour>().dots = Kit.Label(sceneLoading, "Dots");
            Engine.RegisterResource("SceneLoading", sceneLoading);

            GameObject networkLoading = Engine.Prefab("NetworkLoading");
            networkLoading.AddComponent<UIPanel>();
            networkLoading.AddComponent<NetworkLoadingBehaviour>();
            Engine.RegisterResource("NetworkLoading", networkLoading);
        }
    }
}
