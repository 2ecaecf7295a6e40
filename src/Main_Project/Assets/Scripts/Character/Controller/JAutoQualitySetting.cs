/*
 * Keeps one persistent quality controller that picks a Unity quality level and derives the game's
 * LOD, environment, particle, shadow and frame-rate settings from it. Init or GetInstance creates
 * it on its own GameObject, and Awake keeps it across scene loads. Start restores the saved level
 * or, on first launch, picks one. Every change goes through afterQualityChange, which saves the
 * level and recomputes the derived fields other code reads, such as JShadowManager reading
 * DynamicShadow. When autoAdjustQualityChange is on, Update samples the frame rate each window and
 * steps the level up or down, with a threshold that grows when the level bounces back and forth.
 */
using UnityEngine;

public class JAutoQualitySetting : MonoBehaviour
{
    #region Port to C#
    public enum EEnviromentParticles
    {
        Level1=0,
        Level2 = 1,
        Level3=2,
    }
    public enum EEnviromentQuality
    {
        Low=0,
        Med=1,
        High=2,
    }
    public enum EDynamicShadow
    {
        Real=0,
        Doraemon=1,
        Disable=2,
    }
    public enum EECharacterLOD
    {
        LOD1 = 1,
        LOD2 = 2,
        LOD3 = 3,
    }
    public enum EParticleSystem
    {
        Low = 0,
        Medium = 1,
        High = 2,
    }
    public EEnviromentParticles QualityEnviromentParticlesLevel;
    public EEnviromentQuality QualityEnviroment;
    public EDynamicShadow DynamicShadow;
    public EECharacterLOD QualityCharacterLOD = EECharacterLOD.LOD3;
    public EECharacterLOD QualityShopLOD = EECharacterLOD.LOD1;
    public EParticleSystem QualityParticleSystemLevel;
    public enum EGameState
    {
        Mainmenu,
        Gameplay,
    }
    public EGameState GameState = EGameState.Mainmenu;
    /// <summary>
    /// Character LOD is always LOD3; the shop LOD is LOD2 for levels 0 and 1 and LOD1 for level 2
    /// and up.
    /// </summary>
    void updateLODQuality()
    {
        QualityCharacterLOD = EECharacterLOD.LOD3;
        if (currQuality == 0)
        {
            QualityShopLOD = EECharacterLOD.LOD2;
        }
        else if (currQuality <= 1)
        {
            QualityShopLOD = EECharacterLOD.LOD2;
        }
        else if (currQuality <= 4)
        {
            QualityShopLOD = EECharacterLOD.LOD1;
        }
        else
        {
            QualityShopLOD = EECharacterLOD.LOD1;
        }
    }
    /// <summary>
    /// Level 0 gives Level3 particles, Low environment and Disable shadow; levels 1 to 2 give
    /// Level3, Med and Doraemon; 3 to 4 give Level2, Med and Doraemon; 5 and above give Level1,
    /// High and Real.
    /// </summary>
    void updateEnviromentParticleQuality()
    {
        //default
        QualityEnviromentParticlesLevel = EEnviromentParticles.Level1;

        if (currQuality == 0)
        {
            QualityEnviromentParticlesLevel = EEnviromentParticles.Level3;
            QualityEnviroment = EEnviromentQuality.Low;
            DynamicShadow = EDynamicShadow.Disable;
        }
        else if (currQuality <= 2)
        {
            QualityEnviromentParticlesLevel = EEnviromentParticles.Level3;
            QualityEnviroment = EEnviromentQuality.Med;
            DynamicShadow = EDynamicShadow.Doraemon;
        }
        else if (currQuality <= 4)
        {
            QualityEnviromentParticlesLevel = EEnviromentParticles.Level2;
            QualityEnviroment = EEnviromentQuality.Med;
            DynamicShadow = EDynamicShadow.Doraemon;
        }
        else
        {
            QualityEnviromentParticlesLevel = EEnviromentParticles.Level1;
            QualityEnviroment = EEnviromentQuality.High;
            DynamicShadow = EDynamicShadow.Real;
        }
    }
    /// <summary>
    /// Level 0 gives Low, levels 1 to 4 give Medium, and 5 and above give High.
    /// </summary>
    void updateParticleSystemQuality()
    {
        QualityParticleSystemLevel = EParticleSystem.Low;

        if (currQuality == 0)
        {
            QualityParticleSystemLevel = EParticleSystem.Low;
        }
        else if (currQuality <= 2)
        {
            QualityParticleSystemLevel = EParticleSystem.Medium;
        }
        else if (currQuality <= 4)
        {
            QualityParticleSystemLevel = EParticleSystem.Medium;
        }
        else
        {
            QualityParticleSystemLevel = EParticleSystem.High;
        }
    }
    #endregion

    public float minAcceptableFramerate = 30;
    public bool forceBestQualityOnStart = true;
    public bool disableAfterManualQualityChange = true;
    /// <summary>
    /// Samples per second: each measuring window lasts 1/updateRate seconds.
    /// </summary>
    public float updateRate = 1;
    /// <summary>
    /// Extra frames per second above minAcceptableFramerate needed before quality is raised; Start
    /// copies it into minThreshold as the floor.
    /// </summary>
    public float threshold = 5;
    public int targetFPS = 60;
    public int targetFPSMainMenu = 60;
    public int targetFixedUpdate = 40;
    public int targetFixedMainMenu = 20;

    // used for display
    public string Ratio;
    public string currentQuality;
    public float currentFramerate;
    public bool autoAdjustQualityChange;
    public bool disabled;
    public bool verbose;
    public bool isLowMemDevice;

    protected int currQuality;
    /// <summary>
    /// Level held before the last change, or -1 before any change; returning to it counts as a
    /// bounce and raises the thresholds.
    /// </summary>
    protected int previousQuality = -1;
    protected float minThreshold;
    protected float maxThreshold;
    protected int frameCount;
    protected float nextUpdate;
    /// <summary>
    /// When set, the next sample window is dropped because it may span a level switch; it starts
    /// true, so the first evaluated window is ignored.
    /// </summary>
    protected bool ignoreOneIteration = true;
    /// <summary>
    /// Set after an increase so the first counted window at the new level checks whether it is too
    /// slow.
    /// </summary>
    protected bool testIteration = false;
    private static JAutoQualitySetting s_Instance = null;
    private static GameObject s_SingletonGameObject = null;
    private static object s_SingletonLock = new object();

    public static void Init()
    {
        if (s_Instance != null)
        {
            return;
        }
        // Checked again inside the lock so two callers that both saw null do not create two
        // instances.
        lock (s_SingletonLock)
        {
            if (s_Instance != null)
            {
                return;
            }
            s_SingletonGameObject = new GameObject();
            s_Instance = s_SingletonGameObject.AddComponent<JAutoQualitySetting>();
            s_SingletonGameObject.name = "JAutoQualitySetting";
        }
    }

    public static JAutoQualitySetting GetInstance()
    {
        if (s_Instance==null)
        {
            Init();
        }
        return s_Instance;
    }

    public void Awake()
    {
        // Keeps the component and its GameObject alive across scene loads so the chosen quality
        // persists.
        DontDestroyOnLoad(this);
    }

    bool IsLowMemDevice()
    {
        // SystemInfo.systemMemorySize is in megabytes, so devices with 512 MB or less count as
        // low-memory.
        return SystemInfo.systemMemorySize <= 512;
    }

    bool IsPowerSavingMode()
    {
        // Returns true for every cached value except 1.
        return CUserCache.GetPowerSaving() == 1 ? false : true;
    }

    /// <summary>
    /// Sets the target FPS depending on screen state
    /// </summary>
    public void updateTargetFPS()
    {
        // All three level bands set the same numbers: in power-saving mode 30/30/30/20, otherwise
        // 60/40/40/20, for gameplay FPS, gameplay fixed rate, menu FPS and menu fixed rate; vSync
        // is turned off because Unity ignores Application.targetFrameRate while vSyncCount is
        // nonzero.
        if (currQuality <= 1)
        {
            if (IsPowerSavingMode())
            {
                targetFPS = 30;
                targetFixedUpdate = 30;
                targetFPSMainMenu = 30;
                targetFixedMainMenu = 20;
                QualitySettings.vSyncCount = 0;
            }
            else
            {
                targetFPS = 60;
                targetFixedUpdate = 40;
                targetFPSMainMenu = 40;
                targetFixedMainMenu = 20;
                QualitySettings.vSyncCount = 0;
            }
        }
        else if (currQuality <= 3)
        {
            if (IsPowerSavingMode())
            {
                targetFPS = 30;
                targetFixedUpdate = 30;
                targetFPSMainMenu = 30;
                targetFixedMainMenu = 20;
                QualitySettings.vSyncCount = 0;
            }
            else
            {
                targetFPS = 60;
                targetFixedUpdate = 40;
                targetFPSMainMenu = 40;
                targetFixedMainMenu = 20;
                QualitySettings.vSyncCount = 0;
            }
        }
        else
        {
            if (IsPowerSavingMode())
            {
                targetFPS = 30;
                targetFixedUpdate = 30;
                targetFPSMainMenu = 30;
                targetFixedMainMenu = 20;
                QualitySettings.vSyncCount = 0;
            }
            else
            {
                targetFPS = 60;
                targetFixedUpdate = 40;
                targetFPSMainMenu = 40;
                targetFixedMainMenu = 20;
                QualitySettings.vSyncCount = 0;
            }
        }

        // Applies the new targets to the current game state immediately.
        NotifyGameState(GameState);
    }

    void afterQualityChange()
    {
        // Saves the level first, so the next Start restores it instead of choosing again.
        CUserCache.SetGraphicQuality(currQuality);

        updateLODQuality();

        updateEnviromentParticleQuality();
        updateParticleSystemQuality();
        updateTargetFPS();

        // A texture limit of 1 skips the top mip level, halving texture resolution on low-memory
        // devices.
        if (isLowMemDevice)
            QualitySettings.masterTextureLimit = 1;
        else
            QualitySettings.masterTextureLimit = 0;

    }
    public void UpdateScreenResolution()
    {
        Resolution res = Screen.currentResolution;

        if (isLowMemDevice)
        {
            // Shrinks each side to 75%: for example, 1920x1080 becomes 1440x810. Other devices
            // keep the current resolution.
            res.width = (int)(res.width * 0.75);
            res.height = (int)(res.height * 0.75);
            Screen.SetResolution(res.width, res.height, Screen.fullScreen, res.refreshRate);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Camera.main must exist by Start, because UpdateRatio reads its aspect.
        UpdateRatio();

        isLowMemDevice = IsLowMemDevice();
        UpdateScreenResolution();

        // The inspector threshold becomes the floor that bounce handling raises and Update decays
        // toward.
        minThreshold = threshold;

        int saveQuality = CUserCache.GetGraphicQuality();

        //for the first time, force auto quality on device
        if (forceBestQualityOnStart && saveQuality == -1)
        {
            // A saved value of -1 means no saved level. The highest level is set first; unless
            // verbose is on, aproxQuality then drops to level 2, and restartComponent reads back
            // whichever level is active.
            QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1);
            currQuality = QualitySettings.GetQualityLevel();
            currentQuality = "" + currQuality + " (" + QualitySettings.names[currQuality] + ")";
            if (verbose)
               UnityEngine.Debug.Log("Quality on start: " + currentQuality);
            else
            {
                aproxQuality();
            }
            restartComponent();
            nextUpdate = Time.realtimeSinceStartup + 1.0f / updateRate;
            afterQualityChange();
        }
        else
        {
            // The saved level is used as an index into QualitySettings.names, so it must lie
            // within that array.
            currQuality = CUserCache.GetGraphicQuality();
            QualitySettings.SetQualityLevel(currQuality);
            currentQuality = "" + currQuality + " (" + QualitySettings.names[currQuality] + ")";
            nextUpdate = Time.realtimeSinceStartup + 1.0f / updateRate;
            threshold = minThreshold;
            maxThreshold = minThreshold;
            afterQualityChange();
        }
    }

    void UpdateRatio()
    {
        // Aspect cut-offs: 16:9 is about 1.78, 16:10 is 1.6 and 3:2 is 1.5, each above its bound;
        // anything below 1.45 counts as 4:3.
        if (Camera.main.aspect >= 1.69)
        {
            Ratio = "16:9";
        }
        else if (Camera.main.aspect >= 1.59)
        {
            Ratio = "16:10";
        }
        else if (Camera.main.aspect >= 1.45)
        {
            Ratio = "3:2";
        }
        else 
        {
            Ratio = "4:3";
        }
    }

    void restartComponent()
    {
        threshold = minThreshold;
        maxThreshold = minThreshold;

        currQuality = QualitySettings.GetQualityLevel();
    }

    void aproxQuality()
    {
        // Always picks index 2 whatever the device; the active level is then read back from Unity.
        int segments = 2;
        QualitySettings.SetQualityLevel(segments);
        currQuality = QualitySettings.GetQualityLevel();
        currentQuality = "" + currQuality + " (" + QualitySettings.names[currQuality] + ")";
        if (verbose)
           UnityEngine.Debug.Log("Quality on start: " + currentQuality);
    }

    // Update is called once per frame
    void Update()
    {
        // Counts frames until the window ends; realtimeSinceStartup keeps the window length
        // independent of Time.timeScale.
        frameCount++;

        if (Time.realtimeSinceStartup > nextUpdate)
        {
            nextUpdate = Time.realtimeSinceStartup + 1.0f / updateRate;
            // Frames times samples per second gives FPS: for example, 25 frames in a 0.5 s window
            // with updateRate 2 gives 50.
            currentFramerate = frameCount * updateRate;
            frameCount = 0;

            if (!autoAdjustQualityChange)
                return;

            // After a bounce raises it, the threshold decays by 1 per window while it stays above
            // minThreshold.
            if (threshold > minThreshold)
            {
                threshold--;
            }

            //check if user is pressing buttons, affecting the values above.
            if (currQuality != QualitySettings.GetQualityLevel())
            {
                // A level changed outside this component is adopted; with
                // disableAfterManualQualityChange set, auto adjustment also stops.
                currQuality = QualitySettings.GetQualityLevel();
                currentQuality = "" + currQuality + " (" + QualitySettings.names[currQuality] + ")";
                if (disableAfterManualQualityChange)
                {
                    disabled = true;
                    return;
                }
            }

            if (disabled)
            {
                // Arms the skip so that if disabled is later cleared, the first window afterwards
                // is ignored.
                ignoreOneIteration = true;
                return;
            }

            currQuality = QualitySettings.GetQualityLevel();

            if (ignoreOneIteration)
            {
                ignoreOneIteration = false;
                return;
            }

            // If the first counted window after an increase is below the minimum, quality drops
            // straight back.
            if (testIteration)
            {
                testIteration = false;

                if (currentFramerate < minAcceptableFramerate)
                {
                    DecreaseQuality();
                    return;
                }
            }

            if (currentFramerate < minAcceptableFramerate)
            {
                DecreaseQuality();
            }
            else if (currentFramerate - threshold > minAcceptableFramerate)
            {
                // Raising needs headroom: with a minimum of 30 and a threshold of 5, the rate must
                // exceed 35.
                IncreaseQuality();
            }


        }
    }

    public void IncreaseQuality()
    {
        changeQuality(1);
    }

    public void DecreaseQuality()
    {
        changeQuality(-1);
    }

    void changeQuality(int amount)
    {
        if (amount > 0)
        {
            // A step that would leave the range 0 to names.Length-1 is ignored.
            if ((currQuality + amount) >= QualitySettings.names.Length)
                return;
        }
        else
        {
            if ((currQuality + amount) < 0)
                return;
        }


        // Going back to the level just left counts as a bounce: maxThreshold doubles, threshold
        // jumps to it and minThreshold rises by 0.5. For example, 5 becomes 10 with a floor of
        // 5.5, so later increases need more headroom.
        if ((currQuality + amount) == previousQuality)
        {
            maxThreshold *= 2;
            threshold = maxThreshold;
            minThreshold += 0.5f;
        }

        previousQuality = currQuality;
        QualitySettings.SetQualityLevel(currQuality + amount);
        currQuality = QualitySettings.GetQualityLevel();
        currentQuality = "" + " (" + QualitySettings.names[currQuality] + ")";

        // The window in progress spans the switch, so it is skipped.
        ignoreOneIteration = true;

        if (amount > 0)
        {
            testIteration = true;

            if (verbose)
                UnityEngine.Debug.Log("Quality incease to " + currQuality + ", framerate: " + currentFramerate);
        }
        else
        {
            if (verbose)
                UnityEngine.Debug.Log("Quality decreased to " + currQuality + ", framerate: " + currentFramerate);
        }
        afterQualityChange();
    }

    public void setQuality(int value)
    {
        // Same bounce handling as changeQuality, but value goes to Unity without a range check,
        // and no test window is armed.
        if (value == previousQuality)
        {
            maxThreshold *= 2;
            threshold = maxThreshold;
            minThreshold += 0.5f;
        }

        previousQuality = currQuality;
        QualitySettings.SetQualityLevel(value);
        currQuality = QualitySettings.GetQualityLevel();
        currentQuality = "" + " (" + QualitySettings.names[currQuality] + ")";

        ignoreOneIteration = true;

        afterQualityChange();
    }
    public int getQuality()
    {
        return currQuality;
    }

    /// <summary>
    /// Stores the state and applies its frame-rate cap and fixed timestep: for example, a fixed
    /// rate of 40 gives a fixedDeltaTime of 0.025 s, and 20 gives 0.05 s.
    /// </summary>
    public void NotifyGameState(JAutoQualitySetting.EGameState state)
    {
        GameState = state;
        switch (GameState)
        {
            case EGameState.Mainmenu:
                Application.targetFrameRate = targetFPSMainMenu;
                Time.fixedDeltaTime = 1f / targetFixedMainMenu;
                break;
            case EGameState.Gameplay:
                Application.targetFrameRate = targetFPS;
                Time.fixedDeltaTime = 1f / targetFixedUpdate;
                break;

        }
    }
}
