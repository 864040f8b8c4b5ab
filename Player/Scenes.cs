// The scenes and prefabs the Unity player would load, built from the project's own components:
// scene 0 (the boot scene), the main scene and the prefabs LocalAddressables names, registered
// with the player loop and the Addressables stand-in.
using System;
using System.Collections.Generic;
using Cinemachine;
using TMPro;
using Unity.Entities;
using UnityEngine;
using UnityEngine.EventSystems;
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
            // The project's physics setting: taps and presses go through the planets' and the
            // camera's triggers.
            Physics.queriesHitTriggers = false;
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

            BuildWorldInputAndCamera(scene, canvas, camera);
            // The star systems read the camera and the stars' alignment through WorldManager.
            scene.Root<WorldManager>("World");
            // Last, so the managers it calls in its Awake are there.
            scene.Root<AppManager>();
            scene.Finish();
        }

        /// <summary>
        /// The world's input and camera: the event system, InputManager with the zoom and navigation
        /// relays, the sticks on the canvas, the camera rig (viewport, camera with its trigger
        /// colliders and effects, follow camera, tunnel path and cart), the planets on the "Earth"
        /// layer and the sky spheres. The camera starts 40 units in front of the Earth at the origin.
        /// </summary>
        private static void BuildWorldInputAndCamera(SceneBuilder scene, GameObject canvas, GameObject camera)
        {
            scene.Root<EventSystem>("EventSystem");
            // The sticks are direct children of the full-screen canvas: their touch maths takes its
            // centre as origin. Movement on the left, look on the right, the mixed one above them.
            var left = Stick<StickController>(canvas, "LeftStick", new Vector2(0, 0), new Vector2(0.5f, 0.35f));
            var right = Stick<StickController>(canvas, "RightStick", new Vector2(0.5f, 0), new Vector2(1, 0.35f));
            var middle = Stick<MixedStickController>(canvas, "MiddleStick", new Vector2(0.25f, 0.35f), new Vector2(0.75f, 0.45f));
            var sticks = Child(canvas.transform, "Sticks", new[] { typeof(RectTransform), typeof(SticksManager) }).GetComponent<SticksManager>();
            FullScreen(sticks.transform);
            var head = Child(sticks.transform, "_head", new[] { typeof(RectTransform) });
            var headRect = (RectTransform)head.transform;
            (headRect.anchorMin, headRect.anchorMax, headRect.anchoredPosition) = (Vector2.one, Vector2.one, new Vector2(-100, -100));
            SceneBuilder.Set(sticks, "_head", headRect);
            SceneBuilder.Set(sticks, "_sticksEnablerButton", Child(head.transform, "_sticksEnablerButton", new[] { typeof(Image), typeof(Button) }).GetComponent<Button>());
            SceneBuilder.Set(sticks, "_pointMaterial", Blank("StickPoint"));
            foreach (var (field, stick) in new[] { ("_leftStick", left), ("_middleStick", middle), ("_rightStick", right) })
                SceneBuilder.Set(sticks, field, stick);

            var input = scene.Root("InputManager", typeof(InputManager), typeof(ZoomInputHandler));
            foreach (var (field, stick) in new[] { ("_movementStick", left), ("_lookStick", right), ("_mixedStick", middle) })
                SceneBuilder.Set(input.GetComponent<InputManager>(), field, stick);
            scene.Root<NavigationManager>("Navigation");

            // The camera rig: the states move the viewport (the dolly cart moves it along the tunnel
            // path), the camera is its child.
            var viewport = scene.Root("Viewport", typeof(CinemachineDollyCart));
            viewport.transform.position = new Vector3(0, 0, -40);
            camera.transform.SetParent(viewport.transform, false);
            var controller = camera.AddComponent<CameraController>();
            camera.AddComponent<CamGyroLook>();
            var cart = viewport.GetComponent<CinemachineDollyCart>();
            cart.enabled = false;
            cart.m_Speed = 40;
            cart.m_Path = scene.Root("TunnelPath", typeof(CinemachineSmoothPath)).GetComponent<CinemachineSmoothPath>();
            cart.m_Path.enabled = false;
            controller.cinemachineDollyCart = cart;
            controller.cinemachineSmoothPath = cart.m_Path;
            controller.followObjectCamera = Child(scene.Root("FollowCamera").transform, "followObjectCamera", new[] { typeof(CinemachineVirtualCamera) }, false).GetComponent<CinemachineVirtualCamera>();
            controller.windEffect = Child(camera.transform, "windEffect", new[] { typeof(ParticleSystem) });
            // The planets see the camera by its "Camera" collider, the sky video by its "CameraTrigger" one.
            foreach (var tag in new[] { "Camera", "CameraTrigger" })
                Trigger(Child(camera.transform, tag, new[] { typeof(Collider) })).tag = tag;
            var speed = Child(camera.transform, "SpeedParticles", new[] { typeof(ParticleSystem), typeof(CameraMovementVisualEffectsController) });
            speed.transform.localPosition = new Vector3(0, 0, 4);
            SceneBuilder.Set(speed.GetComponent<CameraMovementVisualEffectsController>(), "m_ParticleSystem", speed.GetComponent<ParticleSystem>());
            var inside = Child(camera.transform, "ToInsideVFX", new[] { typeof(ParticleSystem), typeof(CamToInsideVFXController) }, false).GetComponent<CamToInsideVFXController>();
            SceneBuilder.Set(inside, "_particle", inside.GetComponent<ParticleSystem>());
            SceneBuilder.Set(inside, "_duration", 1f);
            SceneBuilder.Set(inside, "_trialsTargetWidth", new Vector2(0.1f, 0.3f));
            controller.insideEffect = inside;
            foreach (var (name, feeder, id) in new[] { ("PositionVFX", typeof(VFXObjectPositionSeter), "Position"), ("DirectionVFX", typeof(VFXObjectDirectionSeter), "Direction"),
                ("AngleVFX", typeof(VFXCameraUpAndObjectDirectionAngleSeter), "Angle") })
                SceneBuilder.Set(Child(camera.transform, name, new[] { typeof(VisualEffect), feeder }).GetComponent(feeder), "_id", id);
            var freeLook = scene.Root("FreeLook", typeof(CinemachineFreeLook), typeof(FreeLookCameraControl));
            SceneBuilder.Set(freeLook.GetComponent<FreeLookCameraControl>(), "_cinemachineFreeLook", freeLook.GetComponent<CinemachineFreeLook>());

            // The Earth at the origin and the Moon on its orbit; each planet's body is on the "Earth"
            // layer, its trigger round it notices the camera.
            var universe = scene.Root<UniverseManager>("Universe");
            var earth = Planet<EarthController>(universe.transform, "Earth", Vector3.zero, 10, ScriptableObject.CreateInstance<PlanetData>());
            SceneBuilder.Set(earth, "_outlineMaterial", Blank("EarthOutline"));
            SceneBuilder.Set(earth, "_outsideLookColor", new Color(0.2f, 0.6f, 2f, 1f));
            SceneBuilder.Set(earth, "_insideLookColor", new Color(2f, 0.8f, 0.2f, 1f));
            var rotator = earth.Planet.AddComponent<EarthInertialRotator>();
            SceneBuilder.Set(rotator, "_speed", 5f);
            SceneBuilder.Set(rotator, "_acceleration", 0.5f);
            SceneBuilder.Set(rotator, "_soundStepAngle", 15f);
            var ticks = new Pooler<AudioSource>();
            SceneBuilder.Set(ticks, "_instances", new List<AudioSource> { Child(earth.transform, "Tick", new[] { typeof(AudioSource) }).GetComponent<AudioSource>() });
            ((ISerializationCallbackReceiver)ticks).OnAfterDeserialize();
            SceneBuilder.Set(rotator, "_soundPooler", ticks);
            var orbit = Child(universe.transform, "MoonOrbit");
            var moon = Planet<MoonController>(orbit.transform, "Moon", new Vector3(25, 0, 0), 3, ScriptableObject.CreateInstance<OrbitalPlanetData>());
            SceneBuilder.Set(moon, "_orbit", orbit);
            SceneBuilder.Set(universe, "_earth", earth);
            SceneBuilder.Set(universe, "_moon", moon);
            var pointer = Child(canvas.transform, "EarthPointer", new[] { typeof(RectTransform), typeof(ObjectDirectionShower) }).GetComponent<ObjectDirectionShower>();
            var arrowRotator = Child(pointer.transform, "_rotator", new[] { typeof(RectTransform) });
            Child(arrowRotator.transform, "Arrow", new[] { typeof(RectTransform) }, false);
            SceneBuilder.Set(pointer, "_rotator", arrowRotator.transform);
            SceneBuilder.Set(pointer, "_rectTransform", (RectTransform)canvas.transform);
            SceneBuilder.Set(pointer, "_worldObject", earth.transform);
            SceneBuilder.Set(pointer, "_renderer", earth.Planet.GetComponent<MeshRenderer>());

            // The sky: a sphere that fades out with distance, and a video sphere that fades while the
            // camera is inside its trigger.
            var sky = scene.Root("SkyboxSphere", typeof(MeshRenderer), typeof(SkyboxSphereOpacityHandler));
            sky.transform.localScale = Vector3.one * 2000;
            sky.GetComponent<MeshRenderer>().material = Blank("Skybox");
            SceneBuilder.Set(sky.GetComponent<SkyboxSphereOpacityHandler>(), "_alphaDistsnceMin", 100f);
            SceneBuilder.Set(sky.GetComponent<SkyboxSphereOpacityHandler>(), "_alphaDistanceMax", 1000f);
            var sphereVideo = scene.Root("SphereVideo", typeof(MeshRenderer), typeof(SphereVideoController));
            sphereVideo.GetComponent<MeshRenderer>().material = Blank("SphereVideo");
            var videoTrigger = Trigger(Child(sphereVideo.transform, "_alphaModifyTrigger", new[] { typeof(Collider) }));
            videoTrigger.transform.localScale = Vector3.one * 200;
            var sphere = sphereVideo.GetComponent<SphereVideoController>();
            SceneBuilder.Set(sphere, "_renderer", sphereVideo.GetComponent<MeshRenderer>());
            SceneBuilder.Set(sphere, "_alphaModifyTrigger", videoTrigger.GetComponent<Collider>());
            SceneBuilder.Set(sphere, "_curve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
            SceneBuilder.Set(sphere, "_alphaDistance", new MinMax(20, 100));
        }

        /// <summary>
        /// A material asset of the scene, a blank placeholder for the missing art.
        /// </summary>
        public static Material Blank(string name)
        {
            var material = (Material)Activator.CreateInstance(typeof(Material), true);
            material.name = name;
            return material;
        }

        private static GameObject Trigger(GameObject collider)
        {
            collider.GetComponent<Collider>().isTrigger = true;
            return collider;
        }

        private static void FullScreen(Transform transform)
        {
            var rect = (RectTransform)transform;
            (rect.anchorMin, rect.anchorMax, rect.sizeDelta) = (Vector2.zero, Vector2.one, Vector2.zero);
        }

        /// <summary>
        /// A stick over its part of the screen, with its stick and pivot images hidden until pressed.
        /// </summary>
        private static T Stick<T>(GameObject canvas, string name, Vector2 anchorMin, Vector2 anchorMax) where T : StickController
        {
            var stick = Child(canvas.transform, name, new[] { typeof(RectTransform), typeof(Image), typeof(T) });
            var rect = (RectTransform)stick.transform;
            (rect.anchorMin, rect.anchorMax, rect.sizeDelta) = (anchorMin, anchorMax, Vector2.zero);
            var controller = stick.GetComponent<T>();
            SceneBuilder.Set(controller, "m_Canvas", (RectTransform)canvas.transform);
            SceneBuilder.Set(controller, "m_MaxDistance", 100f);
            foreach (var part in new[] { "m_Stick", "m_Pivot" })
            {
                var image = Child(stick.transform, part, new[] { typeof(Image) }, false);
                ((RectTransform)image.transform).anchorMin = ((RectTransform)image.transform).anchorMax = Vector2.zero;
                SceneBuilder.Set(controller, part, image.transform);
                SceneBuilder.Set(controller, part + "Image", image.GetComponent<Image>());
            }
            SceneBuilder.Set(controller, "m_StickAlpha", new MinMaxNormalized { min = 0.3f, max = 1f });
            SceneBuilder.Set(controller, "m_PivotAlpha", new MinMaxNormalized { min = 0.2f, max = 0.8f });
            return controller;
        }

        /// <summary>
        /// A planet: its turning body on the "Earth" layer (a collider the size of the body) and a
        /// trigger three times as wide round it.
        /// </summary>
        private static T Planet<T>(Transform parent, string name, Vector3 position, float size, PlanetData data) where T : PlanetController
        {
            var planet = Child(parent, name, new[] { typeof(T) }).GetComponent<T>();
            planet.transform.localPosition = position;
            var body = Child(planet.transform, "_planet", new[] { typeof(MeshRenderer), typeof(Collider) });
            body.layer = LayerMask.NameToLayer("Earth");
            body.transform.localScale = Vector3.one * size;
            var trigger = Trigger(Child(planet.transform, "_trigger", new[] { typeof(Collider) }));
            trigger.transform.localScale = Vector3.one * size * 3;
            SceneBuilder.Set(planet, "_planet", body);
            SceneBuilder.Set(planet, "_trigger", trigger.GetComponent<Collider>());
            SceneBuilder.Set(planet, "_planetData", data);
            return planet;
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
