/*
 * Sets up the menu scene. It initializes App, keeps one random decorative prop, mutes
 * time-scale-dependent audio, and runs the ragdoll on the vehicle with its TimeScale at 10. On the
 * first hit, while global time is 10 or more, time returns to 1 and the doll eases into slow
 * motion with a camera shake. On the first menu start in a run it fetches remote notifications and
 * shows them one by one. LoadLevel records the level and loads the Game scene.
 */
using System;
using System.Collections;

using UnityEngine;

public class MainMenu : MonoBehaviour
{
    public static MainMenu Instance { get; private set; }

    [SerializeField]
    private CameraFollow _cameraFollow;
    [SerializeField]
    private Doll _doll;
    [SerializeField]
    private Vehicle _vehicle;
    [SerializeField]
    private GameObject[] _props;

    /// <summary>
    /// Static, so it outlives scene reloads, and notifications are only fetched on the first Start.
    /// </summary>
    private static bool _firstTime = true;

    public Doll Doll
    {
        get
        {
            return _doll;
        }
    }

    private void Awake()
    {
        Instance = this;
        // 初始化App
        App.Init();
        // 随机种子
        UnityEngine.Random.seed = DateTime.Now.Millisecond;
        // Only the prop at the random index stays active, and all the others are deactivated.
        int propIndex = UnityEngine.Random.Range(0, _props.Length);
        for (int i = 0; i < _props.Length; i++)
        {
            _props[i].SetActive(propIndex == i);
        }
        
        TimeScaleDependedAudio[] audios = FindObjectsOfType<TimeScaleDependedAudio>();
        for (int j = 0; j < audios.Length; j++)
        {
            audios[j].AudioSource.mute = true;
        }
    }

    private void Start()
    {
        _doll.PartHit += DollOnPartHit;
        // A zero-length tween sets the doll's TimeScale to 10 at once.
        Go.to(_doll, 0.0f, new GoTweenConfig().floatProp("TimeScale", 10));

        _doll.IsUseBehaviour = false;
        // The doll takes the vehicle's first pose before both start simulating.
        _doll.SetPose(_vehicle.Poses[0]);
        _doll.StartSimulate(0f);
        _vehicle.StartSimulate(UnityEngine.Random.Range(0.8f, 0.9f));

        MenuScreensManager.Instanse.Show<MainScreen>();

        MusicManager.Init();
        MusicManager.IsTimeScaleDepended = false;
        MusicManager.MusicVolume = 1;

        if (App.UserData.Sound.Value)
            MusicManager.PlayMenuMusic();
        else
            MusicManager.StopMusic(true);

        if (_firstTime)
        {
            MusicManager.MusicVolume = 1;

            StartCoroutine(Notifications());
        }

        _firstTime = false;
    }

    private void OnDestroy()
    {
        _doll.PartHit -= DollOnPartHit;
    }

    public void LoadLevel(string levelName)
    {
        // Eases the doll's TimeScale back to 1 over the loading fade, ignoring time scale.
        Go.to(Doll, Loading.FadeTime, new GoTweenConfig().floatProp("TimeScale", 1f).setEaseType(GoEaseType.ExpoOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));

        // Music is lowered to a quarter during loading.
        MusicManager.MusicVolume = 0.25f;
        App.CurrentLevelName = levelName;
        Loading.Load("Game");
    }

    private void DollOnPartHit(DollPart dollPart, int damage)
    {
        // The reaction only runs while time scale is at least 10. Setting it to 1 below makes
        // later hits return early.
        if (Time.timeScale < 10)
            return;

        Time.timeScale = 1;

        // The doll's TimeScale drops to 0.01 over one second.
        Go.to(_doll, 1, new GoTweenConfig().floatProp("TimeScale", 0.01f).setEaseType(GoEaseType.ExpoOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
        Go.to(_cameraFollow.transform, 0.25f, new GoTweenConfig().shake(new Vector3(1, 1), GoShakeType.Position).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
    }

    private IEnumerator Notifications()
    {
        VGNotificate.Init("Stickman Dismounting");
        VGNotificate.Load();

        // Polls every frame until the notifications have loaded.
        while (VGNotificate.IsLoading)
        {
            yield return new WaitForEndOfFrame();
        }

        foreach (VGNotificate.VGNotification notification in VGNotificate.Notifications)
        {
            // A per-iteration local, so the OK and Cancel delegates that run later keep this
            // notification.
            VGNotificate.VGNotification n = notification;

            // A gameProgress value gates the notice on an owned level. For example, "2" needs at
            // least three levels with the third bought. Unparsable text leaves progress at 0,
            // which checks the first level.
            if (!String.IsNullOrEmpty(n["gameProgress"]))
            {
                int progress = 0;
                int.TryParse(n["gameProgress"], out progress);

                if (App.LevelNames.Count - 1 < progress || !App.UserData.GetItemBuyStatus(App.LevelNames[progress]))
                {
                    continue;
                }
            }

            string header = n["header_en"];
            string text = n["text_en"];

            // Russian fields replace the English ones only when they are non-empty.
            if (SimpleLocalization.Models.Sl.CurrentLanguage.Id == "ru")
            {
                header = !String.IsNullOrEmpty(n["header_ru"]) ? n["header_ru"] : header;
                text = !String.IsNullOrEmpty(n["text_ru"]) ? n["text_ru"] : text;
            }

            // A notice with no text is skipped.
            if (String.IsNullOrEmpty(text))
                continue;

            if (!String.IsNullOrEmpty(header))
            {
                text = header + "\n\n" + text;
            }

            MessageBox.Show(text,
                new MessageBoxConfig().
                    SetCancelButton(!String.IsNullOrEmpty(n["url"])).
                    SetOkAction(delegate(string s)
                    {
                        if (!String.IsNullOrEmpty(n["url"]))
                        {
                            Application.OpenURL(n["url"]);
                        }
                        // OK marks the notice completed and Cancel marks it shown.
                        n.SetCompleted();

                        int reward = 0;
                        // A missing, unparsable or non-positive reward grants no coins.
                        int.TryParse(n["reward"], out reward);

                        if (reward > 0)
                        {
                            App.UserData.Coins.SetAndSave(App.UserData.Coins.Value + reward);
                        }

                    }).
                    SetCancelAction(delegate(string s)
                    {
                        n.SetShown();
                    }));

            // Waits for the message box to close so only one notice shows at a time.
            while (MessageBox.IsShowing)
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
