/*
 * A Zenject installer that exposes scene objects and shared state to injected classes under string
 * IDs. Four separate VideoPlayer sets, one per page ID, are filled by VideoCacher subclasses and
 * read by VideoManager. The movement, look and zoom inputs are single shared ValueInput objects.
 * The remaining bindings publish inspector-assigned UI elements, which consumers name by ID in
 * their Inject attributes.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

using TMPro;

using Zenject;


public class GameInstaller : MonoInstaller
{
    [SerializeField] private Button _camFollowExiteButton;
    [SerializeField] private Button _camRideExiteButton;
    [SerializeField] private TextMeshProUGUI _ground;
    [SerializeField] private TextMeshProUGUI _torque;
    [SerializeField] private TextMeshProUGUI _brake;
    [SerializeField] private RectTransform _uploaderButton;
    [SerializeField] private GameObject _uploaderButtonLoading;
    [SerializeField] private ReportView _userReportView;
    [SerializeField] private ReportView _postReportView;

    public override void InstallBindings()
    {   
        Container.Bind<AssetsSpawner>().AsSingle();

        // The sets share a type, so only the ID tells them apart. AsCached hands every injection
        // with the same ID one instance, so writers and readers see the same set.
        Container.Bind<HashSet<VideoPlayer>>().WithId("World").AsCached();
        Container.Bind<HashSet<VideoPlayer>>().WithId("Feed").AsCached();
        Container.Bind<HashSet<VideoPlayer>>().WithId("MyProfile").AsCached();
        Container.Bind<HashSet<VideoPlayer>>().WithId("OtherProfile").AsCached();

        // Each ValueInput is created once here, so the code writing an input and the code reading
        // it hold the same object.
        Container.Bind<IValueInput<Vector2>>().WithId("Movement").FromInstance(new ValueInput<Vector2>()).AsCached();
        Container.Bind<IValueInput<Vector2>>().WithId("Look").FromInstance(new ValueInput<Vector2>()).AsCached();
        Container.Bind<IValueInput<float>>().WithId("Zoom").FromInstance(new ValueInput<float>()).AsCached();

        // These instances come from serialized fields, so they must be assigned in the inspector
        // for the bindings to carry real objects.
        Container.Bind<Button>().WithId("CamFollowExit").FromInstance(_camFollowExiteButton).AsCached();
        Container.Bind<Button>().WithId("CamRideExit").FromInstance(_camRideExiteButton).AsCached();

        Container.Bind<TextMeshProUGUI>().WithId("Ground").FromInstance(_ground).AsCached();
        Container.Bind<TextMeshProUGUI>().WithId("Torque").FromInstance(_torque).AsCached();
        Container.Bind<TextMeshProUGUI>().WithId("Brake").FromInstance(_brake).AsCached();

        Container.Bind<RectTransform>().WithId("UploaderButton").FromInstance(_uploaderButton).AsCached();
        Container.Bind<GameObject>().WithId("UploaderButtonLoading").FromInstance(_uploaderButtonLoading).AsCached();
        Container.Bind<ReportView>().WithId("Post").FromInstance(_postReportView).AsCached();
        Container.Bind<ReportView>().WithId("User").FromInstance(_userReportView).AsCached();
    }
}
