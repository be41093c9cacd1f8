/*
 * Menu screen for saved replays. Start fills the panel and subscribes to its clicks. A chosen
 * replay's data is stored in App, and "Replay" is passed to Loading.Load with a callback that
 * reads the replay by name into App.Replay.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReplaysScreen : BaseMenuScreen
{
    [SerializeField]
    private ReplaySelectPanel _replaySelectPanel;
    [SerializeField]
    private Button _everyplayButton;


    private void Start()
    {
        _replaySelectPanel.Init();
        _replaySelectPanel.ElementClick += ReplaySelectPanelOnElementClick;
        _everyplayButton.onClick.AddListener(() => Everyplay.Show());
    }

    private void OnDestroy()
    {
        _replaySelectPanel.ElementClick -= ReplaySelectPanelOnElementClick;
        _everyplayButton.onClick.RemoveAllListeners();
    }

    private void ReplaySelectPanelOnElementClick(ReplayScrollElement replayScrollElement)
    {
        App.ReplayFromMenu = true;
        App.ReplayData = replayScrollElement.ReplayData;

        Loading.Load("Replay", () =>
        {
            App.Replay = ReplaySystem.ReplayManager.LoadReplay(replayScrollElement.ReplayName);
        });
    }
}
