/*
 * Shows an integer count in a Text and hides its object when the count is zero or less.
 */
using UnityEngine;
using UnityEngine.UI;

public class Indicator : MonoBehaviour
{
    int _value;
#pragma warning disable 649
    [SerializeField]
    Text _text;
#pragma warning restore 649

    public int Value
    {
        get
        {
            return _value;
        }
        set
        {
            _value = value;
            _text.text = _value.ToString();
            // A value of 0 hides the whole indicator, not just the text.
            gameObject.SetActive(_value > 0);
        }
    }
}
