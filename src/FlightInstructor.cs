/*
 * Toggles the flight-path guide mesh, saves that choice in player prefs, and passes the plane's
 * position to the path material every frame. Start finds the plane, using a FlyController if
 * present and otherwise a TestingFlyController, then restores the saved visibility. Chained
 * messages either turn the guide on or count crashes.
 */
using UnityEngine;
using RENROREX.Signals;

public class FlightInstructor : MonoBehaviour, IChainListener
{
    const int POPUP_LIMIT = 25;

    private FlyController plane;
    private TestingFlyController testPlane;
    private Transform planeTransform;
    private CurvySpline flightPath;
    private SplinePathMeshBuilder builder;
    private Material pathMaterial;
    private BubbleSignal _signal;

    private int crashCounter;
    private bool instructorActivated;

    public bool IsShown
    {
        get { return renderer.enabled; }
    }

    void Start()
    {
        crashCounter = 0;
        instructorActivated = false;

        _signal = new BubbleSignal(transform);
        flightPath = GetComponent<CurvySpline>();
        flightPath.RefreshImmediately();
        builder = GetComponent<SplinePathMeshBuilder>();
        plane = FindObjectOfType<FlyController>();
        testPlane = FindObjectOfType<TestingFlyController>();
        planeTransform = plane != null ? plane.transform : testPlane.transform;
        pathMaterial = GetComponent<MeshRenderer>().sharedMaterial;
        // A missing key reads as 0, so the guide starts hidden on first run.
        ShowInstructor(HPlayerPrefs.GetInt("SaveFlightInstructor",0) != 0);
    }

    public void ShowInstructor(bool show)
    {
        instructorActivated = show;
        renderer.enabled = show;
        HPlayerPrefs.SetInt("SaveFlightInstructor",show ? 1 : 0);
    }

    void Update()
    {
        // The path shader receives the plane position through _PlanePos.
        pathMaterial.SetVector("_PlanePos", planeTransform.position);
    }

    public void Listen<T>(T message)
    {   
        if (message is FlightInstructorActivate)
        {
            ShowInstructor(true);
        }
        else if (message is PlaneCrashed)
        {
            ++crashCounter;
            // The count is never reset, so crashes 25, 50, 75 and so on push the flight control
            // menu, but only while the guide is off.
            if (!instructorActivated && (crashCounter % POPUP_LIMIT) == 0)
                UIController.Instance.PushState(UIController.MenuState.FlightControl, true);
        }
    }
}
