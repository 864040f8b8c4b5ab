// The scenes and prefabs the Unity player would load, built from the project's own components:
// scene 0 (the boot scene), the main scene and the prefabs LocalAddressables names, registered
// with the player loop and the Addressables stand-in.
using System;
using System.Linq;
using Scriptables;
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

        public static void Register()
        {
            PlayerLoopRunner.RegisterScene(0, "Boot", _ => BuildBoot());
            PlayerLoopRunner.RegisterAddressableScene(MainScene, _ => BuildMain());
            PlayerLoopRunner.RegisterPrefab("Prefabs/Authenticator", BuildAuthenticator);
            PlayerLoopRunner.RegisterPrefab("Prefabs/AdvertisementMaker", BuildAdvertisementMaker);
            PlayerLoopRunner.RegisterPrefab("Prefabs/AdvertisementUploadingSuccessView", BuildAdUploadingSuccessView);
            PlayerLoopRunner.RegisterPrefab("Prefabs/AdvertisementUploadingSuccessButterfly", BuildAdUploadingSuccessButterfly);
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
            var adMaker = Button(items.transform, "_adMakerButton", "Post an ad");
            SceneBuilder.Set(menu, "_adMakerButton", adMaker);
            // The ad maker shrinks onto this button while an ad uploads, with the spinner on it.
            SceneBuilder.Set(context.GetComponent<GameInstaller>(), "_uploaderButton", adMaker.transform);
            SceneBuilder.Set(context.GetComponent<GameInstaller>(), "_uploaderButtonLoading", Child(adMaker.transform, "Loading", new[] { typeof(Image) }, false));
            var ui = scene.Root<UI.UIManager>("UI");
            SceneBuilder.Set(ui, "_autheCanvas", scene.Root("AuthCanvas", typeof(Canvas)).GetComponent<Canvas>());

            // One butterfly an ad in review, under the parent PrefabsInstaller gives the butterflies.
            var butterflies = scene.Root<ButterflysManager>("Butterflies");
            SceneBuilder.Set(butterflies, "_butterflayDistanceFromView", 5f);
            SceneBuilder.Set(context.GetComponent<PrefabsInstaller>(), "_butterflaysParent", butterflies.transform);
            // The star systems read the camera and the stars' alignment through WorldManager.
            scene.Root<WorldManager>("World");
            // Last, so the managers it calls in its Awake are there.
            scene.Root<AppManager>();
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
        /// The ad maker: the uploader with the media list and the fields of the selected media,
        /// the duration dial, and the final view with the preview and the Advertise button. It
        /// shrinks onto the uploader button (GameInstaller's) while the ad uploads.
        /// </summary>
        private static GameObject BuildAdvertisementMaker()
        {
            var prefab = new SceneBuilder();
            var root = prefab.Root("AdvertisementMaker", typeof(RectTransform), typeof(AdMaker), typeof(Utility.AddressableReleaser),
                typeof(AdUploaderViewMinimizer), typeof(Utility.UI.InputDisabler), typeof(Utility.CurrentPageSeter));
            ((RectTransform)root.transform).sizeDelta = new Vector2(1080, 1920);
            var maker = root.GetComponent<AdMaker>();
            SceneBuilder.Set(maker, "_createdAlbomUsage", Utility.Tools.AlbomUsage.Advertisement);
            var uploader = MediaUploader(root.transform, MediaUsage.Advertisement);
            SceneBuilder.Set(maker, "_mediaUploader", uploader);
            SceneBuilder.Set(maker, "_albomPoolingView", AlbomList(uploader.transform, "_albomPoolingView", Settings.Instance.AdvertisementMediasMaxCount));
            // Saved with the count of an empty ad: the maker's first Prepare runs in its OnEnable,
            // before its children wake, and stops (swallowed) before it writes the counter.
            var count = Child(uploader.transform, "_uploadedMediasCount", new[] { typeof(TextMeshProUGUI) }).GetComponent<TextMeshProUGUI>();
            count.text = $"0/{Settings.Instance.AdvertisementMediasMaxCount}";
            SceneBuilder.Set(maker, "_uploadedMediasCount", count);
            foreach (var field in new[] { "_title", "_description", "_price", "_link" })
                SceneBuilder.Set(maker, field, Child(uploader.transform, field, new[] { typeof(TMP_InputField) }).GetComponent<TMP_InputField>());
            Button(uploader.transform, "Next", "Next").onClick.AddPersistentListener(maker.GoToTimeSeterView);

            var timeSeter = Child(root.transform, "_timeSeterView", new[] { typeof(RectTransform) }, false);
            SceneBuilder.Set(maker, "_timeSeterView", timeSeter);
            SceneBuilder.Set(maker, "_timer", Dial(timeSeter.transform, "_timer", false));
            Button(timeSeter.transform, "Back", "Back").onClick.AddPersistentListener(maker.BackToMediaUploaderView);
            Button(timeSeter.transform, "Next", "Next").onClick.AddPersistentListener(maker.GoToAlbomViewerView);
            SceneBuilder.Set(maker, "_albomViewerPosInTimeSeterView", new Vector2(0, 400));
            SceneBuilder.Set(maker, "_albomViewerScaleInTimeSeterView", 0.5f);

            var final = Child(root.transform, "_albomViewerView", new[] { typeof(RectTransform) }, false);
            SceneBuilder.Set(maker, "_albomViewerView", final);
            var back = Button(final.transform, "_finalViewBackButton", "Back");
            back.onClick.AddPersistentListener(maker.BackToTimeSeterView);
            SceneBuilder.Set(maker, "_finalViewBackButton", back);
            var advertise = Button(final.transform, "_advertiseButton", "Advertise");
            advertise.gameObject.AddComponent<Image>();
            advertise.onClick.AddPersistentListener(maker.Advertise);
            SceneBuilder.Set(maker, "_advertiseButton", advertise);

            var viewer = AlbomViewer<CreatedAdViewer>(final.transform, "_albomViewer");
            foreach (var (field, text) in new[] { ("_link", "_linkObject"), ("_price", "_priceObject") })
            {
                var row = Child(viewer.transform, text, new[] { typeof(RectTransform) });
                SceneBuilder.Set(viewer, text, row);
                SceneBuilder.Set(viewer, field, Child(row.transform, field, new[] { typeof(TextMeshProUGUI) }).GetComponent<TextMeshProUGUI>());
            }
            SceneBuilder.Set(maker, "_albomViewer", viewer);
            SceneBuilder.Set(maker, "_albomViewerRectTf", viewer.transform);
            SceneBuilder.Set(root.GetComponent<AdUploaderViewMinimizer>(), "_inputDisabler", root.GetComponent<Utility.UI.InputDisabler>());
            SceneBuilder.Set(maker, "_successView", Child(root.transform, "_successView", active: false));
            return prefab.Finish();
        }

        /// <summary>
        /// Picks media into a crop frame (the image inside the frame inside the area), with the
        /// button that adds the first media inside the frame and the add-more and delete buttons
        /// outside it.
        /// </summary>
        public static UI.MediaUploader MediaUploader(Transform parent, MediaUsage usage)
        {
            var uploader = Child(parent, "_mediaUploader", new[] { typeof(RectTransform), typeof(UI.MediaUploader) }).GetComponent<UI.MediaUploader>();
            SceneBuilder.Set(uploader, "_mediaUsage", usage);
            var resizer = Child(uploader.transform, "_viewResizer", new[] { typeof(RectTransform), typeof(UI.ViewResizer) }).GetComponent<UI.ViewResizer>();
            SceneBuilder.Set(uploader, "_viewResizer", resizer);
            SceneBuilder.Set(resizer, "_minWidth", 100f);
            SceneBuilder.Set(resizer, "_minHeight", 100f);
            var area = Sized(resizer.transform, "_areaView", new Vector2(800, 800));
            var frame = Sized(area.transform, "_resizeView", new Vector2(800, 800));
            var image = Sized(frame.transform, "_imageView", new Vector2(800, 800), typeof(RawImage));
            foreach (var (field, view) in new[] { ("_areaView", area), ("_resizeView", frame), ("_imageView", image) })
                SceneBuilder.Set(resizer, field, view.transform);
            SceneBuilder.Set(resizer, "_imageDrag", Child(image.transform, "_imageDrag", new[] { typeof(Image), typeof(UI.DragHandler) }).GetComponent<UI.DragHandler>());
            SceneBuilder.Set(uploader, "_rawImage", image.GetComponent<RawImage>());
            SceneBuilder.Set(uploader, "_videoPlayer", Child(frame.transform, "_videoPlayer", new[] { typeof(Image), typeof(VideoPlayer) }, false).GetComponent<VideoPlayer>());
            SceneBuilder.Set(uploader, "_uploadingButtonInsideView", Button(area.transform, "_uploadingButtonInsideView", "Add media"));
            var buttons = Child(uploader.transform, "_buttons", new[] { typeof(RectTransform) });
            SceneBuilder.Set(uploader, "_uploadingButton", Button(buttons.transform, "_uploadingButton", "Add more"));
            SceneBuilder.Set(uploader, "_deleteButton", Button(uploader.transform, "_deleteButton", "Delete"));
            return uploader;
        }

        /// <summary>
        /// The list of picked media: one row a media (named after its file, a click selects it), in
        /// a mask that shows six rows, with pooled views moved into the rows in sight.
        /// </summary>
        public static Utility.UI.AlbomPoolingScrollView AlbomList(Transform parent, string name, int pool)
        {
            var list = Child(parent, name, new[] { typeof(RectTransform), typeof(Utility.UI.AlbomPoolingScrollView) }).GetComponent<Utility.UI.AlbomPoolingScrollView>();
            var mask = Sized(list.transform, "_mask", new Vector2(660, 100));
            var content = Sized(mask.transform, "_content", new Vector2(0, 100));
            ((RectTransform)content.transform).pivot = new Vector2(0, 0.5f);
            ((RectTransform)content.transform).anchoredPosition = new Vector2(-330, 0);
            SceneBuilder.Set(list, "_mask", mask.transform);
            SceneBuilder.Set(list, "_content", content.transform);
            SceneBuilder.Set(list, "_spacing", 10);
            SceneBuilder.Set(list, "_layoutDirection", Utility.UI.Direction.Horizontal);
            SceneBuilder.Set(list, "_selectionObject", Child(list.transform, "_selectionObject", new[] { typeof(Image) }, false).transform);
            SceneBuilder.Set(list, "_emptyMediaPrefab", PlayerLoopRunner.BuildPrefab(() =>
            {
                var row = new GameObject("Media", typeof(Button), typeof(UI.AlbomMediaSeter));
                row.GetComponent<Button>().onClick.AddPersistentListener(row.GetComponent<UI.AlbomMediaSeter>().OnSelected);
                return row;
            }).GetComponent<UI.AlbomMediaSeter>());
            var reserved = Child(list.transform, "_reservedMediasParent", new[] { typeof(RectTransform) }, false);
            SceneBuilder.Set(list, "_reservedMediasParent", reserved.transform);
            SceneBuilder.Set(list, "_albomImages", Enumerable.Range(0, pool).Select(_ => MediaView<UI.AlbomImage>(reserved.transform)).ToArray());
            SceneBuilder.Set(list, "_albomVideos", Enumerable.Range(0, pool).Select(_ => MediaView<UI.AlbomVideo>(reserved.transform)).ToArray());
            return list;
        }

        /// <summary>
        /// An image or video view of a media: the view fits its parent, a video plays into the view's image.
        /// </summary>
        public static T MediaView<T>(Transform parent) where T : UI.AlbomMedia
        {
            var media = Sized(parent, typeof(T).Name, new Vector2(100, 100), typeof(T)).GetComponent<T>();
            var view = Child(media.transform, "_view", typeof(UI.AlbomVideo).IsAssignableFrom(typeof(T)) ? new[] { typeof(RawImage), typeof(VideoPlayer) } : new[] { typeof(RawImage) });
            SceneBuilder.Set(media, "_view", view.transform);
            SceneBuilder.Set(media, "_rawImage", view.GetComponent<RawImage>());
            if (media is UI.AlbomVideo)
                SceneBuilder.Set(media, "_videoPlayer", view.GetComponent<VideoPlayer>());
            return media;
        }

        /// <summary>
        /// A swipe viewer of an album: the media strip sized like the viewer, the page dots, the
        /// video slider and the title and description of the current media.
        /// </summary>
        public static T AlbomViewer<T>(Transform parent, string name) where T : AlbomViewer
        {
            var viewer = Sized(parent, name, new Vector2(800, 1000), typeof(T)).GetComponent<T>();
            SceneBuilder.Set(viewer, "_sizeEtalon", viewer.transform);
            SceneBuilder.Set(viewer, "_mediasParent", Sized(viewer.transform, "_mediasParent", new Vector2(800, 1000)).transform);
            var points = Child(viewer.transform, "Points", new[] { typeof(RectTransform) });
            SceneBuilder.Set(viewer, "_selectedPoint", Child(points.transform, "_selectedPoint", new[] { typeof(Image) }).transform);
            SceneBuilder.Set(viewer, "_pointPrefab", PlayerLoopRunner.BuildPrefab(() => new GameObject("Point", typeof(Image))));
            SceneBuilder.Set(viewer, "_imagePrefab", PlayerLoopRunner.BuildPrefab(() => MediaView<UI.AlbomImageNonFillable>(null).gameObject).GetComponent<UI.AlbomImageNonFillable>());
            SceneBuilder.Set(viewer, "_videoPrefab", PlayerLoopRunner.BuildPrefab(() => MediaView<UI.AlbomVideoNonFillable>(null).gameObject).GetComponent<UI.AlbomVideoNonFillable>());
            var description = Sized(viewer.transform, "_descriptionView", new Vector2(800, 300), typeof(DescriptionElipseController));
            SceneBuilder.Set(viewer, "_descriptionView", description.transform);
            SceneBuilder.Set(viewer, "_descriptionElipseController", description.GetComponent<DescriptionElipseController>());
            var text = Child(description.transform, "_description", new[] { typeof(TextMeshProUGUI) }).GetComponent<TextMeshProUGUI>();
            SceneBuilder.Set(description.GetComponent<DescriptionElipseController>(), "_description", text);
            SceneBuilder.Set(viewer, "_description", text);
            var slider = Child(viewer.transform, "_videoSlider", new[] { typeof(RectTransform), typeof(VideoSlider) }, false).GetComponent<VideoSlider>();
            SceneBuilder.Set(viewer, "_videoSlider", slider);
            SceneBuilder.Set(slider, "_slider", Child(slider.transform, "_slider", new[] { typeof(Slider) }).GetComponent<Slider>());
            SceneBuilder.Set(slider, "_remainingTime", Child(slider.transform, "_remainingTime", new[] { typeof(TextMeshProUGUI) }).GetComponent<TextMeshProUGUI>());
            return viewer;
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
            SceneBuilder.Set(timer, "_selectedNumberText", Child(timer.transform, "_selectedNumberText", new[] { typeof(TextMeshProUGUI) }).GetComponent<TextMeshProUGUI>());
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
