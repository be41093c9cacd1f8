/*
 * Drives the main menu. Awake wires each button: play and replays open their screens through
 * MenuScreensManager, another opens a store page in the browser, and exit asks for confirmation.
 * It also slides the title and button group in and sets the sound and slow-motion toggles. Each
 * toggle press saves the flipped setting, swaps its on/off images and appends one bit to a
 * sequence that CheckForCheat compares with a stored pattern. Show refreshes the level indicator
 * every time the screen appears.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainScreen : BaseMenuScreen
{
    [SerializeField]
    private Text _titleText;
    [SerializeField]
    private Transform _buttons;
    [SerializeField]
    private Button _playButton;
    [SerializeField]
    private Button _replaysButton;
    [SerializeField]
    private Button _moreGamesButton;
    [SerializeField]
    private Button _exitButton;
    [SerializeField]
    private Indicator _levelsIndicator;
    
    [SerializeField]
    private Button _soundButton;
    [SerializeField]
    private Image _soundOnImage, _soundOffImage;

    [SerializeField]
    private Button _slowmoButton;
    [SerializeField]
    private Image _slowmoOnImage, _slowmoOffImage;

    //cheat
    private string _cheatValue = "0101011001101001011100000110010101110010";
    /// <summary>
    /// Collects one character per toggle press: sound adds 0 and slow-mo adds 1.
    /// </summary>
    private string _cheatBits = string.Empty;


    private void Awake()
    {
        _playButton.onClick.AddListener(() =>
        {
            MenuScreensManager.Instanse.Show<LevelsScreen>();
        });

        _replaysButton.onClick.AddListener(() =>
        {
            MenuScreensManager.Instanse.Show<ReplaysScreen>();
        });

        _moreGamesButton.onClick.AddListener(() =>
        {
            Application.OpenURL("https://play.google.com/store/apps/developer?id=RalsaNor");

            // The event is logged only when an analytics instance exists.
            if (Analytics.GA != null)
            {
                Analytics.GA.LogEvent("Other", "PressMoreGames");
            }
        });

        _exitButton.onClick.AddListener(() =>
        {
            MessageBox.Show(SimpleLocalization.Models.Sl.GetValue("ExitDialog"), new MessageBoxConfig().SetOkAction(s => Application.Quit()).SetCancelButton());
        });


        //init show animatons
        _titleText.transform.position += new Vector3(0, 500, 0);
        // The title was just pushed 500 units up. This tweens it back to its resting spot after a
        // 0.6 s delay, and the time-scale-independent update keeps it playing whatever
        // Time.timeScale is.
        Go.to(_titleText.transform, 0.25f, new GoTweenConfig().position(_titleText.transform.position - new Vector3(0, 500, 0)).setDelay(0.6f).setEaseType(GoEaseType.BackOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));

        _buttons.position += new Vector3(1000, 0, 0);
        // Same pattern for the button group, offset 1000 units right so it slides in horizontally.
        Go.to(_buttons, 0.25f, new GoTweenConfig().position(_buttons.position - new Vector3(1000, 0, 0)).setDelay(0.6f).setEaseType(GoEaseType.BackOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));

        // The images start out mirroring the saved settings, so each toggle shows its real state
        // before any press.
        _soundOnImage.gameObject.SetActive(App.UserData.Sound.Value);
        _soundOffImage.gameObject.SetActive(!App.UserData.Sound.Value);

        _slowmoOnImage.gameObject.SetActive(App.UserData.SlowMo.Value);
        _slowmoOffImage.gameObject.SetActive(!App.UserData.SlowMo.Value);


        _soundButton.onClick.AddListener(() =>
        {
            App.UserData.Sound.SetAndSave(!App.UserData.Sound.Value);
            _soundOnImage.gameObject.SetActive(App.UserData.Sound.Value);
            _soundOffImage.gameObject.SetActive(!App.UserData.Sound.Value);
            // Music follows the new setting at once: menu music starts when sound turns on and
            // stops when it turns off.
            if (App.UserData.Sound.Value)
            {
                MusicManager.PlayMenuMusic();
            }
            else
            {
                MusicManager.StopMusic();
            }

            CheckForCheat(false);
        });

        _slowmoButton.onClick.AddListener(() =>
        {
            App.UserData.SlowMo.SetAndSave(!App.UserData.SlowMo.Value);
            _slowmoOnImage.gameObject.SetActive(App.UserData.SlowMo.Value);
            _slowmoOffImage.gameObject.SetActive(!App.UserData.SlowMo.Value);

            CheckForCheat(true);
        });

    }

    private void OnDestroy()
    {
        // The listeners were added as lambdas, so clearing them all is the only way to detach
        // them.
        _playButton.onClick.RemoveAllListeners();
        _replaysButton.onClick.RemoveAllListeners();
        _moreGamesButton.onClick.RemoveAllListeners();
        _exitButton.onClick.RemoveAllListeners();

        _soundButton.onClick.RemoveAllListeners();
        _slowmoButton.onClick.RemoveAllListeners();
    }


    public override void Show(float time = 0.5f)
    {
        base.Show(time);
        // Read here rather than in Awake, so the count is current each time the screen opens.
        _levelsIndicator.Value = App.GetAvailableLevelsCount();
    }

    /// <summary>
    /// Appends the new bit. When the whole accumulated string equals _cheatValue exactly, it passes
    /// 1000000 to Coins.SetAndSave and shows a message.
    /// </summary>
    private void CheckForCheat(bool bit)
    {
        _cheatBits += bit ? "1" : "0";
        if (_cheatBits.Equals(_cheatValue))
        {
            App.UserData.Coins.SetAndSave(1000000);
            MessageBox.Show("You are smart enough to get\n1 000 000 coins!");
        }
    }
}
