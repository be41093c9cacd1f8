/*
 * Shows a 0–1 value as an Image fill. Setting Value clamps it, grows the bar toward _scale and
 * blends its colour from _minColor to _maxColor.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class PowerBar : MonoBehaviour
{
    private Image _image;

    [SerializeField]
    private float _scale = 1.25f;

    [SerializeField]
    private Color _minColor = new Color(0.75f, 0.25f, 0.25f);
    [SerializeField]
    private Color _maxColor = new Color(0.75f, 0.75f, 0.25f);


    private void Awake()
    {
        _image = GetComponent<Image>();

        Value = 0;
    }


    public float Value
    {
        get { return _image.fillAmount; }
        set
        {
            _image.fillAmount = Mathf.Clamp01(value);
            // Uses the clamped fill, so 0.5 with the default scale of 1.25 gives 1.125.
            transform.localScale = Vector3.one * Mathf.Lerp(1f, _scale, Value);
            _image.color = Color.Lerp(_minColor, _maxColor, Value);
        }
    }
}
