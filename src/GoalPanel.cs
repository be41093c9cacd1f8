/*
 * Shows a goal's description and reward in a panel that drops in, stays for a while, then slides
 * out. The delay, show, wait and hide steps run in one tween chain. The panel is inactive except
 * while the chain is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;

public class GoalPanel : MonoBehaviour
{
#pragma warning disable 649
    [SerializeField]
    Text _text;
    [SerializeField]
    Text _rewardText;
#pragma warning restore 649

    GoTweenChain _chain;

    #region Main

    void OnDestroy()
    {
        if (_chain != null)
            _chain.destroy();
        Go.killAllTweensWithTarget(transform);
    }

    #endregion

    #region Show/hide

    public void ShowAndHide(float delay, float time, Goal goal)
    {
        if (goal == null)
            return;

        // The panel stays hidden during the delay and turns on when the show tween starts.
        gameObject.SetActive(false);

        // The amount line is added only for goals that are not InOneDismount.
        _text.text = goal.Description + (!goal.InOneDismount ? "\n" + goal.GetAmountDescription() : string.Empty);
        _rewardText.text = goal.Reward.ToString();

        // Both tweens work from the position at call time: the panel comes from 200 units above
        // and leaves to the same spot.
        var showTween = new GoTween(transform, 0.5f, new GoTweenConfig().setIsFrom().position(transform.position + new Vector3(0, 200)).setEaseType(GoEaseType.BackOut).onIterationStart(tween => 
        {
            gameObject.SetActive(true);
        }));
        var hideTween = new GoTween(transform, 0.5f, new GoTweenConfig().position(transform.position + new Vector3(0, 200)).setEaseType(GoEaseType.BackIn));

        // Each call replaces _chain, so OnDestroy only destroys the latest chain.
        _chain = new GoTweenChain();
        _chain.appendDelay(delay).append(showTween).appendDelay(time).append(hideTween);
        _chain.setOnCompleteHandler(tween => 
        {
            gameObject.SetActive(false);
        });
        _chain.play();
    }

    #endregion
}
