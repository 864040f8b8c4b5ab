// The scenes and prefabs the Unity player would load, built from the project's own components:
// scene 0 (the boot scene), the main scene and the prefabs LocalAddressables names, registered
// with the player loop and the Addressables stand-in.
using System;
using TMPro;
using Unity.Entities;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Zenject;

namespace Player
{
    public static class Scenes
    {
        public const string MainScene = "Assets/Scenes/Main.unity";
        public const string SamplesScene = "Samples";

        public static void Register()
        {
            PlayerLoopRunner.RegisterScene(0, "Boot", _ => BuildBoot());
            PlayerLoopRunner.RegisterAddressableScene(MainScene, _ => BuildMain());
            PlayerLoopRunner.RegisterPrefab("Prefabs/Authenticator", BuildAuthenticator);
        }

        /// <summary>
        /// Registers the scenes, then does the player's start: the [RuntimeInitializeOnLoadMethod]
        /// methods and scene 0. The options "Samples [CLIP_URL]" start the samples scene instead,
        /// as a build that lists it first.
        /// </summary>
        public static void Start(params string[] options)
        {
            Register();
            if (options.Length > 0 && options[0] == SamplesScene)
                PlayerLoopRunner.RegisterScene(0, SamplesScene, _ => BuildSamples(options.Length > 1 ? options[1] : ""));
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
            scene.Root<WorldManager>("World");
            // Last, so the managers it calls in its Awake are there.
            scene.Root<AppManager>();
            scene.Finish();
        }

        /// <summary>
        /// The scripts no scene of the app holds: the file browser samples, the roll-a-ball player
        /// with the camera that follows it, and the video experiment that plays the clip at clipUrl.
        /// </summary>
        private static void BuildSamples(string clipUrl)
        {
            var scene = new SceneBuilder();
            var ball = scene.Root("Player", typeof(Rigidbody), typeof(PlayerController));
            var player = ball.GetComponent<PlayerController>();
            SceneBuilder.Set(player, "rb", ball.GetComponent<Rigidbody>());
            player.speed = 10;
            var camera = scene.Root("Main Camera", typeof(Camera), typeof(N.CameraController));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 10, -10);
            SceneBuilder.Set(camera.GetComponent<N.CameraController>(), "player", ball);

            var canvas = scene.Root("Canvas", typeof(Canvas));
            var image = Button(canvas.transform, "OpenFileImage", "Open image").gameObject.AddComponent<CanvasSampleOpenFileImage>();
            image.output = Child(canvas.transform, "Image", new[] { typeof(RawImage) }).GetComponent<RawImage>();
            var text = Button(canvas.transform, "OpenFileText", "Open text").gameObject.AddComponent<CanvasSampleOpenFileText>();
            text.output = Child(canvas.transform, "Text", new[] { typeof(Text) }).GetComponent<Text>();
            SceneBuilder.Set(Child(canvas.transform, "Video", new[] { typeof(RectTransform), typeof(VideoAudioStreamer) }).GetComponent<VideoAudioStreamer>(), "_url", clipUrl);
            scene.Finish();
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
        /// A document view over the login view, closed by its button or the system back.
        /// </summary>
        private static GameObject Document(GameObject root, string name, string title)
        {
            var view = Child(root.transform, name, new[] { typeof(RectTransform), typeof(Disabler), typeof(SystemBackHandler) }, false);
            Child(view.transform, "Title", new[] { typeof(TextMeshProUGUI) }).GetComponent<TextMeshProUGUI>().text = title;
            SceneBuilder.Set(view.GetComponent<Disabler>(), "m_ObjectsToDisable", new[] { view });
            SceneBuilder.Set(view.GetComponent<SystemBackHandler>(), "m_ObjectsToDisable", new[] { view });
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
