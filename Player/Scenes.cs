// The scenes and prefabs the Unity player would load, built from the project's own components:
// scene 0 (the boot scene), the main scene and the prefabs LocalAddressables names, registered
// with the player loop and the Addressables stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using Baking.AutoAuthoring;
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
        public const string SamplesScene = "Samples";

        public static void Register()
        {
            PlayerLoopRunner.RegisterScene(0, "Boot", _ => BuildBoot());
            PlayerLoopRunner.RegisterAddressableScene(MainScene, _ => BuildMain());
            PlayerLoopRunner.RegisterPrefab("Prefabs/Authenticator", BuildAuthenticator);
            PlayerLoopRunner.RegisterPrefab("Prefabs/MyProfile", BuildMyProfile);
            PlayerLoopRunner.RegisterPrefab("Prefabs/OtherProfile", BuildOtherProfile);
            PlayerLoopRunner.RegisterPrefab("Prefabs/AdvertisementMaker", BuildAdvertisementMaker);
            PlayerLoopRunner.RegisterPrefab("Prefabs/AdvertisementUploadingSuccessView", BuildAdUploadingSuccessView);
            PlayerLoopRunner.RegisterPrefab("Prefabs/AdvertisementUploadingSuccessButterfly", BuildAdUploadingSuccessButterfly);
            PlayerLoopRunner.RegisterPrefab("Prefabs/AdsFeedViewer", BuildAdsFeedViewer);
        }

        /// <summary>
        /// Registers the scenes, then does the player's start: the [RuntimeInitializeOnLoadMethod]
        /// methods and scene 0. The options "Samples [CLIP_URL]" start the samples scene instead,
        /// as a build that lists it first.
        /// </summary>
        public static void Start(params string[] options)
        {
            Register();
            // The project's physics setting: taps and presses go through the planets' and the
            // camera's triggers.
            Physics.queriesHitTriggers = false;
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

            // The menu and the views the managers open go on one canvas (its scaler marks the root
            // the pages' collapse positions are measured in); the login view gets its own.
            var canvas = scene.Root("Canvas", typeof(Canvas), typeof(CanvasScaler));
            var menu = Child(canvas.transform, "Menu", new[] { typeof(RectTransform), typeof(MenuManager) }).GetComponent<MenuManager>();
            SceneBuilder.Set(menu, "_canvas", canvas.GetComponent<Canvas>());
            // The menu is the world's page: shown again when a page closes, it makes Desktop the
            // current page and plays the world's videos.
            var items = Child(menu.transform, "_menuItems", new[] { typeof(RectTransform), typeof(Utility.CurrentPageSeter) });
            SceneBuilder.Set(menu, "_menuItems", items);
            SceneBuilder.Set(menu, "_loginButton", Button(items.transform, "_loginButton", "Login"));
            SceneBuilder.Set(menu, "_myProfileButton", MyProfileButton(Button(items.transform, "_myProfileButton", "My profile")));
            SceneBuilder.Set(menu, "_otherProfileButton", Button(items.transform, "_otherProfileButton", "Profile"));
            var adMaker = Button(items.transform, "_adMakerButton", "Post an ad");
            SceneBuilder.Set(menu, "_adMakerButton", adMaker);
            // Its buttons side by side in a bar along the top, left of the sticks' button and clear
            // of the middle of the screen, where the world's panels are tapped.
            FullScreen(menu.transform);
            var bar = (RectTransform)items.transform;
            (bar.anchorMin, bar.anchorMax, bar.pivot, bar.sizeDelta) = (new Vector2(0, 1), new Vector2(0.8f, 1), new Vector2(0.5f, 1), new Vector2(0, 150));
            for (int i = 0; i < bar.childCount; i++)
            {
                var button = (RectTransform)bar.GetChild(i);
                (button.anchorMin, button.anchorMax, button.sizeDelta) = (new Vector2(i / 4f, 0), new Vector2((i + 1) / 4f, 1), Vector2.zero);
            }
            var installer = context.GetComponent<GameInstaller>();
            // The ad maker shrinks onto this button while an ad uploads, with the spinner on it.
            SceneBuilder.Set(installer, "_uploaderButton", adMaker.transform);
            SceneBuilder.Set(installer, "_uploaderButtonLoading", Child(adMaker.transform, "Loading", new[] { typeof(Image) }, false));
            // The report and block views the ad menus open; they wait hidden on the canvas.
            SceneBuilder.Set(installer, "_postReportView", ReportView(canvas.transform, "_postReportView", ReportType.post));
            SceneBuilder.Set(installer, "_userReportView", ReportView(canvas.transform, "_userReportView", ReportType.user));
            var ui = scene.Root<UI.UIManager>("UI");
            SceneBuilder.Set(ui, "_autheCanvas", scene.Root("AuthCanvas", typeof(Canvas)).GetComponent<Canvas>());

            // One butterfly an ad in review, under the parent PrefabsInstaller gives the butterflies.
            var butterflies = scene.Root<ButterflysManager>("Butterflies");
            SceneBuilder.Set(butterflies, "_butterflayDistanceFromView", 5f);
            SceneBuilder.Set(context.GetComponent<PrefabsInstaller>(), "_butterflaysParent", butterflies.transform);
            BuildWorldInputAndCamera(scene, canvas, camera);
            // The star systems read the camera and the stars' alignment through WorldManager.
            var world = scene.Root<WorldManager>("World");
            BuildWorld(scene, world);
            BuildGameMode(canvas, installer, world.transform.Find("SingleAds").GetChild(0));
            // Holding a media vibrates through it.
            scene.Root<AudioManager>();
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
            var enabler = Child(head.transform, "_sticksEnablerButton", new[] { typeof(Image), typeof(Button), typeof(AudioSource), typeof(OnOfButtonSoundPlayer) });
            SceneBuilder.Set(sticks, "_sticksEnablerButton", enabler.GetComponent<Button>());
            // It clicks on and off as it switches the sticks, which start off.
            var clicks = enabler.GetComponent<OnOfButtonSoundPlayer>();
            SceneBuilder.Set(clicks, "_button", enabler.GetComponent<Button>());
            SceneBuilder.Set(clicks, "_audioSource", enabler.GetComponent<AudioSource>());
            SceneBuilder.Set(clicks, "_activateSound", new AudioClip { name = "On", length = 0.2f });
            SceneBuilder.Set(clicks, "_inactivateSound", new AudioClip { name = "Off", length = 0.2f });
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
            var outlineMaterial = Blank("EarthOutline");
            SceneBuilder.Set(earth, "_outlineMaterial", outlineMaterial);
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
            Satellite(orbit.transform);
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
            // The sky video plays while the sphere is in view.
            var skyVideo = sphereVideo.AddComponent<VideoPlayer>();
            var seen = sphereVideo.AddComponent<VisibleHandler>();
            SceneBuilder.Set(seen, "_onBecameVisible", Listener(skyVideo.Play));
            SceneBuilder.Set(seen, "_onBecameInvisible", Listener(skyVideo.Pause));

            // A ring media on the Earth; above its north pole a volume where the camera keeps world up.
            Child(earth.transform, "MediaPart", new[] { typeof(MediaPart) });
            var upVolume = Trigger(Child(universe.transform, "UpCorrectionVolume", new[] { typeof(Collider), typeof(Utility.CameraCorrectUpSeterTriger) }));
            upVolume.transform.localPosition = new Vector3(0, 60, 0);
            upVolume.transform.localScale = Vector3.one * 40;
            // The planets and the satellite change their look with the camera's distance.
            ByDistance<Utility.RendererMaterialColorAlphaSeterByDistance>(earth.Planet, "_BaseColor", new MinMax(15 * 15, 60 * 60), new MinMax(0.3f, 1));
            var outline = ByDistance<Utility.MaterialFloatSeterByDistance>(earth.Planet, "_OutlineWidth", new MinMax(20 * 20, 200 * 200), new MinMax(0.01f, 0.05f));
            SceneBuilder.Set(outline, "_material", outlineMaterial);
            ByDistance<Utility.RendererMaterialColorSeterByDistance>(moon.Planet, "_EmissionColor", new MinMax(10 * 10, 100 * 100), new MinMax(0.5f, 2));
            ByDistance<Utility.RendererMaterialFloatSeterByDistance>(orbit.transform.Find("Satellite").gameObject, "_Smoothness", new MinMax(5 * 5, 50 * 50), new MinMax(1, 0));
        }

        /// <summary>
        /// A material value of the object's renderer set by the camera's squared distance to it.
        /// </summary>
        private static T ByDistance<T>(GameObject target, string property, MinMax distanceSquare, MinMax value) where T : Utility.MaterialPropertySeterByDistance
        {
            var renderer = target.GetComponent<Renderer>();
            if (renderer.materials.Length == 0)
                renderer.material = Blank(target.name);
            var seter = target.AddComponent<T>();
            SceneBuilder.Set(seter, "_transform", target.transform);
            SceneBuilder.Set(seter, "_distanceSquare", distanceSquare);
            SceneBuilder.Set(seter, "_value", value);
            SceneBuilder.Set(seter, "_propertyName", property);
            if (!(seter is Utility.MaterialFloatSeterByDistance))
                SceneBuilder.Set(seter, "_renderer", renderer);
            return seter;
        }

        private static UnityEngine.Events.UnityEvent Listener(UnityEngine.Events.UnityAction call)
        {
            var unityEvent = new UnityEngine.Events.UnityEvent();
            unityEvent.AddPersistentListener(call);
            return unityEvent;
        }

        /// <summary>
        /// The menu's My profile button shows one of its two looks: the signed-in one with my
        /// picture, or the signed-out one.
        /// </summary>
        private static Button MyProfileButton(Button button)
        {
            var controller = button.gameObject.AddComponent<MyProfileButtonController>();
            var signedIn = Child(button.transform, "_authentificatedButton", new[] { typeof(RectTransform) }, false);
            var picture = Child(signedIn.transform, "_profileMainMediaViewer", new[] { typeof(RawImage), typeof(UI.ProfileMainMediaViewer) }).GetComponent<UI.ProfileMainMediaViewer>();
            var image = Media<UI.AlbomImage>(picture.transform, "Image");
            SceneBuilder.Set(picture, "_albomImage", image);
            SceneBuilder.Set(picture, "_albomVideo", Media<UI.AlbomVideo>(picture.transform, "Video"));
            SceneBuilder.Set(picture, "_rawImage", image.GetComponentInChildren<RawImage>());
            SceneBuilder.Set(picture, "_defaultProfPic", new Texture2D(64, 64));
            SceneBuilder.Set(controller, "_authentificatedButton", signedIn);
            SceneBuilder.Set(controller, "_notAuthentificatedButton", Child(button.transform, "_notAuthentificatedButton", new[] { typeof(Image) }, false));
            SceneBuilder.Set(controller, "_profileMainMediaViewer", picture);
            return button;
        }

        /// <summary>
        /// The game mode: on the canvas the follow and ride exit buttons and the ride's readouts
        /// (GameInstaller's); on the first sponsored ad a bicycle, tapped by its collider on the
        /// "Clickable" layer. It stands on the ad's front, which faces up once the ads are lined up
        /// as platforms, and waits switched off and kinematic; riding, it shows the readouts and
        /// turns game mode on, and it leaves when it falls 500 below where it started.
        /// </summary>
        private static void BuildGameMode(GameObject canvas, GameInstaller installer, Transform ad)
        {
            // In the top left corner, clear of the world's taps.
            var followExit = Button(canvas.transform, "CamFollowExit", "Exit");
            var rideExit = Button(canvas.transform, "CamRideExit", "Fly");
            var panel = Child(canvas.transform, "GameModePanel", new[] { typeof(RectTransform) }, false);
            foreach (var (corner, y) in new[] { (followExit.gameObject, -100), (rideExit.gameObject, -100), (panel, -250) })
            {
                var rect = (RectTransform)corner.transform;
                (rect.anchorMin, rect.anchorMax, rect.anchoredPosition) = (Vector2.up, Vector2.up, new Vector2(150, y));
                corner.SetActive(false);
            }
            SceneBuilder.Set(installer, "_camFollowExiteButton", followExit);
            SceneBuilder.Set(installer, "_camRideExiteButton", rideExit);
            SceneBuilder.Set(installer, "_ground", Text(panel.transform, "Ground"));
            SceneBuilder.Set(installer, "_torque", Text(panel.transform, "Torque"));
            SceneBuilder.Set(installer, "_brake", Text(panel.transform, "Brake"));

            var bicycle = Child(ad, "Bicycle", new[] { typeof(Rigidbody), typeof(Collider), typeof(Bicycle), typeof(GameModeActivityChecker), typeof(MediaTransportActivator) });
            bicycle.layer = LayerMask.NameToLayer("Clickable");
            // Clear of the ad's collider, which is as deep as it is wide.
            bicycle.transform.localPosition = new Vector3(0, 0, 0.6f);
            bicycle.transform.localRotation = Quaternion.Euler(-90, 0, 180);
            bicycle.transform.localScale = Vector3.one * 0.2f;
            bicycle.GetComponent<Rigidbody>().isKinematic = true;
            var bike = bicycle.GetComponent<Bicycle>();
            bike.enabled = false;
            SceneBuilder.Set(bike, "_tData", ScriptableObject.CreateInstance<BicycleData>());
            var engine = Child(bicycle.transform, "_driveAudioSource", new[] { typeof(AudioSource) }).GetComponent<AudioSource>();
            engine.enabled = false;
            SceneBuilder.Set(bike, "_driveAudioSource", engine);
            var (front, back) = (Wheel(bicycle.transform, "FrontWheel", 0.4f), Wheel(bicycle.transform, "BackWheel", -0.4f));
            foreach (var (field, wheel) in new[] { ("_driveWheels", back), ("_turnWheels", front), ("_frontWheels", front), ("_backWheels", back) })
                SceneBuilder.Set(bike, field, new[] { wheel });
            SceneBuilder.Set(bike, "_steer", Child(bicycle.transform, "Steer", new[] { typeof(Steer) }).GetComponent<Steer>());
            SceneBuilder.Set(bike, "_pedals", Child(bicycle.transform, "Pedals").transform);
            var checker = bicycle.GetComponent<GameModeActivityChecker>();
            checker.enabled = false;
            var activator = bicycle.GetComponent<MediaTransportActivator>();
            ReturnOnExit(activator);
            SceneBuilder.Set(activator, "_unparentWhenActive", false);
            SceneBuilder.Set(activator, "_autoExit", true);
            SceneBuilder.Set(activator, "_yDeltaToDeactivate", 500f);
            SceneBuilder.Set(activator, "_additionalComponents", new MonoBehaviour[] { checker });
            SceneBuilder.Set(activator, "_additionalGameObjects", new[] { panel });
        }

        /// <summary>
        /// A wheel, its collider off and its slip particles hidden until the bicycle is ridden.
        /// </summary>
        private static Wheel Wheel(Transform bicycle, string name, float z)
        {
            var wheel = Child(bicycle, name, new[] { typeof(Wheel) }).GetComponent<Wheel>();
            wheel.transform.localPosition = new Vector3(0, -0.3f, z);
            var collider = Child(wheel.transform, "_wheelCollider", new[] { typeof(WheelCollider) }).GetComponent<WheelCollider>();
            collider.enabled = false;
            SceneBuilder.Set(wheel, "_wheelCollider", collider);
            SceneBuilder.Set(wheel, "_slipParticle", Child(wheel.transform, "_slipParticle", new[] { typeof(ParticleSystem) }, false).GetComponent<ParticleSystem>());
            return wheel;
        }

        /// <summary>
        /// A satellite on the Moon's orbit that the camera follows when it is tapped (its collider is
        /// on the "Clickable" layer); on exit it goes back to its place on the orbit.
        /// </summary>
        private static void Satellite(Transform orbit)
        {
            var satellite = Child(orbit, "Satellite", new[] { typeof(MeshRenderer), typeof(Collider), typeof(Activable), typeof(CamFollowClickable) });
            satellite.layer = LayerMask.NameToLayer("Clickable");
            satellite.transform.localPosition = new Vector3(-15, 5, 0);
            satellite.transform.localScale = Vector3.one * 2;
            ReturnOnExit(satellite.GetComponent<CamFollowClickable>());
        }

        /// <summary>
        /// The followed object goes back to its place after the exit button.
        /// </summary>
        private static void ReturnOnExit(CamFollowClickable clickable)
        {
            var field = typeof(CamFollowClickable).GetField("_moveToDefaultTime", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            field.SetValue(clickable, Enum.Parse(field.FieldType, "OnExit"));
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
            var swipes = Child(swaper.transform, "_swipeVFXParent", active: false);
            SceneBuilder.Set(swaper, "_swipeVFXParent", swipes.transform);
            Child(swipes.transform, "Swipe", new[] { typeof(VisualEffect) });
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
            scene.Root("MediaManager", typeof(MediaManager), typeof(MediaController));
            scene.Root<VideoManager>();
            scene.Root<ECSManager>();

            // A label above the Earth that scrolls its text; a tap on it builds a panel there.
            var label = Child(world.transform, "WorldText", new[] { typeof(MeshRenderer), typeof(Collider), typeof(Utility.UI.WorldText) });
            label.layer = LayerMask.NameToLayer("Clickable");
            label.transform.localPosition = new Vector3(0, 12, 0);
            label.transform.localScale = new Vector3(10, 2, 1);
            var text = Child(Child(label.transform, "_mask").transform, "_textField", new[] { typeof(RectTransform), typeof(TextMeshPro), typeof(Utility.UI.PreferredWidthSeter) });
            text.GetComponent<TextMeshPro>().text = "AD";
            ((RectTransform)text.transform).sizeDelta = new Vector2(2, 1);
            var worldText = label.GetComponent<Utility.UI.WorldText>();
            SceneBuilder.Set(worldText, "_mask", text.transform.parent);
            SceneBuilder.Set(worldText, "_textRectTf", (RectTransform)text.transform);
            SceneBuilder.Set(worldText, "_textField", text.GetComponent<TextMeshPro>());
            SceneBuilder.Set(worldText, "_preferredWidthSeter", text.GetComponent<Utility.UI.PreferredWidthSeter>());
            SceneBuilder.Set(worldText, "_speed", 0.5f);
            SceneBuilder.Set(worldText, "_animateShortText", true);
            SceneBuilder.Set(worldText, "_activateOnStart", true);
        }

        /// <summary>
        /// A media panel, saved inactive: its renderer (whose visibility it follows), its collider, the video
        /// player its cacher registers, and a hidden trail effect.
        /// </summary>
        private static T Panel<T>(Transform parent, string name) where T : WorldMediaObjectController
        {
            var panel = Child(parent, name, new[] { typeof(MeshFilter), typeof(MeshRenderer), typeof(Collider), typeof(T), typeof(WorldVideoCacher), typeof(WorldMediaInertialRotator) }, false);
            // Taps reach it by its layer.
            panel.layer = LayerMask.NameToLayer("WorldMedia");
            var controller = panel.GetComponent<T>();
            var video = Child(panel.transform, "_videoPlayer", new[] { typeof(VideoPlayer), typeof(AudioSource) }).GetComponent<VideoPlayer>();
            SceneBuilder.Set(controller, "_videoPlayer", video);
            // Muted as saved: nothing else mutes it, and MediaManager turns the sound on once a page hides the menu.
            video.GetComponent<AudioSource>().mute = true;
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
            else
                Effects(panel, controller, rotator);
            return controller;
        }

        /// <summary>
        /// The feed panel's touch effects: its media body slides toward the camera that comes into
        /// it, and a fast spin grows the drop.
        /// </summary>
        private static void Effects(GameObject panel, WorldMediaObjectController controller, WorldMediaInertialRotator rotator)
        {
            var effects = panel.AddComponent<WorldMediaEffects>();
            var body = Child(panel.transform, "_mediaObject");
            SceneBuilder.Set(controller, "_mediaObject", body.transform);
            var drop = Child(panel.transform, "_drop", active: false);
            drop.transform.localScale = Vector3.zero;
            foreach (var (field, value) in new (string, object)[] { ("_moveBody", true), ("_body", body.transform), ("_bodyTargetPos", Vector3.forward * 0.25f),
                ("_bodyMoveDuration", 0.3f), ("_showDropEffect", true), ("_drop", drop.transform), ("_dropTargetScale", Vector3.one), ("_dropIncreaseDuration", 0.3f) })
                SceneBuilder.Set(effects, field, value);
            SceneBuilder.Set(rotator, "_onFastRotated", Listener(effects.OnRotated));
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
            // The empty video experiment.
            scene.Root<VideoTest>();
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
            var loginInputs = new[] { FormInput(loginer, "_usernameInput"), Password(loginer, "_passwordInput") };
            foreach (var (field, label) in new[] { ("_loginButton", "Login"), ("_registerViewOpenerButton", "Register"), ("_forgotPasswordButton", "Forgot password?"),
                ("_privacyPolicyOpenerButton", "Privacy policy"), ("_termsAndConditionsOpenerButton", "Terms and conditions") })
                SceneBuilder.Set(loginer, field, Button(loginer.transform, field, label));
            SubmitButtonColours(loginer.transform.Find("_loginButton"), loginInputs);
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
            var registerInputs = new[] { FormInput(register, "_usernameInput"), Password(register, "_passwordInput"), Password(register, "_confirmPasswordInput") };
            foreach (var (field, label) in new[] { ("_registerButton", "Register"), ("_loginViewOpenerButton", "Login"), ("_termsAndConditionsOpenerButton", "Terms and conditions") })
                SceneBuilder.Set(register, field, Button(register.transform, field, label));
            SubmitButtonColours(register.transform.Find("_registerButton"), registerInputs);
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
        /// An input field of a form.
        /// </summary>
        private static TMP_InputField FormInput(Component form, string field)
        {
            var input = Child(form.transform, field, new[] { typeof(TMP_InputField) }).GetComponent<TMP_InputField>();
            SceneBuilder.Set(form, field, input);
            return input;
        }

        /// <summary>
        /// A form's submit button, coloured as active once each of the form's fields holds text,
        /// grey as it is saved until then.
        /// </summary>
        private static void SubmitButtonColours(Transform button, TMP_InputField[] inputs)
        {
            var changer = button.gameObject.AddComponent<AuthButtonGUIChanger>();
            var image = button.gameObject.AddComponent<Image>();
            var label = button.GetComponentInChildren<TextMeshProUGUI>();
            var grey = new Color(0.5f, 0.5f, 0.5f);
            (image.color, label.color) = (grey, grey);
            SceneBuilder.Set(changer, "_image", image);
            SceneBuilder.Set(changer, "_text", label);
            foreach (var (field, colour) in new[] { ("_imageActiveColor", new Color(0.2f, 0.6f, 1f)), ("_imageInactiveColor", grey), ("_textActiveColor", Color.white), ("_textInactiveColor", grey) })
                SceneBuilder.Set(changer, field, colour);
            SceneBuilder.Set(changer, "_inputFields", inputs);
        }

        /// <summary>
        /// Escape, the system back, does what the view's Back button does.
        /// </summary>
        private static void SystemBack(GameObject view, UnityEngine.Events.UnityAction back)
        {
            var pressed = new UnityEngine.Events.UnityEvent();
            pressed.AddPersistentListener(back);
            SceneBuilder.Set(view.AddComponent<SystemBackHandler>(), "onSystemBackPressed", pressed);
        }

        /// <summary>
        /// The menu of another user's profile: its button opens the view beside it, with Block
        /// user, Report and Share, each of which closes it, as Close and a tap beside it do.
        /// </summary>
        private static void OtherProfileMenu(Transform parent)
        {
            var menu = Child(parent, "_menu", new[] { typeof(RectTransform), typeof(UI.OtherProfileMenuController) }).GetComponent<UI.OtherProfileMenuController>();
            var opener = Button(menu.transform, "_openerButton", "Menu");
            SceneBuilder.Set(menu, "_openerButton", opener);
            var view = Child(menu.transform, "_menuView", new[] { typeof(RectTransform), typeof(Utility.UI.PositionFolower) }, false);
            SceneBuilder.Set(menu, "_menuView", view);
            SceneBuilder.Set(view.GetComponent<Utility.UI.PositionFolower>(), "_target", opener.transform);
            var background = Button(view.transform, "_background", "");
            SceneBuilder.Set(background.gameObject.AddComponent<UI.DisablerButton>(), "_objectsToDisable", new List<GameObject> { view });
            foreach (var (field, label) in new[] { ("_closerButton", "Close"), ("_blockUserButton", "Block user"), ("_reportButton", "Report"), ("_shareButton", "Share") })
                SceneBuilder.Set(menu, field, Button(view.transform, field, label));
        }

        /// <summary>
        /// Another user's profile: the header, their personal albums behind the top-view button,
        /// their ads below it, and the album and ad viewers that open over the page.
        /// </summary>
        private static GameObject BuildOtherProfile()
        {
            var prefab = new SceneBuilder();
            var root = prefab.Root("OtherProfile", typeof(RectTransform), typeof(OtherProfileManager), typeof(Utility.AddressableReleaser), typeof(Utility.CurrentPageSeter));
            SceneBuilder.Set(root.GetComponent<Utility.CurrentPageSeter>(), "_page", Page.OtherProfile);
            var manager = root.GetComponent<OtherProfileManager>();
            SceneBuilder.Set(manager, "_loader", Child(root.transform, "_loader", active: false));
            // The own-profile album grid the manager names is not used on this page.
            SceneBuilder.Set(manager, "_albomsView", View<UI.ProfilePersonalAlbomsView>(root, "_albomsView", false));

            var firstView = View<OtherProfileFirstViewController>(root, "_firstView", true);
            SceneBuilder.Set(manager, "_firstView", firstView);
            var back = Button(firstView.transform, "_backButton", "Back");
            back.gameObject.AddComponent<Canvas>();
            back.gameObject.AddComponent<GraphicRaycaster>();
            back.onClick.AddPersistentListener(manager.FirstPageBackButtonClickHandler);
            SceneBuilder.Set(firstView, "_backButton", back.gameObject);
            SystemBack(firstView.gameObject, manager.FirstPageBackButtonClickHandler);
            var header = Child(firstView.transform, "_parentView", new[] { typeof(RectTransform) });
            SceneBuilder.Set(firstView, "_parentView", header.transform);
            var mainMedia = Child(header.transform, "_profileMainMediaView", new[] { typeof(RectTransform) });
            SceneBuilder.Set(firstView, "_profileMainMediaView", mainMedia);
            Media<UI.AlbomImage>(mainMedia.transform, "Image");
            var mainVideo = Media<UI.AlbomVideo>(mainMedia.transform, "Video");
            // The video plays and pauses with the page.
            SceneBuilder.Set(mainVideo.gameObject.AddComponent<OtherProfileVideoCacher>(), "_videoPlayer", mainVideo.GetComponentInChildren<VideoPlayer>(true));
            mainVideo.gameObject.SetActive(false);
            // The square media is as wide as the screen less its margins (the canvas is found at its start).
            ((RectTransform)mainMedia.transform).sizeDelta = new Vector2(500, 500);
            var mediaWidth = mainMedia.AddComponent<Utility.UI.WidthDependentHeightSeter>();
            SceneBuilder.Set(mediaWidth, "_width", new MinMax(300, 1000));
            SceneBuilder.Set(mediaWidth, "_leftRightPadding", 40f);
            prefab.Leave(mediaWidth, "_canvas");
            var karma = View<Karma>(header, "_karma", true);
            SceneBuilder.Set(karma, "_text", Text(karma.transform, "_text"));
            SceneBuilder.Set(karma, "_karmaIncreaseSpeed", 50f);
            SceneBuilder.Set(firstView, "_karma", karma);
            foreach (var field in new[] { "_name", "_bio" })
            {
                var changer = View<Utility.UI.TextFieldAutoImageChanger>(header, field, true);
                var text = Child(changer.transform, "Text", new[] { typeof(Utility.UI.TextAutomover) });
                SceneBuilder.Set(changer, "_text", text.GetComponent<TextMeshProUGUI>());
                SceneBuilder.Set(firstView, field, changer);
                SceneBuilder.Set(firstView, field + "Automover", text.GetComponent<Utility.UI.TextAutomover>());
            }
            // The header is as tall as its rows; the name as wide as the header, at most its saved width.
            var headerHeight = header.AddComponent<Utility.UI.ContentDependentSizeAdjusterVertical>();
            SceneBuilder.Set(headerHeight, "_view", header.transform);
            SceneBuilder.Set(headerHeight, "_childs", new[] { mainMedia, karma.gameObject, header.transform.Find("_name").gameObject, header.transform.Find("_bio").gameObject }.Select(o => (RectTransform)o.transform).ToArray());
            var nameWidth = header.transform.Find("_name").gameObject.AddComponent<Utility.UI.WidthFollower>();
            SceneBuilder.Set(nameWidth, "_target", header.transform);
            SceneBuilder.Set(nameWidth, "_useAutoClamper", true);
            OtherProfileMenu(firstView.transform);
            SceneBuilder.Set(firstView, "_topViewButton", Button(firstView.transform, "_topViewButton", "Albums"));
            var medias = Child(firstView.transform, "_mediasView", new[] { typeof(RectTransform) }, false);
            SceneBuilder.Set(firstView, "_mediasView", medias.transform);
            var albums = Child(medias.transform, "_albomsView", new[] { typeof(RectTransform), typeof(UI.OtherProfilePersonalAlbomsView), typeof(GridLayoutGroup) }).GetComponent<UI.OtherProfilePersonalAlbomsView>();
            ((RectTransform)albums.transform).sizeDelta = new Vector2(1080, 1920);
            // The albums panel is as tall as the grid.
            SceneBuilder.Set(medias.AddComponent<Utility.UI.HeightFollower>(), "_target", new[] { (RectTransform)albums.transform });
            var albumsContent = Child(albums.transform, "_content", new[] { typeof(RectTransform) });
            SceneBuilder.Set(albums, "_content", albumsContent.transform);
            SceneBuilder.Set(albums, "_grid", albums.GetComponent<GridLayoutGroup>());
            SceneBuilder.Set(firstView, "_albomsView", albums);
            SceneBuilder.Set(firstView, "_albomsViewContent", albumsContent.transform);
            SceneBuilder.Set(albums, "_albomPreviewerPrefab", PlayerLoopRunner.BuildPrefab(() =>
            {
                var card = Card<UI.OtherPersonalAlbomPreviewer>("AlbumCard", out var description);
                SceneBuilder.Set(card, "_title", Text(card.transform, "_title"));
                SceneBuilder.Set(card, "_description", description);
                card.GetComponent<Button>().onClick.AddPersistentListener(card.ButtonClickHandler);
                return card.gameObject;
            }).GetComponent<UI.OtherPersonalAlbomPreviewer>());

            var ads = Child(firstView.transform, "_adsViewsController", new[] { typeof(RectTransform), typeof(UI.OtherProfileAdsViewsController), typeof(UI.AdAlbomsView) });
            ((RectTransform)ads.transform).sizeDelta = new Vector2(1080, 1920);
            var adsContent = Child(ads.transform, "_content", new[] { typeof(RectTransform) });
            SceneBuilder.Set(ads.GetComponent<UI.AdAlbomsView>(), "_content", adsContent.transform);
            SceneBuilder.Set(ads.GetComponent<UI.AdAlbomsView>(), "_albomPreviewerPrefab", PlayerLoopRunner.BuildPrefab(AdCard).GetComponent<UI.AdAlbomPreviewer>());
            SceneBuilder.Set(ads.GetComponent<UI.OtherProfileAdsViewsController>(), "_hisAdsViewContent", adsContent.transform);
            SceneBuilder.Set(ads.GetComponent<UI.OtherProfileAdsViewsController>(), "_adsScrollViewCloseButton", Button(ads.transform, "_adsScrollViewCloseButton", "Up"));
            SceneBuilder.Set(manager, "_adsViewsController", ads.GetComponent<UI.OtherProfileAdsViewsController>());

            // The viewers open over the page while the first view hides.
            var albumViewer = Viewer<OtherPersonalAlbomViewer>(root.transform, "_albomViewer", false);
            SceneBuilder.Set(albumViewer, "_title", Text(albumViewer.transform, "_title"));
            SceneBuilder.Set(firstView, "_albomViewer", albumViewer);
            // Saved on the album view, with nothing in it.
            albumViewer.gameObject.AddComponent<UI.AlbomImageSeter>();
            var adViewer = Viewer<OtherAdAlbomViewer>(root.transform, "_otherAdAlbomViewer", false);
            AdTexts(adViewer, adViewer.transform, typeof(Utility.UI.TextAutomover));
            SceneBuilder.Set(firstView, "_otherAdAlbomViewer", adViewer);
            foreach (var viewer in new AlbomViewer[] { albumViewer, adViewer })
            {
                SceneBuilder.Set(viewer, "_description", viewer.GetComponentInChildren<DescriptionElipseController>().GetComponentInChildren<TextMeshProUGUI>());
                foreach (var (field, label) in new[] { ("_shereButton", "Share"), ("_backButton", "Back") })
                    SceneBuilder.Set(viewer, field, Button(viewer.transform, field, label));
            }
            SceneBuilder.Set(adViewer, "_menu", AdMenu(adViewer.transform));
            // The page's moving labels are plain texts, not input fields.
            foreach (var mover in root.GetComponentsInChildren<Utility.UI.TextAutomover>(true))
                prefab.Leave(mover, "_inputField");
            return prefab.Finish();
        }

        /// <summary>
        /// The feed viewer an ad in the world opens: the ad's album with its texts, the owner's
        /// card and the ad's menu; Back closes it.
        /// </summary>
        private static GameObject BuildAdsFeedViewer()
        {
            var prefab = new SceneBuilder();
            var root = prefab.Root("AdsFeedViewer", typeof(RectTransform), typeof(WorldAdFeedsViewer), typeof(Utility.AddressableReleaser), typeof(Utility.CurrentPageSeter));
            SceneBuilder.Set(root.GetComponent<Utility.CurrentPageSeter>(), "_page", Page.Feed);
            var feed = View<UI.AdFeedViewer>(root, "_adFeedViewer", false);
            SceneBuilder.Set(root.GetComponent<WorldAdFeedsViewer>(), "_adFeedViewer", feed);

            var viewer = Viewer<OtherAdAlbomViewer>(feed.transform, "_otherAdAlbomViewer", true);
            SceneBuilder.Set(feed, "_otherAdAlbomViewer", viewer);
            SceneBuilder.Set(viewer, "_description", viewer.transform.Find("_descriptionView/_description").GetComponent<TextMeshProUGUI>());
            SceneBuilder.Set(viewer, "_shereButton", Button(viewer.transform, "_shereButton", "Share"));
            var back = Button(viewer.transform, "_backButton", "Back");
            back.onClick.AddPersistentListener(root.GetComponent<WorldAdFeedsViewer>().Close);
            SceneBuilder.Set(viewer, "_backButton", back);
            AdTexts(viewer, viewer.transform, typeof(Utility.UI.TextAutomover));
            DescriptionOpener((RectTransform)viewer.transform.Find("_descriptionView"));
            // Its videos play and pause with the feed page.
            SceneBuilder.Set(viewer, "_videoPrefab", PlayerLoopRunner.BuildPrefab(() =>
            {
                var video = Media<UI.AlbomVideoNonFillable>(null, "Video");
                SceneBuilder.Set(video.gameObject.AddComponent<FeedVideoCacher>(), "_videoPlayer", video.GetComponentInChildren<VideoPlayer>(true));
                return Switched(video);
            }).GetComponent<UI.AlbomVideoNonFillable>());

            var owner = View<UI.ProfileShortDataViewer>(feed.gameObject, "_profileShortDataViewer", true);
            var photo = View<UI.ProfileMainMediaViewer>(owner.gameObject, "_profileMainMediaViewer", true);
            SceneBuilder.Set(photo, "_albomImage", Media<UI.AlbomImage>(photo.transform, "Image"));
            SceneBuilder.Set(photo, "_albomVideo", Media<UI.AlbomVideo>(photo.transform, "Video"));
            SceneBuilder.Set(owner, "_name", Child(owner.transform, "_name", new[] { typeof(Utility.UI.TextAutomover) }).GetComponent<Utility.UI.TextAutomover>());
            SceneBuilder.Set(owner, "_button", Button(owner.transform, "_button", "Profile"));

            var menu = View<AdAlbomMenu>(feed.gameObject, "_menu", true);
            SceneBuilder.Set(feed, "_menu", menu);
            SceneBuilder.Set(viewer, "_menu", menu);
            SceneBuilder.Set(menu, "_menuBtn", Button(menu.transform, "_menuBtn", "Menu"));
            var menuView = Child(menu.transform, "_menuView", new[] { typeof(RectTransform) }, false);
            SceneBuilder.Set(menu, "_menuView", menuView);
            foreach (var (field, label) in new[] { ("_saveBtn", "Save"), ("_unsaveBtn", "Unsave"), ("_reportBtn", "Report"), ("_blockUserBtn", "Block user") })
                SceneBuilder.Set(menu, field, Button(menuView.transform, field, label, field == "_reportBtn" ? typeof(Button) : typeof(LoadingableButton)));
            foreach (var mover in root.GetComponentsInChildren<Utility.UI.TextAutomover>(true))
                prefab.Leave(mover, "_inputField");
            return prefab.Finish();
        }

        /// <summary>
        /// A tap on the description view opens it to its text's height, another clamps it back to a
        /// few lines. The stand-in's texts don't size themselves: the text's box is a long one.
        /// </summary>
        private static void DescriptionOpener(RectTransform view)
        {
            var text = (RectTransform)view.Find("_description");
            text.sizeDelta = new Vector2(1000, 600);
            var clamper = view.gameObject.AddComponent<Utility.UI.HeightClamper>();
            SceneBuilder.Set(clamper, "_object", view);
            SceneBuilder.Set(clamper, "_sizeReferenceObject", text);
            var opener = view.gameObject.AddComponent<UI.AdDescriptionOpener>();
            SceneBuilder.Set(opener, "_heightClamper", clamper);
            SceneBuilder.Set(opener, "_button", view.gameObject.AddComponent<Button>());
            SceneBuilder.Set(opener, "_activeMaxheight", 1200f);
            SceneBuilder.Set(opener, "_inactiveMaxHeight", 150f);
        }

        /// <summary>
        /// An album card: a button over the album's first media, with the badge for videos or
        /// several media and the description.
        /// </summary>
        private static T Card<T>(string name, out TextMeshProUGUI description) where T : UI.AlbomPreviewer
        {
            var card = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button), typeof(T)).GetComponent<T>();
            ((RectTransform)card.transform).sizeDelta = new Vector2(600, 900);
            SceneBuilder.Set(card, "_imagePrefab", PlayerLoopRunner.BuildPrefab(() => Media<UI.AlbomImage>(null, "Image").gameObject).GetComponent<UI.AlbomImage>());
            SceneBuilder.Set(card, "_videoPrefab", PlayerLoopRunner.BuildPrefab(() => Media<UI.AlbomVideo>(null, "Video").gameObject).GetComponent<UI.AlbomVideo>());
            SceneBuilder.Set(card, "_albomModeImage", Child(card.transform, "_albomModeImage", new[] { typeof(Image) }, false).GetComponent<Image>());
            SceneBuilder.Set(card, "_descriptionElipseController", Description(card.transform, out description));
            return card;
        }

        /// <summary>
        /// My profile page: the first view (profile fields, main media, the albums and settings
        /// panels), the personal album maker and the album viewer; AddMyAds adds my ads and
        /// saved ads.
        /// </summary>
        private static GameObject BuildMyProfile()
        {
            var prefab = new SceneBuilder();
            var root = prefab.Root("MyProfile", typeof(RectTransform), typeof(MyProfileManager), typeof(Utility.AddressableReleaser), typeof(Utility.CurrentPageSeter));
            SceneBuilder.Set(root.GetComponent<Utility.CurrentPageSeter>(), "_page", Page.MyProfile);
            var manager = root.GetComponent<MyProfileManager>();
            SceneBuilder.Set(manager, "_loader", Child(root.transform, "_loader", active: false));

            var first = View<MyProfileFirstViewController>(root, "_firstView", false);
            SceneBuilder.Set(manager, "_firstView", first);
            Button(first.transform, "_backButton", "Back").onClick.AddPersistentListener(manager.FirstPageBackButtonClickHandler);
            SystemBack(first.gameObject, manager.FirstPageBackButtonClickHandler);
            foreach (var field in new[] { "_name", "_bio", "_email", "_phoneNumber" })
                SceneBuilder.Set(first, field, Child(first.transform, field, new[] { typeof(TMP_InputField) }).GetComponent<TMP_InputField>());
            // The page fills the screen; the name and bio rise onto the on-screen keyboard, spanning the
            // screen's width, while it is open.
            foreach (var page in new[] { (RectTransform)root.transform, (RectTransform)first.transform })
                (page.anchorMin, page.anchorMax, page.sizeDelta) = (Vector2.zero, Vector2.one, Vector2.zero);
            foreach (var field in new[] { "_name", "_bio" })
            {
                var input = first.transform.Find(field);
                ((RectTransform)input).pivot = new Vector2(0.5f, 0);
                var keyboard = input.gameObject.AddComponent<KeyboardBasedInput>();
                SceneBuilder.Set(keyboard, "__canvas", root.transform);
                SceneBuilder.Set(keyboard, "_view", input.GetComponent<RectTransform>());
                SceneBuilder.Set(keyboard, "_input", input.GetComponent<TMP_InputField>());
                SceneBuilder.Set(keyboard, "_targetAnchorMax", new Vector2(1, 0));
                if (field == "_bio")
                    BioAlignment(input, keyboard);
            }
            PhoneKeyboardInput(root, first);
            SceneBuilder.Set(first, "_viewsShower", Shower(first.transform, "_viewsShower"));
            var karma = Child(first.transform, "_karma", new[] { typeof(RectTransform), typeof(Karma) }).GetComponent<Karma>();
            SceneBuilder.Set(karma, "_text", Text(karma.transform, "_text"));
            SceneBuilder.Set(karma, "_karmaIncreaseSpeed", 50f);

            // The main media, held to preview it in the uploader, where it is changed or deleted.
            var mainMediaView = Child(first.transform, "_mainMediaView", new[] { typeof(RectTransform) });
            SceneBuilder.Set(first, "_mainMediaView", mainMediaView.transform);
            var mainMedia = Child(mainMediaView.transform, "_profileMainMediaView", new[] { typeof(RectTransform), typeof(Image), typeof(Utility.UI.PressAndHoldHandler) });
            var hold = new UnityEngine.Events.UnityEvent();
            hold.AddPersistentListener(first.OnMainMediaHolded);
            SceneBuilder.Set(mainMedia.GetComponent<Utility.UI.PressAndHoldHandler>(), "_onHoldPerformed", hold);
            SceneBuilder.Set(first, "_profileMainMediaView", mainMedia);
            Media<UI.AlbomImage>(mainMedia.transform, "Image");
            var mainVideo = Media<UI.AlbomVideo>(mainMedia.transform, "Video");
            // The video plays and pauses with the page.
            SceneBuilder.Set(mainVideo.gameObject.AddComponent<MyProfileVideoCacher>(), "_videoPlayer", mainVideo.GetComponentInChildren<VideoPlayer>(true));
            var mainUploader = Uploader(first.transform, "_mediaUploader", MediaUsage.ProfileMain);
            SceneBuilder.Set(first, "_mediaUploader", mainUploader);
            SceneBuilder.Set(first, "_viewResizer", mainUploader.GetComponentInChildren<UI.ViewResizer>(true));
            SceneBuilder.Set(first, "_profileMainMediaSaveButton", Button(mainUploader.GetComponentInChildren<UI.ViewResizer>(true).transform, "_profileMainMediaSaveButton", "Save"));

            // The two panels the arrows fold out: the albums (top) and the settings (bottom).
            var parentView = Child(first.transform, "_parentView", new[] { typeof(RectTransform) });
            SceneBuilder.Set(first, "_parentView", parentView.transform);
            var topView = Child(parentView.transform, "_topView", new[] { typeof(RectTransform) });
            SceneBuilder.Set(first, "_topView", topView.transform);
            SceneBuilder.Set(first, "_topViewButton", Button(topView.transform, "_topViewButton", "Albums"));
            var mediasView = Child(topView.transform, "_mediasView", new[] { typeof(RectTransform) }, false);
            SceneBuilder.Set(first, "_mediasView", mediasView.transform);
            Button(mediasView.transform, "_createAlbomButton", "Create album").onClick.AddPersistentListener(manager.CreateAlbomButtonClickHandler);
            var alboms = Child(mediasView.transform, "_albomsView", new[] { typeof(RectTransform), typeof(UI.ProfilePersonalAlbomsView), typeof(GridLayoutGroup) }).GetComponent<UI.ProfilePersonalAlbomsView>();
            ((RectTransform)alboms.transform).sizeDelta = new Vector2(1000, 1500);
            var content = Child(alboms.transform, "_content", new[] { typeof(RectTransform) });
            SceneBuilder.Set(alboms, "_content", content.transform);
            SceneBuilder.Set(alboms, "_grid", alboms.GetComponent<GridLayoutGroup>());
            SceneBuilder.Set(alboms, "_albomPreviewerPrefab", PlayerLoopRunner.BuildPrefab(AlbomPreviewer).GetComponent<UI.PersonalAlbomPreviewer>());
            SceneBuilder.Set(alboms, "_uploadingPrefab", PlayerLoopRunner.BuildPrefab(() => Text(null, "Uploading", "Uploading...").gameObject));
            SceneBuilder.Set(first, "_albomsView", alboms);
            SceneBuilder.Set(manager, "_albomsView", alboms);
            SceneBuilder.Set(first, "_albomsViewContent", content.transform);
            var bottomView = Child(parentView.transform, "_bottomView", new[] { typeof(RectTransform) });
            SceneBuilder.Set(first, "_bottomView", bottomView.transform);
            SceneBuilder.Set(first, "_bottomViewButton", Button(bottomView.transform, "_bottomViewButton", "Settings"));
            var settingsView = Child(bottomView.transform, "_settingsView", new[] { typeof(RectTransform) }, false);
            SceneBuilder.Set(first, "_settingsView", settingsView.transform);
            var settingsContent = Child(settingsView.transform, "_settingsContentView", new[] { typeof(RectTransform) });
            SceneBuilder.Set(first, "_settingsContentView", settingsContent.transform);
            AddSettings(root, settingsContent.transform);
            foreach (var (field, value) in new[] { ("_topViewCloseY", -1200f), ("_topViewButtonCloseY", -1200f), ("_mediasViewOpenedHeight", 1500f),
                ("_bottomViewCloseY", 1200f), ("_bottmViewButtonCloseY", 1200f), ("_settingsViewOpenedHeight", 1500f) })
                SceneBuilder.Set(first, field, value);

            // The personal album maker and the album viewer, each over the first view.
            var maker = View<PersonalPostMaker>(root, "_albomMaker", false);
            SceneBuilder.Set(manager, "_albomMaker", maker);
            SceneBuilder.Set(maker, "_createdAlbomUsage", Utility.Tools.AlbomUsage.PersonalAlbom);
            SceneBuilder.Set(maker, "_profilePersonalAlbomsView", alboms);
            SceneBuilder.Set(maker, "_firstVoew", first.gameObject);
            // The maker prepares itself when it opens an album, after its crop frame has woken.
            SceneBuilder.Set(maker, "_prepareOnEnable", false);
            SceneBuilder.Set(maker, "_mediaUploader", Uploader(maker.transform, "_mediaUploader", MediaUsage.Personal, true));
            SceneBuilder.Set(maker, "_albomPoolingView", Pool(maker.transform));
            SceneBuilder.Set(maker, "_albomViewer", Viewer<AlbomViewer>(maker.transform, "_albomViewer", true));
            foreach (var field in new[] { "_title", "_description" })
                SceneBuilder.Set(maker, field, Child(maker.transform, field, new[] { typeof(TMP_InputField) }).GetComponent<TMP_InputField>());
            SceneBuilder.Set(maker, "_uploadedMediasCount", Child(maker.transform, "_uploadedMediasCount", new[] { typeof(TextMeshProUGUI) }).GetComponent<TextMeshProUGUI>());
            SceneBuilder.Set(maker, "_okButton", Button(maker.transform, "_okButton", "Ok"));
            AlbomMakerLayout(root, maker);
            SceneBuilder.Set(maker, "_backButton", Button(maker.transform, "_backButton", "Back"));

            var viewer = Viewer<MyPersonalAlbomViewer>(root.transform, "_albomViewer", false);
            SceneBuilder.Set(first, "_albomViewer", viewer);
            SceneBuilder.Set(viewer, "_albomMaker", maker);
            SceneBuilder.Set(viewer, "_viewsShower", Shower(viewer.transform, "_viewsShower"));
            foreach (var (field, label) in new[] { ("_shereButton", "Share"), ("_backButton", "Back"), ("_editButton", "Edit"), ("_statsButton", "Stats"), ("_deleteButton", "Delete") })
                SceneBuilder.Set(viewer, field, Button(viewer.transform, field, label));
            SceneBuilder.Set(viewer, "_title", Text(viewer.transform, "_title"));
            SceneBuilder.Set(viewer, "_description", viewer.GetComponentInChildren<DescriptionElipseController>().GetComponentInChildren<TextMeshProUGUI>());
            AddMyAds(root, first, manager);
            // The ad maker my ads are edited in doesn't shrink away: its ads don't upload anew.
            prefab.Leave(root.GetComponentInChildren<AdMaker>(true), "_minimizer");
            foreach (var mover in root.GetComponentsInChildren<Utility.UI.TextAutomover>(true))
                prefab.Leave(mover, "_inputField");
            return prefab.Finish();
        }

        /// <summary>
        /// The bio's text lines up on the left while the bio is over the keyboard, centred at rest.
        /// </summary>
        private static void BioAlignment(Transform bio, KeyboardBasedInput keyboard)
        {
            var text = Text(bio, "_text");
            text.horizontalAlignment = HorizontalAlignmentOptions.Center;
            SceneBuilder.Set(keyboard, "_text", text);
            var alignment = text.gameObject.AddComponent<Utility.UI.TMProAlignmentChanger>();
            SceneBuilder.Set(alignment, "_tMPro", text);
            SceneBuilder.Set(alignment, "_onAlignment", HorizontalAlignmentOptions.Left);
            SceneBuilder.Set(alignment, "_offAlignment", HorizontalAlignmentOptions.Center);
            var raised = new UnityEngine.Events.UnityEvent<bool>();
            raised.AddPersistentListener(alignment.ChangeTextAlignment);
            SceneBuilder.Set(keyboard, "_onKeyboardActiveChanged", raised);
        }

        /// <summary>
        /// The phone number is typed in a second field, the number's size, that rises onto the
        /// on-screen keyboard: it keeps the number's text, saves what is typed in it, and hands it
        /// back to the number as the keyboard closes.
        /// </summary>
        private static void PhoneKeyboardInput(GameObject root, MyProfileFirstViewController first)
        {
            var phone = first.transform.Find("_phoneNumber").GetComponent<TMP_InputField>();
            var proxy = Child(first.transform, "_keyboardInput", new[] { typeof(RectTransform), typeof(TMP_InputField), typeof(Utility.UI.SizeFolower) }, false).GetComponent<TMP_InputField>();
            var rect = (RectTransform)proxy.transform;
            (rect.anchorMin, rect.anchorMax, rect.pivot) = (new Vector2(0.5f, 0), new Vector2(0.5f, 0), new Vector2(0.5f, 0));
            SceneBuilder.Set(proxy.GetComponent<Utility.UI.SizeFolower>(), "_target", phone.transform);
            proxy.textComponent = Text(proxy.transform, "Text");
            var handler = phone.gameObject.AddComponent<Utility.UI.KeyboardDoubleInput>();
            SceneBuilder.Set(handler, "_canvas", root.transform);
            SceneBuilder.Set(handler, "_mainInput", phone);
            SceneBuilder.Set(handler, "_keyboardInput", proxy);
            SceneBuilder.Set(handler, "_keyboardText", proxy.textComponent);
            phone.onSelect.AddPersistentListener(handler.OnMainInputSelected);
            phone.onDeselect.AddPersistentListener(handler.OnMainInputDeselected);
            phone.onValueChanged.AddPersistentListener((UnityEngine.Events.UnityAction<string>)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<string>), proxy, typeof(TMP_InputField).GetProperty("text").SetMethod));
            proxy.onDeselect.AddPersistentListener(handler.OnKeyboardInputDeselected);
            proxy.onEndEdit.AddPersistentListener(first.OnPhoneNumberChanged);
        }

        /// <summary>
        /// The album maker fills the page. Its description grows with its text up to a height;
        /// while the on-screen keyboard is open the maker rises onto it, with the description
        /// pinned to its bottom and a taller limit, and the overflow that lies over the
        /// description to take its taps hides. The count of media stays above the media strip and
        /// the Ok button below the description.
        /// </summary>
        private static void AlbomMakerLayout(GameObject root, PersonalPostMaker maker)
        {
            var view = (RectTransform)maker.transform;
            (view.anchorMin, view.anchorMax, view.sizeDelta) = (Vector2.zero, Vector2.one, Vector2.zero);
            var input = maker.transform.Find("_description").GetComponent<TMP_InputField>();
            var rect = (RectTransform)input.transform;
            (rect.anchorMin, rect.anchorMax, rect.pivot, rect.sizeDelta) = (new Vector2(0, 1), new Vector2(1, 1), new Vector2(0.5f, 1), new Vector2(0, 100));
            input.textComponent = Text(input.transform, "Text");
            var clamper = input.gameObject.AddComponent<Utility.UI.HeightClamper>();
            SceneBuilder.Set(clamper, "_object", rect);
            SceneBuilder.Set(clamper, "_sizeReferenceObject", input.textComponent.transform);
            clamper._size = new MinMax(100, 300);
            var keyboard = input.gameObject.AddComponent<DescriptionKeyboardBasedInput>();
            foreach (var (field, value) in new (string, object)[] { ("__canvas", root.transform), ("_view", view), ("_inputRectTf", rect), ("_input", input), ("_text", input.textComponent),
                ("_sizeClamper", clamper), ("_keyboardOffSizeClamperMax", 300f), ("_keyboardOnSizeClamperMax", 600f) })
                SceneBuilder.Set(keyboard, field, value);
            var overflow = Button(maker.transform, "_overflow", "");
            overflow.onClick.AddPersistentListener(keyboard.OnClickOverflowObject);
            SceneBuilder.Set(overflow.gameObject.AddComponent<Utility.UI.RectTransformFolower>(), "_target", rect);
            SceneBuilder.Set(keyboard, "_overflow", overflow.gameObject);

            var count = maker.transform.Find("_uploadedMediasCount").gameObject.AddComponent<Utility.UI.DistanceAdjusterFromBottomObjectYClamp>();
            foreach (var (field, value) in new (string, object)[] { ("_object", count.transform), ("_pivotObject", maker.transform.Find("_albomPoolingView")), ("_distance", 20f),
                ("_objectSide", Utility.UI.VerticalSide.Bottom), ("_pivotObjectSide", Utility.UI.VerticalSide.Top), ("_minY", -900f), ("_maxY", 900f) })
                SceneBuilder.Set(count, field, value);
            var ok = maker.transform.Find("_okButton").gameObject.AddComponent<Utility.UI.DistanceAdjusterFromTopObject>();
            (((RectTransform)ok.transform).anchorMin, ((RectTransform)ok.transform).anchorMax) = (new Vector2(0.5f, 1), new Vector2(0.5f, 1));
            foreach (var (field, value) in new (string, object)[] { ("_object", ok.transform), ("_pivotObject", rect), ("_distance", 20f),
                ("_objectSide", Utility.UI.VerticalSide.Top), ("_pivotObjectSide", Utility.UI.VerticalSide.Bottom) })
                SceneBuilder.Set(ok, field, value);
        }

        /// <summary>
        /// The settings panel: my location (country, region, city), the account's buttons, and
        /// the views they open over the page.
        /// </summary>
        private static void AddSettings(GameObject root, Transform content)
        {
            var settings = Child(content, "_settings", new[] { typeof(RectTransform), typeof(MyProfileSettingsManager) }).GetComponent<MyProfileSettingsManager>();
            var countries = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<Scriptables.Countries>("Assets/ScriptableObjects/Countries.asset").WaitForCompletion();
            SceneBuilder.Set(settings, "_countries", countries);
            foreach (var (level, label) in new[] { ("country", "Country"), ("region", "Region"), ("city", "City") })
            {
                var button = Button(settings.transform, $"_{level}Button", label);
                var field = button.gameObject.AddComponent<Utility.UI.ActivityChangerColorTextOriented>();
                var text = button.GetComponentInChildren<TextMeshProUGUI>();
                SceneBuilder.Set(field, "_textItems", new[] { new Utility.UI.ActivityChangerColorTextOriented.ItemTextData { textField = text, textInactive = label } });
                SceneBuilder.Set(settings, $"_{level}Field", field);
                SceneBuilder.Set(settings, $"_{level}Button", button);
                if (level == "country")
                {
                    SceneBuilder.Set(settings, "_countryTextField", text.transform);
                    SceneBuilder.Set(settings, "_countryFlagImage", Child(button.transform, "_countryFlagImage", new[] { typeof(Image) }, false).GetComponent<Image>());
                }
            }
            foreach (var (field, label) in new[] { ("_changePasswordButton", "Change password"), ("_deleteAccountButton", "Delete account"), ("_logOutButton", "Log out"),
                ("_helpButton", "Help"), ("_privacyPolicy", "Privacy policy"), ("_blockedUsers", "Blocked users") })
                SceneBuilder.Set(settings, field, Button(settings.transform, field, label));

            var changer = View<PasswordChanger>(root, "_changePasswordView", false);
            SceneBuilder.Set(settings, "_changePasswordView", changer.gameObject);
            foreach (var field in new[] { "_oldPassword", "_newPassword", "_repeatPassword" })
            {
                Password(changer, field);
                SceneBuilder.Set(changer, field + "Validation", Text(changer.transform, field + "Validation"));
            }
            SceneBuilder.Set(changer, "_okButton", Button(changer.transform, "_okButton", "Change"));
            SceneBuilder.Set(changer, "_cancellButton", Button(changer.transform, "_cancellButton", "Cancel"));

            var deleter = View<AccountDeleter>(root, "_accountDeleter", false);
            SceneBuilder.Set(settings, "_accountDeleter", deleter);
            Password(deleter, "_passwordInput");
            SceneBuilder.Set(deleter, "_validation", Text(deleter.transform, "_validation"));
            SceneBuilder.Set(deleter, "_okBtn", Button(deleter.transform, "_okBtn", "Delete"));
            SceneBuilder.Set(deleter, "_cancelBtn", Button(deleter.transform, "_cancelBtn", "Cancel"));

            var help = View<UI.HelperPopUp>(root, "_helpView", false);
            SceneBuilder.Set(settings, "_reportView", help.gameObject);
            var message = Child(help.transform, "_input", new[] { typeof(TMP_InputField) }).GetComponent<TMP_InputField>();
            SceneBuilder.Set(help, "_input", message);
            // The message's text is as tall as its lines, centred while empty and from the top left once written.
            message.textComponent = Text(message.transform, "Text");
            var messageHeight = message.textComponent.gameObject.AddComponent<Utility.UI.ClampingScrollingInputFieldAdjuster>();
            SceneBuilder.Set(messageHeight, "_alignmentWithText", TextAlignmentOptions.TopLeft);
            SceneBuilder.Set(messageHeight, "_alignmentWithEmpty", TextAlignmentOptions.Center);
            SceneBuilder.Set(help, "_okButton", Button(help.transform, "_okButton", "Send"));
            SceneBuilder.Set(help, "_cancelButton", Button(help.transform, "_cancelButton", "Cancel"));

            SceneBuilder.Set(settings, "_privacyPolicyView", Document(root, "_privacyPolicyView", "Privacy policy"));

            var blocked = Document(root, "_blockedUsersView", "Blocked users").AddComponent<BlockedUsersView>();
            SceneBuilder.Set(settings, "_blockedUsersView", blocked.gameObject);
            var search = Child(blocked.transform, "_searchInput", new[] { typeof(TMP_InputField) }).GetComponent<TMP_InputField>();
            SceneBuilder.Set(blocked, "_searchInput", search);
            BlockedUsersSearch(search);
            var rows = Child(blocked.transform, "_parent", new[] { typeof(RectTransform) });
            SceneBuilder.Set(blocked, "_parent", rows.transform);
            // The list scrolls with a vertical drag over it.
            SceneBuilder.Set(rows.AddComponent<ManuallyScroller>(), "_scrollRect", blocked.gameObject.AddComponent<ScrollRect>());
            SceneBuilder.Set(rows.GetComponent<ManuallyScroller>(), "_speed", 0.1f);
            SceneBuilder.Set(blocked, "_profileViewPrefab", PlayerLoopRunner.BuildPrefab(() =>
            {
                var row = new GameObject("BlockedProfileViewer", typeof(RectTransform), typeof(UI.BlockedProfileViewer));
                var viewer = row.GetComponent<UI.BlockedProfileViewer>();
                var avatar = Child(row.transform, "_profileMainMediaViewer", new[] { typeof(RectTransform), typeof(UI.ProfileMainMediaViewer) }).GetComponent<UI.ProfileMainMediaViewer>();
                var image = Media<UI.AlbomImage>(avatar.transform, "Image");
                SceneBuilder.Set(avatar, "_albomImage", image);
                SceneBuilder.Set(avatar, "_albomVideo", Media<UI.AlbomVideo>(avatar.transform, "Video"));
                SceneBuilder.Set(avatar, "_rawImage", image.GetComponentInChildren<RawImage>());
                SceneBuilder.Set(viewer, "_profileMainMediaViewer", avatar);
                var open = Button(row.transform, "_openProfileButton", "");
                SceneBuilder.Set(viewer, "_name", open.GetComponentInChildren<TextMeshProUGUI>());
                SceneBuilder.Set(viewer, "_openProfileButton", open);
                var unblock = Child(row.transform, "_unblockButton", new[] { typeof(Image), typeof(LoadingableButton) }).GetComponent<LoadingableButton>();
                Text(unblock.transform, "Text", "Unblock");
                SceneBuilder.Set(viewer, "_unblockButton", unblock);
                return row;
            }).GetComponent<UI.BlockedProfileViewer>());

            // The pick lists: the countries from the Countries asset, the regions and cities from
            // whatever fills them.
            var countriesView = View<CountriesSearchingView>(root, "_countriesSearchView", false);
            SceneBuilder.Set(settings, "_countriesSearchView", countriesView);
            SceneBuilder.Set(countriesView, "_countries", countries);
            SceneBuilder.Set(countriesView, "_itemPrefab", PlayerLoopRunner.BuildPrefab(() => Item<UI.CountryItem>("CountryItem")).GetComponent<UI.CountryItem>());
            Search(countriesView);
            foreach (var field in new[] { "_regionsSearchView", "_citiesSearchView" })
            {
                var list = View<TextFieldsSearchingView>(root, field, false);
                SceneBuilder.Set(settings, field, list);
                SceneBuilder.Set(list, "_itemPrefab", PlayerLoopRunner.BuildPrefab(() => Item<Utility.UI.TextHandler>("Item")).GetComponent<Utility.UI.TextHandler>());
                Search(list);
            }
        }

        /// <summary>
        /// The blocked users' search: a membrane over the field takes the tap that starts editing
        /// and comes back when it ends; the field's icon shows whether it holds text (blank art).
        /// </summary>
        private static void BlockedUsersSearch(TMP_InputField search)
        {
            var selecter = search.gameObject.AddComponent<Utility.UI.InputFieldSelecter>();
            SceneBuilder.Set(selecter, "_input", search);
            var membrane = Button(search.transform.parent, "_searchMembrane", "");
            membrane.onClick.AddPersistentListener(selecter.ActivateInput);
            SceneBuilder.Set(selecter, "_membrane", membrane.gameObject);
            search.onEndEdit.AddPersistentListener(selecter.DeactivateInput);
            var icon = Child(search.transform.parent, "_searchIcon", new[] { typeof(Image), typeof(Utility.UI.InputFieldOnValueChangeSpriteChanger) });
            var changer = icon.GetComponent<Utility.UI.InputFieldOnValueChangeSpriteChanger>();
            SceneBuilder.Set(changer, "_image", icon.GetComponent<Image>());
            foreach (var field in new[] { "_spriteEmpty", "_spriteFull" })
            {
                var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
                sprite.name = field;
                SceneBuilder.Set(changer, field, sprite);
            }
            search.onValueChanged.AddPersistentListener(changer.OnvalueChanged);
        }

        /// <summary>
        /// A pick list's search field, close button and list.
        /// </summary>
        private static void Search(LocalSearchingView view)
        {
            SceneBuilder.Set(view, "_input", Child(view.transform, "_input", new[] { typeof(TMP_InputField) }).GetComponent<TMP_InputField>());
            SceneBuilder.Set(view, "_closeButton", Button(view.transform, "_closeButton", "Close"));
            SceneBuilder.Set(view, "_content", Child(view.transform, "_content", new[] { typeof(RectTransform) }).transform);
        }

        /// <summary>
        /// A pick list's item: its text (and a flag for a country), tapped to choose it.
        /// </summary>
        private static GameObject Item<T>(string name) where T : Utility.UI.TextHandler
        {
            var button = Button(null, name, "");
            var item = button.gameObject.AddComponent<T>();
            SceneBuilder.Set(item, "_textField", button.GetComponentInChildren<TextMeshProUGUI>());
            if (item is Utility.UI.TextImageHandler)
                SceneBuilder.Set(item, "_image", Child(button.transform, "_image", new[] { typeof(Image) }).GetComponent<Image>());
            button.onClick.AddPersistentListener(item.ClickHandler);
            return button.gameObject;
        }

        /// <summary>
        /// My ads and saved ads, in two tabs under the albums panel: each a grid of cards that a
        /// long press puts in select mode (its tool bar deletes the selected). The viewers wait in
        /// their own hidden views (they close by hiding their parent), the ad maker my ads are
        /// edited in beside them, and the readvertise view with its dial.
        /// </summary>
        private static void AddMyAds(GameObject root, MyProfileFirstViewController first, MyProfileManager manager)
        {
            var ads = Child(first.transform, "_adsView", new[] { typeof(RectTransform), typeof(UI.MyProfileAdsViewsController) }).GetComponent<UI.MyProfileAdsViewsController>();
            var myAds = AdGrid<UI.AdAlbomsView, Utility.UI.MyAdsSelectionManager>(ads, "_myAdsView", MyAdCard, true);
            var savedAds = AdGrid<UI.SavedAdAlbomsView, Utility.UI.AdsSelectionManager>(ads, "_savedAdsView", SavedAdCard, false);
            SceneBuilder.Set(first, "_myAdAlbomsView", myAds);
            SceneBuilder.Set(first, "_savedAdAlbomsView", savedAds);
            foreach (var (tab, label, on) in new[] { ("_myAdsView", "My ads", true), ("_savedAdsView", "Saved ads", false) })
            {
                SceneBuilder.Set(ads, tab + "Button", Button(ads.transform, tab + "Button", label));
                SceneBuilder.Set(ads, tab + "SelectinImage", Child(ads.transform, tab + "SelectinImage", new[] { typeof(Image) }, on));
                SceneBuilder.Set(ads, tab + "Header", Text(ads.transform, tab + "Header", label));
                SceneBuilder.Set(ads, tab + "Content", ads.transform.Find(tab + "/_content"));
            }
            SceneBuilder.Set(ads, "_adsScrollViewCloseButton", Button(ads.transform, "_adsScrollViewCloseButton", "Up"));

            var myAdViewer = Viewer<MyAdAlbomViewer>(root.transform, "_myAdAlbomViewer", false);
            foreach (var (field, label) in new[] { ("_shereButton", "Share"), ("_backButton", "Back"), ("_editButton", "Edit"), ("_statsButton", "Stats"), ("_deleteButton", "Delete") })
                SceneBuilder.Set(myAdViewer, field, Button(myAdViewer.transform, field, label));
            AdViewerTexts(myAdViewer);
            SceneBuilder.Set(myAdViewer, "_viewsShower", Shower(myAdViewer.transform, "_viewsShower"));
            SceneBuilder.Set(myAdViewer, "_adStatus", Status(myAdViewer.transform));
            var adMaker = Child(root.transform, "_adMaker", new[] { typeof(RectTransform), typeof(AdMaker) }, false).GetComponent<AdMaker>();
            AdMakerViews(adMaker, true);
            SceneBuilder.Set(myAdViewer, "_adMaker", adMaker);
            SceneBuilder.Set(first, "_myAdAlbomViewer", myAdViewer);

            var savedViewer = Viewer<SavedAdAlbomViewer>(root.transform, "_savedAdAlbomViewer", false);
            foreach (var (field, label) in new[] { ("_shereButton", "Share"), ("_backButton", "Back"), ("_romoveFromSavedAdsButton", "Remove") })
                SceneBuilder.Set(savedViewer, field, Button(savedViewer.transform, field, label));
            AdViewerTexts(savedViewer);
            SceneBuilder.Set(savedViewer, "_profileShortDataViewer", ShortData(savedViewer.transform));
            SceneBuilder.Set(savedViewer, "_menu", AdMenu(savedViewer.transform));
            SceneBuilder.Set(first, "_savedAdAlbomViewer", savedViewer);

            var readvertise = Child(root.transform, "_readvertiseView", new[] { typeof(RectTransform) }, false);
            SceneBuilder.Set(first, "_readvertiseView", readvertise);
            SceneBuilder.Set(manager, "_readvertiseView", readvertise);
            SceneBuilder.Set(first, "_timer", Dial(readvertise.transform, "_timer", true));
        }

        /// <summary>
        /// A grid of ad cards with its select mode: the selection manager over the cards and its
        /// tool bar, hidden until a long press.
        /// </summary>
        private static TGrid AdGrid<TGrid, TSelection>(Component parent, string name, Func<GameObject> card, bool active)
            where TGrid : UI.GridAlbomsView where TSelection : Utility.UI.SelectionManagerBase
        {
            var grid = Child(parent.transform, name, new[] { typeof(RectTransform), typeof(TGrid), typeof(TSelection) }, active).GetComponent<TGrid>();
            ((RectTransform)grid.transform).sizeDelta = new Vector2(1080, 1920);
            SceneBuilder.Set(grid, "_content", Child(grid.transform, "_content", new[] { typeof(RectTransform) }).transform);
            SceneBuilder.Set(grid, "_albomPreviewerPrefab", PlayerLoopRunner.BuildPrefab(card).GetComponent<UI.AlbomPreviewer>());
            var selection = grid.GetComponent<TSelection>();
            SceneBuilder.Set(grid, "_selectionManagerBase", selection);
            var toolBar = Child(grid.transform, "_selectModeToolBar", new[] { typeof(RectTransform) }, false);
            SceneBuilder.Set(selection, "_selectModeToolBar", toolBar);
            foreach (var (field, label) in new[] { ("_selectAllButton", "Select all"), ("_unselectAllButton", "Unselect all"), ("_cancelSelectionButton", "Cancel"), ("_deleteSelectedsButton", "Delete") })
                SceneBuilder.Set(selection, field, Button(toolBar.transform, field, label));
            toolBar.transform.Find("_unselectAllButton").gameObject.SetActive(false);
            return grid;
        }

        /// <summary>
        /// A card of my ad: the ad card with its views and status, selectable by a long press.
        /// </summary>
        private static GameObject MyAdCard()
        {
            var card = AdCard<UI.MyAdAlbomPreviewer>();
            var previewer = card.GetComponent<UI.MyAdAlbomPreviewer>();
            var shower = Shower(card.transform, "_viewsShower");
            new SceneBuilder().Fill(shower);
            SceneBuilder.Set(previewer, "_viewsShower", shower);
            SceneBuilder.Set(previewer, "_adStatus", Status(card.transform));
            SceneBuilder.Set(HoldSelector<Utility.UI.MyAdAlbomPreviewerHoldSelector>(card), "_myAdAlbomPreviewer", previewer);
            return card;
        }

        /// <summary>
        /// A card of a saved ad: the ad card with its owner, selectable by a long press.
        /// </summary>
        private static GameObject SavedAdCard()
        {
            var card = AdCard();
            // The card keeps its owner while the list hides behind a viewer.
            SceneBuilder.Set(ShortData(card.transform), "_cleanOnDisable", false);
            SceneBuilder.Set(HoldSelector<Utility.UI.AdAlbomPreviewerHoldSelector>(card), "_adAlbomPreviewer", card.GetComponent<UI.AdAlbomPreviewer>());
            return card;
        }

        /// <summary>
        /// The long-press selector of a card, with the check box it shows in select mode.
        /// </summary>
        private static T HoldSelector<T>(GameObject card) where T : Utility.UI.HoldSelector
        {
            var selector = card.AddComponent<T>();
            var view = Child(card.transform, "_checkBoxView", new[] { typeof(RectTransform) }, false);
            var box = Child(view.transform, "_checkBox", new[] { typeof(Button), typeof(Utility.UI.CheckBox) });
            box.GetComponent<Button>().onClick.AddPersistentListener(box.GetComponent<Utility.UI.CheckBox>().OnClicked);
            SceneBuilder.Set(box.GetComponent<Utility.UI.CheckBox>(), "_check", Text(box.transform, "_check", "[x]").gameObject.AddComponent<Image>());
            box.GetComponent<Utility.UI.CheckBox>().ForceSetValue(false);
            SceneBuilder.Set(selector, "_checkBoxView", view);
            SceneBuilder.Set(selector, "_checkBox", box.GetComponent<Utility.UI.CheckBox>());
            return selector;
        }

        /// <summary>
        /// An ad's review status: its text, the points, the end date, and the buttons its states
        /// show (the reject-reason button is wired by its state).
        /// </summary>
        private static UI.AdStatus Status(Transform parent)
        {
            var status = Child(parent, "_adStatus", new[] { typeof(RectTransform), typeof(UI.AdStatus) }).GetComponent<UI.AdStatus>();
            status.statusText = Text(status.transform, "statusText");
            status.pointsParent = Child(status.transform, "pointsParent", new[] { typeof(RectTransform) });
            for (var i = 0; i < 3; i++)
                Child(status.pointsParent.transform, "Point", new[] { typeof(Image) });
            status.expendDateText = Text(status.transform, "expendDateText");
            status.reactivateButton = Button(status.transform, "reactivateButton", "Readvertise");
            status.reactivateButton.onClick.AddPersistentListener(status.ReadvertizeButtonClickHandler);
            status.activateButton = Button(status.transform, "activateButton", "Activate");
            status.activateButton.onClick.AddPersistentListener(status.ActivateButtonClickHandler);
            status.stopButton = Button(status.transform, "stopButton", "Stop");
            status.stopButton.onClick.AddPersistentListener(status.StopButtonClickHandler);
            status.showRejectMessageButton = Button(status.transform, "showRejectMessageButton", "Why?");
            status.showRejectMessageButton.gameObject.SetActive(false);
            return status;
        }

        /// <summary>
        /// The texts of an ad viewer (moving labels for the title, link and price) and its
        /// description.
        /// </summary>
        private static void AdViewerTexts(AdAlbomViewer viewer)
        {
            AdTexts(viewer, viewer.transform, typeof(Utility.UI.TextAutomover));
            SceneBuilder.Set(viewer, "_description", viewer.GetComponentInChildren<DescriptionElipseController>().GetComponentInChildren<TextMeshProUGUI>());
        }

        /// <summary>
        /// A short profile card: the main media, name, karma, and a button that opens the profile.
        /// </summary>
        private static UI.ProfileShortDataViewer ShortData(Transform parent)
        {
            var card = Child(parent, "_profileShortDataViewer", new[] { typeof(RectTransform), typeof(UI.ProfileShortDataViewer) }).GetComponent<UI.ProfileShortDataViewer>();
            var media = Child(card.transform, "_profileMainMediaViewer", new[] { typeof(RawImage), typeof(UI.ProfileMainMediaViewer) }).GetComponent<UI.ProfileMainMediaViewer>();
            SceneBuilder.Set(media, "_rawImage", media.GetComponent<RawImage>());
            SceneBuilder.Set(media, "_albomImage", Media<UI.AlbomImage>(media.transform, "Image"));
            SceneBuilder.Set(media, "_albomVideo", Media<UI.AlbomVideo>(media.transform, "Video"));
            SceneBuilder.Set(card, "_profileMainMediaViewer", media);
            SceneBuilder.Set(card, "_name", Child(card.transform, "_name", new[] { typeof(Utility.UI.TextAutomover) }).GetComponent<Utility.UI.TextAutomover>());
            var karma = Child(card.transform, "_karma", new[] { typeof(RectTransform), typeof(Karma) }).GetComponent<Karma>();
            SceneBuilder.Set(karma, "_text", Text(karma.transform, "_text"));
            SceneBuilder.Set(karma, "_line", Child(karma.transform, "_line", new[] { typeof(Image) }).GetComponent<Image>());
            SceneBuilder.Set(karma, "_karmaIncreaseSpeed", 50f);
            SceneBuilder.Set(card, "_karma", karma);
            SceneBuilder.Set(card, "_button", Button(card.transform, "_button", "Profile"));
            return card;
        }

        /// <summary>
        /// An album card: its first media, title, description and views, a button to open it.
        /// </summary>
        private static GameObject AlbomPreviewer()
        {
            var card = new SceneBuilder();
            var previewer = card.Root<UI.PersonalAlbomPreviewer>("PersonalAlbomPreviewer");
            previewer.gameObject.AddComponent<Button>().onClick.AddPersistentListener(previewer.ButtonClickHandler);
            SceneBuilder.Set(previewer, "_imagePrefab", PlayerLoopRunner.BuildPrefab(() => Media<UI.AlbomImage>(null, "Image").gameObject).GetComponent<UI.AlbomImage>());
            SceneBuilder.Set(previewer, "_videoPrefab", PlayerLoopRunner.BuildPrefab(() => Media<UI.AlbomVideo>(null, "Video").gameObject).GetComponent<UI.AlbomVideo>());
            SceneBuilder.Set(previewer, "_viewsShower", Shower(previewer.transform, "_viewsShower"));
            SceneBuilder.Set(previewer, "_title", Text(previewer.transform, "_title"));
            SceneBuilder.Set(previewer, "_descriptionElipseController", Description(previewer.transform, out var description));
            SceneBuilder.Set(previewer, "_description", description);
            return card.Finish();
        }

        /// <summary>
        /// A views count: the number beside its icon.
        /// </summary>
        private static ViewsShower Shower(Transform parent, string name)
        {
            var shower = Child(parent, name, new[] { typeof(RectTransform), typeof(ViewsShower) }).GetComponent<ViewsShower>();
            SceneBuilder.Set(shower, "_text", Text(shower.transform, "_text"));
            return shower;
        }

        /// <summary>
        /// An album media: its view holds the picture (and the video player for a video).
        /// </summary>
        private static T Media<T>(Transform parent, string name) where T : UI.AlbomMedia
        {
            var media = Child(parent, name, new[] { typeof(RectTransform), typeof(T) }).GetComponent<T>();
            var view = Child(media.transform, "_view", typeof(UI.AlbomVideo).IsAssignableFrom(typeof(T)) ? new[] { typeof(RawImage), typeof(VideoPlayer) } : new[] { typeof(RawImage) });
            SceneBuilder.Set(media, "_view", view.transform);
            SceneBuilder.Set(media, "_rawImage", view.GetComponent<RawImage>());
            if (media is UI.AlbomVideo)
                SceneBuilder.Set(media, "_videoPlayer", view.GetComponent<VideoPlayer>());
            return media;
        }

        /// <summary>
        /// An ad card: the media, then the ad mark, title, link and price rows over it.
        /// </summary>
        private static GameObject AdCard() => AdCard<UI.AdAlbomPreviewer>();

        private static GameObject AdCard<T>() where T : UI.AdAlbomPreviewer
        {
            var card = Card<T>("AdCard", out var description);
            SceneBuilder.Set(card, "_description", description);
            card.GetComponent<Button>().onClick.AddPersistentListener(card.ButtonClickHandler);
            var media = Child(card.transform, "_mediaParent", new[] { typeof(RectTransform) });
            media.transform.SetSiblingIndex(0);
            SceneBuilder.Set(card, "_mediaParent", media.transform);
            var items = Child(card.transform, "_uiItemsView", new[] { typeof(RectTransform) });
            ((RectTransform)items.transform).sizeDelta = new Vector2(600, 900);
            SceneBuilder.Set(card, "_uiItemsView", items.transform);
            AdTexts(card, items.transform, typeof(TextMeshProUGUI));
            return card.gameObject;
        }

        /// <summary>
        /// The ad mark, title, link and price of an ad card or viewer; the link and price sit in
        /// rows that hide when the ad has none.
        /// </summary>
        private static void AdTexts(Component owner, Transform parent, Type text)
        {
            SceneBuilder.Set(owner, "_adText", Text(parent, "_adText", "Ad").gameObject);
            SceneBuilder.Set(owner, "_title", Child(parent, "_title", new[] { text }).GetComponent(text));
            foreach (var row in new[] { "_link", "_price" })
            {
                var rowObject = Child(parent, row + "Object", new[] { typeof(RectTransform) });
                SceneBuilder.Set(owner, row + "Object", rowObject);
                SceneBuilder.Set(owner, row, Child(rowObject.transform, row, new[] { text }).GetComponent(text));
            }
        }

        /// <summary>
        /// An ad's menu: its button, and the view it opens with Save or Unsave, Report and Block
        /// user.
        /// </summary>
        private static AdAlbomMenu AdMenu(Transform parent)
        {
            var menu = Child(parent, "_menu", new[] { typeof(RectTransform), typeof(AdAlbomMenu) }).GetComponent<AdAlbomMenu>();
            SceneBuilder.Set(menu, "_menuBtn", Button(menu.transform, "_menuBtn", "Menu"));
            var view = Child(menu.transform, "_menuView", new[] { typeof(RectTransform) }, false);
            SceneBuilder.Set(menu, "_menuView", view);
            foreach (var (field, label) in new[] { ("_saveBtn", "Save"), ("_unsaveBtn", "Unsave"), ("_reportBtn", "Report"), ("_blockUserBtn", "Block user") })
                SceneBuilder.Set(menu, field, Button(view.transform, field, label, field == "_reportBtn" ? typeof(Button) : typeof(LoadingableButton)));
            return menu;
        }

        /// <summary>
        /// A report view: hidden until an ad menu opens it, its reason toggles shown once the
        /// options arrive, a field for a typed reason, Submit and Cancel.
        /// </summary>
        private static ReportView ReportView(Transform parent, string name, ReportType type)
        {
            var report = Child(parent, name, new[] { typeof(RectTransform), typeof(ReportView) }).GetComponent<ReportView>();
            SceneBuilder.Set(report, "_reportType", type);
            var view = Child(report.transform, "_view", new[] { typeof(RectTransform) }, false);
            SceneBuilder.Set(report, "_view", view);
            var toggles = new Toggle[4];
            for (var i = 0; i < toggles.Length; i++)
            {
                toggles[i] = Child(view.transform, "Option" + (i + 1), new[] { typeof(Toggle) }, false).GetComponent<Toggle>();
                Text(toggles[i].transform, "Label");
            }
            SceneBuilder.Set(report, "_toggless", toggles);
            SceneBuilder.Set(report, "_input", Child(view.transform, "_input", new[] { typeof(TMP_InputField) }).GetComponent<TMP_InputField>());
            SceneBuilder.Set(report, "_submitBtn", Button(view.transform, "_submitBtn", "Submit"));
            SceneBuilder.Set(report, "_cancelBtn", Button(view.transform, "_cancelBtn", "Cancel"));
            return report;
        }

        /// <summary>
        /// A media uploader: its buttons, and the crop frame (ViewResizer) the picked media shows in.
        /// </summary>
        private static UI.MediaUploader Uploader(Transform parent, string name, MediaUsage usage, bool frameShown = false)
        {
            var uploader = Child(parent, name, new[] { typeof(RectTransform), typeof(UI.MediaUploader) }).GetComponent<UI.MediaUploader>();
            SceneBuilder.Set(uploader, "_mediaUsage", usage);
            SceneBuilder.Set(uploader, "_imageSupport", true);
            SceneBuilder.Set(uploader, "_videoSupport", true);
            var resizer = Child(uploader.transform, "_viewResizer", new[] { typeof(RectTransform), typeof(UI.ViewResizer) }, frameShown).GetComponent<UI.ViewResizer>();
            ((RectTransform)resizer.transform).sizeDelta = new Vector2(1000, 1000);
            SceneBuilder.Set(uploader, "_viewResizer", resizer);
            var area = Child(resizer.transform, "_areaView", new[] { typeof(RectTransform) });
            ((RectTransform)area.transform).sizeDelta = new Vector2(1000, 1000);
            SceneBuilder.Set(resizer, "_areaView", area.transform);
            // The crop frame, with the media filling it.
            var frame = Child(area.transform, "_resizeView", new[] { typeof(RectTransform) });
            ((RectTransform)frame.transform).sizeDelta = new Vector2(1000, 1000);
            SceneBuilder.Set(resizer, "_resizeView", frame.transform);
            var image = Child(frame.transform, "_imageView", new[] { typeof(RectTransform), typeof(UI.DragHandler) });
            SceneBuilder.Set(resizer, "_imageView", image.transform);
            SceneBuilder.Set(resizer, "_imageDrag", image.GetComponent<UI.DragHandler>());
            SceneBuilder.Set(uploader, "_rawImage", Child(image.transform, "_rawImage", new[] { typeof(RawImage), typeof(Utility.UI.ScalerToMatchParent) }).GetComponent<RawImage>());
            SceneBuilder.Set(uploader, "_videoPlayer", Child(image.transform, "_videoPlayer", new[] { typeof(Image), typeof(VideoPlayer) }, false).GetComponent<VideoPlayer>());
            foreach (var side in new[] { "_leftTopDrag", "_leftBottomDrag", "_rightTopDrag", "_rightBottomDrag", "_leftDrag", "_rightDrag", "_topDrag", "_bottomDrag" })
                SceneBuilder.Set(resizer, side, Child(frame.transform, side, new[] { typeof(RectTransform), typeof(UI.DragHandler) }).GetComponent<UI.DragHandler>());
            SceneBuilder.Set(uploader, "_deleteButton", Button(resizer.transform, "_deleteButton", "Delete"));
            var buttons = Child(resizer.transform, "_uploadingButtons", new[] { typeof(RectTransform) });
            SceneBuilder.Set(uploader, "_uploadingButton", Button(buttons.transform, "_uploadingButton", "Change"));
            SceneBuilder.Set(uploader, "_uploadingButtonInsideView", Button(uploader.transform, "_uploadingButtonInsideView", "Choose media"));
            return uploader;
        }

        /// <summary>
        /// The strip of the album maker's media, a few media views reused as it scrolls.
        /// </summary>
        private static Utility.UI.AlbomPoolingScrollView Pool(Transform parent)
        {
            var pool = Child(parent, "_albomPoolingView", new[] { typeof(RectTransform), typeof(Utility.UI.AlbomPoolingScrollView) }).GetComponent<Utility.UI.AlbomPoolingScrollView>();
            var mask = Child(pool.transform, "_mask", new[] { typeof(RectTransform) });
            ((RectTransform)mask.transform).sizeDelta = new Vector2(1000, 200);
            SceneBuilder.Set(pool, "_mask", mask.transform);
            // The strip is dragged sideways, masked by its parent.
            var content = Child(mask.transform, "_content", new[] { typeof(RectTransform), typeof(Utility.UI.HorizontalStepDrager), typeof(MaskResizer) });
            SceneBuilder.Set(pool, "_content", content.transform);
            SceneBuilder.Set(content.GetComponent<MaskResizer>(), "_this", content.transform);
            SceneBuilder.Set(content.GetComponent<MaskResizer>(), "_parent", mask.transform);
            SceneBuilder.Set(content.GetComponent<MaskResizer>(), "_mask", mask.transform);
            SceneBuilder.Set(pool, "_layoutDirection", Utility.UI.Direction.Horizontal);
            SceneBuilder.Set(pool, "_selectionObject", Child(pool.transform, "_selectionObject", new[] { typeof(RectTransform) }, false).transform);
            var reserve = Child(pool.transform, "_reservedMediasParent", new[] { typeof(RectTransform) });
            SceneBuilder.Set(pool, "_reservedMediasParent", reserve.transform);
            SceneBuilder.Set(pool, "_albomImages", Enumerable.Range(0, 6).Select(i => Media<UI.AlbomImage>(reserve.transform, "Image")).ToArray());
            SceneBuilder.Set(pool, "_albomVideos", Enumerable.Range(0, 6).Select(i => Media<UI.AlbomVideo>(reserve.transform, "Video")).ToArray());
            foreach (Transform media in reserve.transform)
                media.gameObject.SetActive(false);
            SceneBuilder.Set(pool, "_emptyMediaPrefab", PlayerLoopRunner.BuildPrefab(() =>
            {
                var item = new GameObject("Media", typeof(RectTransform), typeof(UI.AlbomMediaSeter), typeof(Button));
                ((RectTransform)item.transform).sizeDelta = new Vector2(200, 200);
                item.GetComponent<Button>().onClick.AddPersistentListener(item.GetComponent<UI.AlbomMediaSeter>().OnSelected);
                return item;
            }).GetComponent<UI.AlbomMediaSeter>());
            return pool;
        }

        /// <summary>
        /// An album viewer in its own view (the viewer closes by hiding its parent): the media
        /// strip, the page dots, the video slider and the description.
        /// </summary>
        private static T Viewer<T>(Transform parent, string name, bool active) where T : AlbomViewer
        {
            var view = Child(parent, name + "View", new[] { typeof(RectTransform) }, active);
            var viewer = Child(view.transform, name, new[] { typeof(RectTransform), typeof(T) }).GetComponent<T>();
            ((RectTransform)viewer.transform).sizeDelta = new Vector2(1080, 1920);
            SceneBuilder.Set(viewer, "_sizeEtalon", viewer.transform);
            var medias = Child(viewer.transform, "_mediasParent", new[] { typeof(RectTransform), typeof(Utility.UI.ContentStateChangerRelatedVisiblity) });
            SceneBuilder.Set(viewer, "_mediasParent", medias.transform);
            // The medias in the viewer's width get their pictures switched on.
            var window = medias.GetComponent<Utility.UI.ContentStateChangerRelatedVisiblity>();
            SceneBuilder.Set(window, "_mask", viewer.transform);
            SceneBuilder.Set(window, "_content", medias.transform);
            SceneBuilder.Set(window, "_layoutDirection", Utility.UI.Direction.Horizontal);
            var dots = Child(viewer.transform, "Dots", new[] { typeof(RectTransform) });
            SceneBuilder.Set(viewer, "_selectedPoint", Text(dots.transform, "_selectedPoint", "(o)").transform);
            SceneBuilder.Set(viewer, "_pointPrefab", PlayerLoopRunner.BuildPrefab(() => Text(null, "Point", "o").gameObject));
            SceneBuilder.Set(viewer, "_imagePrefab", PlayerLoopRunner.BuildPrefab(() => Switched(Media<UI.AlbomImageNonFillable>(null, "Image"))).GetComponent<UI.AlbomImageNonFillable>());
            SceneBuilder.Set(viewer, "_videoPrefab", PlayerLoopRunner.BuildPrefab(() => Switched(Media<UI.AlbomVideoNonFillable>(null, "Video"))).GetComponent<UI.AlbomVideoNonFillable>());
            var slider = Child(viewer.transform, "_videoSlider", new[] { typeof(RectTransform), typeof(VideoSlider) }, false).GetComponent<VideoSlider>();
            var bar = Sized(slider.transform, "_slider", new Vector2(1000, 40), typeof(Slider), typeof(Utility.UI.DragEvents));
            SceneBuilder.Set(slider, "_slider", bar.GetComponent<Slider>());
            // While the slider is dragged, the playing video does not pull it back to its own time.
            var events = bar.GetComponent<Utility.UI.DragEvents>();
            foreach (var (field, call) in new (string, UnityEngine.Events.UnityAction)[] { ("onBeginDrag", slider.OnSliderPointDown), ("onEndDrag", slider.OnSliderPointUp) })
            {
                var drag = new UnityEngine.Events.UnityEvent<UnityEngine.EventSystems.PointerEventData>();
                drag.AddPersistentListener(call);
                SceneBuilder.Set(events, field, drag);
            }
            SceneBuilder.Set(slider, "_remainingTime", Text(slider.transform, "_remainingTime"));
            SceneBuilder.Set(viewer, "_videoSlider", slider);
            var elipse = Description(viewer.transform, out _);
            SceneBuilder.Set(viewer, "_descriptionView", elipse.transform);
            SceneBuilder.Set(viewer, "_descriptionElipseController", elipse);
            return viewer;
        }

        /// <summary>
        /// A media whose picture is switched on while it is in its list's window.
        /// </summary>
        private static GameObject Switched(UI.AlbomMedia media)
        {
            var changer = media.gameObject.AddComponent<Utility.ActivityChanger>();
            SceneBuilder.Set(changer, "_gameObjects", new GameObject[0]);
            SceneBuilder.Set(changer, "_components", new Behaviour[] { media.GetComponentInChildren<RawImage>(true) });
            return media.gameObject;
        }

        /// <summary>
        /// A description panel whose text is fitted to it.
        /// </summary>
        private static DescriptionElipseController Description(Transform parent, out TextMeshProUGUI text)
        {
            var elipse = Child(parent, "_descriptionView", new[] { typeof(RectTransform), typeof(DescriptionElipseController) }).GetComponent<DescriptionElipseController>();
            SceneBuilder.Set(elipse, "_description", text = Text(elipse.transform, "_description"));
            return elipse;
        }

        private static TextMeshProUGUI Text(Transform parent, string name, string text = "")
        {
            var label = Child(parent, name, new[] { typeof(TextMeshProUGUI) }).GetComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }
        /// <summary>
        /// The ad maker: the uploader with the media strip and the fields of the selected media,
        /// the duration dial, and the final view with the preview and the Advertise button. It
        /// shrinks onto the uploader button (GameInstaller's) while the ad uploads.
        /// </summary>
        private static GameObject BuildAdvertisementMaker()
        {
            var prefab = new SceneBuilder();
            var root = prefab.Root("AdvertisementMaker", typeof(RectTransform), typeof(AdMaker), typeof(Utility.AddressableReleaser),
                typeof(AdUploaderViewMinimizer), typeof(Utility.UI.InputDisabler), typeof(Utility.CurrentPageSeter));
            ((RectTransform)root.transform).sizeDelta = new Vector2(1080, 1920);
            AdMakerViews(root.GetComponent<AdMaker>(), false);
            SceneBuilder.Set(root.GetComponent<AdUploaderViewMinimizer>(), "_inputDisabler", root.GetComponent<Utility.UI.InputDisabler>());
            // The system back closes the maker as its close would, collapsing it onto the menu.
            var back = new UnityEngine.Events.UnityEvent();
            back.AddPersistentListener<bool>(root.GetComponent<AdMaker>().DestroyThisGameobject, true);
            SceneBuilder.Set(root.AddComponent<SystemBackHandler>(), "onSystemBackPressed", back);
            AdMakerKeyboard(root);
            return prefab.Finish();
        }

        /// <summary>
        /// The maker's inputs rise onto the on-screen keyboard while it is open: the title, price and
        /// link each spanning the screen's width, the description in its own view whose text area
        /// grows from the keyboard up (its overflow, tapped, selects it again).
        /// </summary>
        private static void AdMakerKeyboard(GameObject root)
        {
            var uploader = (RectTransform)root.transform.Find("_mediaUploader");
            (uploader.anchorMin, uploader.anchorMax, uploader.sizeDelta) = (Vector2.zero, Vector2.one, Vector2.zero);
            foreach (var field in new[] { "_title", "_price", "_link" })
            {
                var input = (RectTransform)uploader.Find(field);
                input.pivot = new Vector2(0.5f, 0);
                var keyboard = input.gameObject.AddComponent<KeyboardBasedInput>();
                SceneBuilder.Set(keyboard, "__canvas", root.transform);
                SceneBuilder.Set(keyboard, "_view", input);
                SceneBuilder.Set(keyboard, "_input", input.GetComponent<TMP_InputField>());
                SceneBuilder.Set(keyboard, "_text", InputText(input));
                SceneBuilder.Set(keyboard, "_targetAnchorMax", new Vector2(1, 0));
            }
            var view = (RectTransform)uploader.Find("_description");
            (view.anchorMin, view.anchorMax, view.pivot, view.sizeDelta, view.anchoredPosition) = (Vector2.zero, new Vector2(1, 0), new Vector2(0.5f, 0), new Vector2(0, 300), new Vector2(0, 400));
            var area = Child(view, "_textArea", new[] { typeof(RectTransform), typeof(Utility.UI.HeightClamper) });
            var text = InputText(area.transform);
            view.GetComponent<TMP_InputField>().textComponent = text;
            var clamper = area.GetComponent<Utility.UI.HeightClamper>();
            SceneBuilder.Set(clamper, "_object", area.transform);
            SceneBuilder.Set(clamper, "_sizeReferenceObject", text.transform);
            clamper._size = new MinMax(100, 300);
            var description = view.gameObject.AddComponent<DescriptionKeyboardBasedInput>();
            SceneBuilder.Set(description, "__canvas", root.transform);
            SceneBuilder.Set(description, "_view", view);
            SceneBuilder.Set(description, "_inputRectTf", area.transform);
            SceneBuilder.Set(description, "_input", view.GetComponent<TMP_InputField>());
            SceneBuilder.Set(description, "_text", text);
            SceneBuilder.Set(description, "_sizeClamper", clamper);
            SceneBuilder.Set(description, "_keyboardOffSizeClamperMax", 300f);
            SceneBuilder.Set(description, "_keyboardOnSizeClamperMax", 600f);
            var overflow = Child(view, "_overflow", new[] { typeof(Button) });
            overflow.GetComponent<Button>().onClick.AddPersistentListener(description.OnClickOverflowObject);
            SceneBuilder.Set(description, "_overflow", overflow);
        }

        /// <summary>
        /// The text an input shows its value on.
        /// </summary>
        private static TextMeshProUGUI InputText(Transform input)
        {
            var text = Child(input, "_text", new[] { typeof(TextMeshProUGUI) }).GetComponent<TextMeshProUGUI>();
            if (input.GetComponent<TMP_InputField>() is TMP_InputField field)
                field.textComponent = text;
            return text;
        }

        /// <summary>
        /// The views of an ad maker, the one the menu opens or the one my ads are edited in (whose
        /// crop frame is shown, awake for the ad's media to be loaded into it).
        /// </summary>
        private static void AdMakerViews(AdMaker maker, bool frameShown)
        {
            SceneBuilder.Set(maker, "_createdAlbomUsage", Utility.Tools.AlbomUsage.Advertisement);
            var uploader = Uploader(maker.transform, "_mediaUploader", MediaUsage.Advertisement, frameShown);
            SceneBuilder.Set(maker, "_mediaUploader", uploader);
            SceneBuilder.Set(maker, "_albomPoolingView", Pool(uploader.transform));
            // Saved with the count of an empty ad: the maker's first Prepare runs in its OnEnable,
            // before its children wake, and stops (swallowed) before it writes the counter.
            SceneBuilder.Set(maker, "_uploadedMediasCount", Text(uploader.transform, "_uploadedMediasCount", $"0/{Scriptables.Settings.Instance.AdvertisementMediasMaxCount}"));
            foreach (var field in new[] { "_title", "_description", "_price", "_link" })
                SceneBuilder.Set(maker, field, Child(uploader.transform, field, new[] { typeof(TMP_InputField) }).GetComponent<TMP_InputField>());
            Button(uploader.transform, "Next", "Next").onClick.AddPersistentListener(maker.GoToTimeSeterView);

            var timeSeter = Child(maker.transform, "_timeSeterView", new[] { typeof(RectTransform) }, false);
            SceneBuilder.Set(maker, "_timeSeterView", timeSeter);
            SceneBuilder.Set(maker, "_timer", Dial(timeSeter.transform, "_timer", false));
            Button(timeSeter.transform, "Back", "Back").onClick.AddPersistentListener(maker.BackToMediaUploaderView);
            Button(timeSeter.transform, "Next", "Next").onClick.AddPersistentListener(maker.GoToAlbomViewerView);
            SceneBuilder.Set(maker, "_albomViewerPosInTimeSeterView", new Vector2(0, 400));
            SceneBuilder.Set(maker, "_albomViewerScaleInTimeSeterView", 0.5f);

            // The preview waits in the final view, whose Back and Advertise buttons it shares.
            var viewer = Viewer<CreatedAdViewer>(maker.transform, "_albomViewer", false);
            var final = viewer.transform.parent.gameObject;
            SceneBuilder.Set(maker, "_albomViewerView", final);
            SceneBuilder.Set(maker, "_albomViewer", viewer);
            SceneBuilder.Set(maker, "_albomViewerRectTf", viewer.transform);
            SceneBuilder.Set(viewer, "_title", Text(viewer.transform, "_title"));
            SceneBuilder.Set(viewer, "_description", viewer.GetComponentInChildren<DescriptionElipseController>().GetComponentInChildren<TextMeshProUGUI>());
            foreach (var row in new[] { "_link", "_price" })
            {
                var rowObject = Child(viewer.transform, row + "Object", new[] { typeof(RectTransform) });
                SceneBuilder.Set(viewer, row + "Object", rowObject);
                SceneBuilder.Set(viewer, row, Text(rowObject.transform, row));
            }
            var back = Button(final.transform, "_finalViewBackButton", "Back");
            back.onClick.AddPersistentListener(maker.BackToTimeSeterView);
            SceneBuilder.Set(maker, "_finalViewBackButton", back);
            var advertise = Button(final.transform, "_advertiseButton", "Advertise");
            advertise.gameObject.AddComponent<Image>();
            advertise.onClick.AddPersistentListener(maker.Advertise);
            SceneBuilder.Set(maker, "_advertiseButton", advertise);
            SceneBuilder.Set(maker, "_successView", Child(maker.transform, "_successView", active: false));
        }

        /// <summary>
        /// The duration dial (1 to 30 days, 7 at the start): number items around a turning object,
        /// one every step angle; the window of items is recycled as the dial turns.
        /// The ad maker's dial is read by its Next button; a dial with its own Done and Cancel
        /// buttons hands the number to CircularTimer.OnTimeSeted and closes.
        /// </summary>
        public static UI.CircularTimer Dial(Transform parent, string name, bool withButtons)
        {
            const int start = 7;
            var timer = Sized(parent, name, new Vector2(600, 600), typeof(UI.CircularTimer)).GetComponent<UI.CircularTimer>();
            foreach (var (field, value) in new[] { ("_minNumber", 1), ("_maxNumber", 30), ("_defaultNumber", start) })
                SceneBuilder.Set(timer, field, value);
            foreach (var (field, value) in new[] { ("_angle", 12f), ("_angleSpeed", 10f), ("_slowdown", 5f) })
                SceneBuilder.Set(timer, field, value);
            SceneBuilder.Set(timer, "_view", parent.gameObject);
            SceneBuilder.Set(timer, "_acceptBtn", Button(timer.transform, "_acceptBtn", "Done"));
            SceneBuilder.Set(timer, "_cancelBtn", Button(timer.transform, "_cancelBtn", "Cancel"));
            timer.transform.Find("_acceptBtn").gameObject.SetActive(withButtons);
            timer.transform.Find("_cancelBtn").gameObject.SetActive(withButtons);
            var turning = Child(timer.transform, "_rotatingObject", new[] { typeof(RectTransform) });
            SceneBuilder.Set(timer, "_rotatingObject", turning.transform);
            SceneBuilder.Set(timer, "_selectedNumberText", Text(timer.transform, "_selectedNumberText", start.ToString()));
            var numbers = new System.Collections.Generic.List<CircularTimerNumber>();
            for (var i = -5; i <= 5; i++)
            {
                var number = Child(turning.transform, "Number", new[] { typeof(RectTransform), typeof(CircularTimerNumber) }).GetComponent<CircularTimerNumber>();
                number.transform.localEulerAngles = new Vector3(0, 0, i * 12f);
                number._text = Child(number.transform, "_text", new[] { typeof(TextMeshProUGUI) }).GetComponent<TextMeshProUGUI>();
                number._text.text = (start + i).ToString();
                SceneBuilder.Set(number, "_point", Child(number.transform, "_point", new[] { typeof(Image) }).GetComponent<Image>());
                numbers.Add(number);
            }
            SceneBuilder.Set(timer, "_numbers", numbers);
            SceneBuilder.Set(timer, "_audioSourcePrefab", PlayerLoopRunner.BuildPrefab(() =>
            {
                var tick = new GameObject("Tick", typeof(AudioSource));
                tick.GetComponent<AudioSource>().clip = new AudioClip { length = 0.1f };
                return tick;
            }).GetComponent<AudioSource>());
            return timer;
        }

        /// <summary>
        /// The view that celebrates an upload: it grows, then lets a butterfly out before the
        /// camera and releases itself.
        /// </summary>
        private static GameObject BuildAdUploadingSuccessView()
        {
            var prefab = new SceneBuilder();
            var root = prefab.Root("AdvertisementUploadingSuccessView", typeof(RectTransform), typeof(AdUploadingSuccesViewController), typeof(Utility.AddressableReleaser));
            var view = root.GetComponent<AdUploadingSuccesViewController>();
            SceneBuilder.Set(view, "_scalingDuration", 1f);
            SceneBuilder.Set(view, "_scale", 1f);
            SceneBuilder.Set(view, "_butterflayDistanceFromView", 5f);
            SceneBuilder.Set(view, "_mediaObjectParent", Sized(root.transform, "_mediaObjectParent", new Vector2(600, 600)).transform);
            return prefab.Finish();
        }

        /// <summary>
        /// The butterfly of an ad in review (its model and flight are art, left blank).
        /// </summary>
        private static GameObject BuildAdUploadingSuccessButterfly() =>
            new SceneBuilder().Root("Butterfly", typeof(AdUploadingSuccessButterflyController)).gameObject;

        /// <summary>
        /// An object with a rect of the given size.
        /// </summary>
        private static GameObject Sized(Transform parent, string name, Vector2 size, params Type[] components)
        {
            var child = Child(parent, name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
            ((RectTransform)child.transform).sizeDelta = size;
            return child;
        }

        /// <summary>
        /// A document view over the login view, closed by its button or the system back.
        /// </summary>
        private static GameObject Document(GameObject root, string name, string title)
        {
            // Full screen, narrowed to half its height on a wide screen.
            var view = Child(root.transform, name, new[] { typeof(RectTransform), typeof(Disabler), typeof(SystemBackHandler), typeof(WideScreeenAdjuster) }, false);
            FullScreen(view.transform);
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
        public static Button Button(Transform parent, string name, string label, Type type = null)
        {
            var button = Child(parent, name, new[] { type ?? typeof(Button) });
            Child(button.transform, "Text", new[] { typeof(TextMeshProUGUI) }).GetComponent<TextMeshProUGUI>().text = label;
            return button.GetComponent<Button>();
        }
    }
}
