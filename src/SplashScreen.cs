using Dig;
using Dig.Common;
using UnityEngine;

/// <summary>
/// Shows for about one second, then loads the menu scene.
/// </summary>
public class SplashScreen : MonoBehaviour
{
    // fields (public)
    public tk2dCamera MainCamera;

    // fields (private)
    private float waitCounter = 1.0f;

    #region Mono Overrides

    private void Awake()
    {
        // force the orientation to portrait
        Screen.orientation = ScreenOrientation.Portrait;

        // apply zoom factor
        MainCamera.ZoomFactor = Utils.ZoomFactor;

        // unload resources
        Resources.UnloadUnusedAssets();
    }

    private void Start()
    {
        // Time.deltaTime scales with timeScale, so a zero left by an earlier scene would stop the
        // counter and the splash would never advance.
        Time.timeScale = 1.0f;
    }

    private void Update()
    {
        // wait a bit - delay while Unity catches up maybe?
        waitCounter -= Time.deltaTime;
        if (waitCounter <= 0.0f)
            Utils.ChangeScene(Utils.Scenes.Menu);
    }

    #endregion
}
