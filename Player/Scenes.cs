// The scenes and prefabs the Unity player would load, built from the project's own components:
// scene 0 (the boot scene), the main scene and the prefabs LocalAddressables names, registered
// with the player loop and the Addressables stand-in.
using System;
using System.Linq;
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
            PlayerLoopRunner.RegisterPrefab("Prefabs/MyProfile", BuildMyProfile);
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
            // The menu is the world's page: shown again when a page closes, it makes Desktop the current page.
            var items = Child(menu.transform, "_menuItems", new[] { typeof(Utility.CurrentPageSeter) });
            SceneBuilder.Set(menu, "_menuItems", items);
            SceneBuilder.Set(menu, "_loginButton", Button(items.transform, "_loginButton", "Login"));
            SceneBuilder.Set(menu, "_myProfileButton", Button(items.transform, "_myProfileButton", "My profile"));
            SceneBuilder.Set(menu, "_otherProfileButton", Button(items.transform, "_otherProfileButton", "Profile"));
            SceneBuilder.Set(menu, "_adMakerButton", Button(items.transform, "_adMakerButton", "Post an ad"));
            var ui = scene.Root<UI.UIManager>("UI");
            SceneBuilder.Set(ui, "_autheCanvas", scene.Root("AuthCanvas", typeof(Canvas)).GetComponent<Canvas>());

            // The star systems read the camera and the stars' alignment through WorldManager.
            scene.Root<WorldManager>("World");
            // Holding a media vibrates through it.
            scene.Root<AudioManager>();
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
        /// My profile page: the first view (profile fields, main media, the albums and settings
        /// panels), the personal album maker and the album viewer. The ad lists and viewers are
        /// left to the default filling (AddMyAds adds them).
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
            }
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
            Media<UI.AlbomVideo>(mainMedia.transform, "Video");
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
            SceneBuilder.Set(first, "_settingsContentView", Child(settingsView.transform, "_settingsContentView", new[] { typeof(RectTransform) }).transform);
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
            return prefab.Finish();
        }

        /// <summary>
        /// My ads and saved ads: the viewers wait in their own hidden views (they close by hiding
        /// their parent), as does the readvertise view; the rest is the default filling.
        /// </summary>
        private static void AddMyAds(GameObject root, MyProfileFirstViewController first, MyProfileManager manager)
        {
            SceneBuilder.Set(first, "_myAdAlbomViewer", View<MyAdAlbomViewer>(Child(root.transform, "_myAdAlbomViewerView", active: false), "_myAdAlbomViewer", true));
            SceneBuilder.Set(first, "_savedAdAlbomViewer", View<SavedAdAlbomViewer>(Child(root.transform, "_savedAdAlbomViewerView", active: false), "_savedAdAlbomViewer", true));
            var readvertise = Child(root.transform, "_readvertiseView", new[] { typeof(RectTransform) }, false);
            SceneBuilder.Set(first, "_readvertiseView", readvertise);
            SceneBuilder.Set(manager, "_readvertiseView", readvertise);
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
            SceneBuilder.Set(uploader, "_rawImage", Child(image.transform, "_rawImage", new[] { typeof(RawImage) }).GetComponent<RawImage>());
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
            var content = Child(mask.transform, "_content", new[] { typeof(RectTransform) });
            SceneBuilder.Set(pool, "_content", content.transform);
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
            SceneBuilder.Set(viewer, "_mediasParent", Child(viewer.transform, "_mediasParent", new[] { typeof(RectTransform) }).transform);
            var dots = Child(viewer.transform, "Dots", new[] { typeof(RectTransform) });
            SceneBuilder.Set(viewer, "_selectedPoint", Text(dots.transform, "_selectedPoint", "(o)").transform);
            SceneBuilder.Set(viewer, "_pointPrefab", PlayerLoopRunner.BuildPrefab(() => Text(null, "Point", "o").gameObject));
            SceneBuilder.Set(viewer, "_imagePrefab", PlayerLoopRunner.BuildPrefab(() => Media<UI.AlbomImageNonFillable>(null, "Image").gameObject).GetComponent<UI.AlbomImageNonFillable>());
            SceneBuilder.Set(viewer, "_videoPrefab", PlayerLoopRunner.BuildPrefab(() => Media<UI.AlbomVideoNonFillable>(null, "Video").gameObject).GetComponent<UI.AlbomVideoNonFillable>());
            var slider = Child(viewer.transform, "_videoSlider", new[] { typeof(RectTransform), typeof(VideoSlider) }, false).GetComponent<VideoSlider>();
            SceneBuilder.Set(slider, "_slider", Child(slider.transform, "_slider", new[] { typeof(Slider) }).GetComponent<Slider>());
            SceneBuilder.Set(slider, "_remainingTime", Text(slider.transform, "_remainingTime"));
            SceneBuilder.Set(viewer, "_videoSlider", slider);
            var elipse = Description(viewer.transform, out _);
            SceneBuilder.Set(viewer, "_descriptionView", elipse.transform);
            SceneBuilder.Set(viewer, "_descriptionElipseController", elipse);
            return viewer;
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
