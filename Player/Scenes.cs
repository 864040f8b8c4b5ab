// The scenes and prefabs the Unity player would load, built from the project's own components:
// scene 0 (the boot scene), the main scene and the prefabs LocalAddressables names, registered
// with the player loop and the Addressables stand-in.
using System;
using System.Linq;
using Baking.AutoAuthoring;
using TMPro;
using Unity.Entities;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VFX;
using UnityEngine.Video;
using Zenject;

namespace Player
{
    public static class Scenes
    {
        public const string MainScene = "Assets/Scenes/Main.unity";

        public static void Register()
        {
            PlayerLoopRunner.RegisterScene(0, "Boot", _ => BuildBoot());
            PlayerLoopRunner.RegisterAddressableScene(MainScene, _ => BuildMain());
            PlayerLoopRunner.RegisterPrefab("Prefabs/Authenticator", BuildAuthenticator);
        }

        /// <summary>
        /// Registers the scenes, then does the player's start: the [RuntimeInitializeOnLoadMethod]
        /// methods and scene 0.
        /// </summary>
        public static void Start()
        {
            Register();
            DefaultWorldInitialization.Initialize("Default World");
            PlayerLoopRunner.Boot(typeof(AppInitializer).Assembly);
        }

        private static void BuildBoot()
        {
            var scene = new SceneBuilder();
            scene.Root<SceneContext>();
            var initializer = scene.Root<AppInitializer>();
            var canvas = scene.Root("IntroCanvas", typeof(Canvas));
            var animation = new GameObject("Animation", typeof(RectTransform));
            animation.transform.SetParent(canvas.transform, false);
            ((RectTransform)animation.transform).sizeDelta = new Vector2(1920, 1080);
            var intro = new GameObject("Intro", typeof(VideoPlayer), typeof(AudioSource));
            intro.transform.SetParent(animation.transform, false);
            var introFast = new GameObject("IntroFast", typeof(VideoPlayer));
            introFast.transform.SetParent(animation.transform, false);
            var loading = scene.Root("LoadingVideo", typeof(VideoPlayer));

            SceneBuilder.Set(initializer, "_canvas", canvas);
            SceneBuilder.Set(initializer, "_animationRectTf", animation.transform);
            SceneBuilder.Set(initializer, "_appAnimationVP", intro.GetComponent<VideoPlayer>());
            SceneBuilder.Set(initializer, "_appAnimationVPFast", introFast.GetComponent<VideoPlayer>());
            SceneBuilder.Set(initializer, "_loadingVP", loading.GetComponent<VideoPlayer>());
            SceneBuilder.Set(initializer, "_appAnimationVideoPauseTimeFast", 1f);
            SceneBuilder.Set(initializer, "_appAnimationVideoPauseTime", 2f);
            SceneBuilder.Set(initializer, "_appAnimationVideoFinishTime", 4f);
            initializer.sceneAddress = MainScene;
            scene.Finish();
        }

        private static void BuildMain()
        {
            var scene = new SceneBuilder();
            var context = scene.Root("SceneContext", typeof(SceneContext), typeof(GameInstaller), typeof(PrefabsInstaller));
            var sceneContext = context.GetComponent<SceneContext>();
            // AppInitializer runs this context before it activates the scene.
            sceneContext.autoRun = false;
            sceneContext.Installers.Add(context.GetComponent<GameInstaller>());
            sceneContext.Installers.Add(context.GetComponent<PrefabsInstaller>());
            var camera = scene.Root("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            scene.Root<SplashScreenController>("SplashScreen");
            BuildPopUps(scene.Root<UI.PopUpManager>("PopUps"));

            // The menu and the views the managers open go on one canvas; the login view gets its own.
            var canvas = scene.Root("Canvas", typeof(Canvas));
            var menu = Child(canvas.transform, "Menu", new[] { typeof(MenuManager) }).GetComponent<MenuManager>();
            SceneBuilder.Set(menu, "_canvas", canvas.GetComponent<Canvas>());
            var items = Child(menu.transform, "_menuItems");
            SceneBuilder.Set(menu, "_menuItems", items);
            SceneBuilder.Set(menu, "_loginButton", Button(items.transform, "_loginButton", "Login"));
            SceneBuilder.Set(menu, "_myProfileButton", Button(items.transform, "_myProfileButton", "My profile"));
            SceneBuilder.Set(menu, "_otherProfileButton", Button(items.transform, "_otherProfileButton", "Profile"));
            SceneBuilder.Set(menu, "_adMakerButton", Button(items.transform, "_adMakerButton", "Post an ad"));
            var ui = scene.Root<UI.UIManager>("UI");
            SceneBuilder.Set(ui, "_autheCanvas", scene.Root("AuthCanvas", typeof(Canvas)).GetComponent<Canvas>());

            // The star systems read the camera and the stars' alignment through WorldManager.
            BuildWorld(scene, scene.Root<WorldManager>("World"));
            // Last, so the managers it calls in its Awake are there.
            scene.Root<AppManager>();
            scene.Finish();
        }

        /// <summary>
        /// The universe under World: the star field's authorings (as a subscene bakes them), the
        /// pooled feed panels the stars turn into, the sponsored ads, the panel's detail canvas and
        /// the managers that run them.
        /// </summary>
        private static void BuildWorld(SceneBuilder scene, WorldManager world)
        {
            var ecs = Child(world.transform, "Stars", new[] { typeof(StarsSpawnerAuthoring), typeof(MediaSpawnerAuthoring), typeof(StarsMediasSwaperAuthoring) });
            var stars = ecs.GetComponent<StarsSpawnerAuthoring>();
            stars.ComponentData = new Components.StarsSpawner { count = 2000, envairementRadius = 1500 };
            stars.SetEntityReference("prefab", PlayerLoopRunner.BuildPrefab(() => new GameObject("Star", typeof(MeshFilter), typeof(MeshRenderer))));
            var medias = ecs.GetComponent<MediaSpawnerAuthoring>();
            medias.ComponentData = new Components.MediaSpawner { count = 20 };
            medias.SetEntityReference("prefab", PlayerLoopRunner.BuildPrefab(() => new GameObject("Media", typeof(MeshFilter), typeof(MeshRenderer))));

            // The feed panels: the pool's children, which the swiping mode also moves.
            var swaper = Child(world.transform, "MediasSwaper", new[] { typeof(WorldMediasSwaper) }).GetComponent<WorldMediasSwaper>();
            var pool = Child(swaper.transform, "Medias", new[] { typeof(WorldMediaObjectsPooler) });
            SceneBuilder.Set(swaper, "_mediasTransform", pool.transform);
            SceneBuilder.Set(swaper, "_mediasDefaultParent", swaper.transform);
            Child(Child(swaper.transform, "_swipeVFXParent", active: false).transform, "Swipe", new[] { typeof(VisualEffect) });
            for (var i = 0; i < 20; i++)
                Panel<WorldMediaObjectController>(pool.transform, "WorldMedia");

            var ads = Child(world.transform, "SingleAds", new[] { typeof(WorldSingleAdsManager) }).GetComponent<WorldSingleAdsManager>();
            var adsPool = new MonoPooler<WorldSingleMediaObjectController>();
            SceneBuilder.Set(adsPool, "_instances", Enumerable.Range(0, 3).Select(_ => Panel<WorldSingleMediaObjectController>(ads.transform, "SingleAd")).ToList());
            ((ISerializationCallbackReceiver)adsPool).OnAfterDeserialize();
            SceneBuilder.Set(ads, "_medasPooler", adsPool);
            SceneBuilder.Set(ads, "_startDistanceFromGalaxyCentre", new MinMax(60, 120));
            SceneBuilder.Set(ads, "_scale", new Vector3(10, 10, 10));
            SceneBuilder.Set(ads, "_scaleAnimDuration", 1f);

            var details = Child(world.transform, "WorldMediaCanvas", new[] { typeof(RectTransform), typeof(Canvas), typeof(WorldMediaCanvasController) }, false);
            SceneBuilder.Set(details.GetComponent<WorldMediaCanvasController>(), "_defaultPrent", world.transform);
            scene.Root<MediaManager>();
            scene.Root<VideoManager>();
        }

        /// <summary>
        /// A media panel, saved inactive: its renderer (whose visibility it follows), the video
        /// player its cacher registers, and a hidden trail effect.
        /// </summary>
        private static T Panel<T>(Transform parent, string name) where T : WorldMediaObjectController
        {
            var panel = Child(parent, name, new[] { typeof(MeshFilter), typeof(MeshRenderer), typeof(T), typeof(WorldVideoCacher), typeof(WorldMediaInertialRotator) }, false);
            var controller = panel.GetComponent<T>();
            var video = Child(panel.transform, "_videoPlayer", new[] { typeof(VideoPlayer), typeof(AudioSource) }).GetComponent<VideoPlayer>();
            SceneBuilder.Set(controller, "_videoPlayer", video);
            SceneBuilder.Set(controller, "_audioSource", video.GetComponent<AudioSource>());
            SceneBuilder.Set(controller, "_meshRenderer", panel.GetComponent<MeshRenderer>());
            SceneBuilder.Set(controller, "_meshFilter", panel.GetComponent<MeshFilter>());
            SceneBuilder.Set(panel.GetComponent<WorldVideoCacher>(), "_videoPlayer", video);
            var rotator = panel.GetComponent<WorldMediaInertialRotator>();
            SceneBuilder.Set(rotator, "_worldMediaObjectController", controller);
            SceneBuilder.Set(rotator, "_speed", 1f);
            SceneBuilder.Set(rotator, "_acceleration", 1f);
            var adText = Child(panel.transform, "_adText", new[] { typeof(TextMeshPro) }, false);
            adText.GetComponent<TextMeshPro>().text = "AD";
            SceneBuilder.Set(controller, "_adText", adText.transform);
            Child(panel.transform, "Trail", new[] { typeof(VisualEffect) }, false);
            if (typeof(T) == typeof(WorldSingleMediaObjectController))
                panel.AddComponent<LookToCamOnBecameVisible>();
            return controller;
        }

        /// <summary>
        /// The login view: the login form shows first, the other forms wait hidden.
        /// </summary>
        private static GameObject BuildAuthenticator()
        {
            var prefab = new SceneBuilder();
            var root = prefab.Root("Authenticator", typeof(RectTransform), typeof(AuthenticationManager), typeof(Utility.AddressableReleaser));
            var manager = root.GetComponent<AuthenticationManager>();
            var verification = View<SignUpVerificationViewController>(root, "Verification", false);
            foreach (var (field, label) in new[] { ("_confirmButton", "Confirm"), ("_backButton", "Back"), ("_resendCodeButton", "Send the code again") })
                SceneBuilder.Set(verification, field, Button(verification.transform, field, label));

            var loginer = View<Loginer>(root, "_loginer", true);
            Password(loginer, "_passwordInput");
            foreach (var (field, label) in new[] { ("_loginButton", "Login"), ("_registerViewOpenerButton", "Register"), ("_forgotPasswordButton", "Forgot password?"),
                ("_privacyPolicyOpenerButton", "Privacy policy"), ("_termsAndConditionsOpenerButton", "Terms and conditions") })
                SceneBuilder.Set(loginer, field, Button(loginer.transform, field, label));
            var privacyPolicy = Document(root, "PrivacyPolicy", "Privacy policy");
            var terms = Document(root, "TermsAndConditions", "Terms and conditions");
            SceneBuilder.Set(loginer, "_privacyPolicyView", privacyPolicy);
            SceneBuilder.Set(loginer, "_termsAndConditionsView", terms);
            var agreement = Child(root.transform, "_privacyPolicy", new[] { typeof(TextMeshProUGUI), typeof(PrivacyPolicyOpener) });
            agreement.GetComponent<TextMeshProUGUI>().text = "By continuing you accept our <link=\"privacy\">Privacy policy</link> and <link=\"terms\">Terms and conditions</link>";
            SceneBuilder.Set(manager, "_privacyPolicy", agreement.GetComponent<TextMeshProUGUI>());
            SceneBuilder.Set(agreement.GetComponent<PrivacyPolicyOpener>(), "_privacyPolicy", privacyPolicy);
            SceneBuilder.Set(agreement.GetComponent<PrivacyPolicyOpener>(), "_termsAndConditions", terms);

            var register = View<Register>(root, "_register", false);
            SceneBuilder.Set(register, "_verificator", verification);
            Password(register, "_passwordInput");
            Password(register, "_confirmPasswordInput");
            foreach (var (field, label) in new[] { ("_registerButton", "Register"), ("_loginViewOpenerButton", "Login"), ("_termsAndConditionsOpenerButton", "Terms and conditions") })
                SceneBuilder.Set(register, field, Button(register.transform, field, label));
            SceneBuilder.Set(register, "_termsAndConditionsView", terms);

            var changePassword = View<ChangePasswordViewController>(root, "_changePasswordView", false);
            SceneBuilder.Set(manager, "_changePasswordView", changePassword.gameObject);
            Password(changePassword, "m_PasswordField").onValueChanged.AddPersistentListener(changePassword.OnValueChanged);
            Password(changePassword, "m_ConfirmPasswordField").onValueChanged.AddPersistentListener(changePassword.OnValueChanged);
            Button(changePassword.transform, "Confirm", "Confirm").onClick.AddPersistentListener(changePassword.ConfirmButtonClickHandler);
            SceneBuilder.Set(changePassword, "m_InputDisabler", Child(changePassword.transform, "m_InputDisabler", active: false));

            var forgotPassword = View<ForgotPasswordViewController>(root, "m_ForgotPasswordView", false);
            SceneBuilder.Set(manager, "m_ForgotPasswordView", forgotPassword.gameObject);
            SceneBuilder.Set(forgotPassword, "m_Verificator", verification);
            SceneBuilder.Set(forgotPassword, "m_NewPasswordViewController", changePassword);
            SceneBuilder.Set(forgotPassword, "_loginButton", Button(forgotPassword.transform, "_loginButton", "Login"));
            var username = Child(forgotPassword.transform, "m_Username", new[] { typeof(TMP_InputField) }).GetComponent<TMP_InputField>();
            username.onValueChanged.AddPersistentListener(forgotPassword.UsernameInputFieldOnValueChanged);
            SceneBuilder.Set(forgotPassword, "m_Username", username);
            Button(forgotPassword.transform, "Continue", "Continue").onClick.AddPersistentListener(forgotPassword.ContinueButtonClickHandler);
            SceneBuilder.Set(forgotPassword, "m_InputDisabler", Child(forgotPassword.transform, "m_InputDisabler", active: false));

            SceneBuilder.Set(manager, "_skipAuthenticationButton1", Button(loginer.transform, "_skipAuthenticationButton1", "Skip"));
            SceneBuilder.Set(manager, "_skipAuthenticationButton2", Button(register.transform, "_skipAuthenticationButton2", "Skip"));
            return prefab.Finish();
        }

        /// <summary>
        /// A document view over the login view, closed by its button.
        /// </summary>
        private static GameObject Document(GameObject root, string name, string title)
        {
            var view = Child(root.transform, name, new[] { typeof(RectTransform), typeof(Disabler) }, false);
            Child(view.transform, "Title", new[] { typeof(TextMeshProUGUI) }).GetComponent<TextMeshProUGUI>().text = title;
            SceneBuilder.Set(view.GetComponent<Disabler>(), "m_ObjectsToDisable", new[] { view });
            Button(view.transform, "Close", "Close").onClick.AddPersistentListener(view.GetComponent<Disabler>().DisableGameobjects);
            return view;
        }

        private static T View<T>(GameObject root, string name, bool active) where T : Component =>
            Child(root.transform, name, new[] { typeof(RectTransform), typeof(T) }, active).GetComponent<T>();

        /// <summary>
        /// A password field with its show/hide button beside it.
        /// </summary>
        private static TMP_InputField Password(Component view, string field)
        {
            var input = Child(view.transform, field, new[] { typeof(TMP_InputField) }).GetComponent<TMP_InputField>();
            SceneBuilder.Set(view, field, input);
            var shower = Child(view.transform, field + "Shower", new[] { typeof(Image), typeof(Button), typeof(PasswordInputFieldShower) });
            SceneBuilder.Set(shower.GetComponent<PasswordInputFieldShower>(), "m_InputField", input);
            return input;
        }

        /// <summary>
        /// The pop-ups start hidden, as they are saved; PopUpManager and PopUpController show them.
        /// </summary>
        private static void BuildPopUps(UI.PopUpManager popUps)
        {
            foreach (var field in new[] { "_uiInputDisabler", "_inputDisablerTransparent", "_inputDisablerTranslucent", "_simpleLoader" })
                SceneBuilder.Set(popUps, field, Child(popUps.transform, field, active: false));
            var popUp = Child(popUps.transform, "PopUp", new[] { typeof(RectTransform), typeof(UI.PopUpController) }, false).GetComponent<UI.PopUpController>();
            SceneBuilder.Set(popUps, "_popUpController", popUp);
            var view = Child(popUp.transform, "_view", new[] { typeof(RectTransform) });
            SceneBuilder.Set(popUp, "_view", view.transform);
            SceneBuilder.Set(popUp, "_title", Child(view.transform, "_title", new[] { typeof(TextMeshProUGUI) }).GetComponent<TextMeshProUGUI>());
            SceneBuilder.Set(popUp, "_description", Child(view.transform, "_description", new[] { typeof(TextMeshProUGUI) }).GetComponent<TextMeshProUGUI>());
            SceneBuilder.Set(popUp, "_okButton", Button(view.transform, "_okButton", "Ok"));
            SceneBuilder.Set(popUp, "_cancelButton", Button(view.transform, "_cancelButton", "Cancel"));
            SceneBuilder.Set(popUp, "_verticalLine", Child(view.transform, "_verticalLine"));
            SceneBuilder.Set(popUp, "_backgroundButton", Child(popUp.transform, "_backgroundButton", new[] { typeof(Button) }).GetComponent<Button>());
            SceneBuilder.Set(popUps, "_disappearingPopUpPrefab", PlayerLoopRunner.BuildPrefab(() =>
            {
                var toast = new GameObject("Toast", typeof(RectTransform), typeof(DisappearingPopUp));
                var background = Child(toast.transform, "_background", new[] { typeof(Image) });
                SceneBuilder.Set(toast.GetComponent<DisappearingPopUp>(), "_background", background.GetComponent<Image>());
                SceneBuilder.Set(toast.GetComponent<DisappearingPopUp>(), "_description", Child(background.transform, "_description", new[] { typeof(TextMeshProUGUI) }).GetComponent<TextMeshProUGUI>());
                return toast;
            }).GetComponent<DisappearingPopUp>());
        }

        public static GameObject Child(Transform parent, string name, Type[] components = null, bool active = true)
        {
            var child = new GameObject(name, components ?? Type.EmptyTypes);
            child.transform.SetParent(parent, false);
            child.SetActive(active);
            return child;
        }

        /// <summary>
        /// A button with its label, a text child as the saved views have it.
        /// </summary>
        public static Button Button(Transform parent, string name, string label)
        {
            var button = Child(parent, name, new[] { typeof(Button) });
            Child(button.transform, "Text", new[] { typeof(TextMeshProUGUI) }).GetComponent<TextMeshProUGUI>().text = label;
            return button.GetComponent<Button>();
        }
    }
}
