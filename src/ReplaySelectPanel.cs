/*
 * Builds the replay list. ReplaySelectPanel.Init creates one ReplayScrollElement per entry in
 * App.ReplaysData under the scroll content, and each element shows the name, level, optional
 * vehicle and score. Clicking an element reaches the panel's ElementClick event through
 * PerformElementClick. The remove button asks for confirmation, then deletes the replay through
 * ReplayManager, drops its entry from App.ReplaysData and hides the element. Elements also switch
 * off their content while scrolled far off screen horizontally.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
   

public class ReplayScrollElement : MonoBehaviour
{
    public Button Button { get; private set; }

    public string ReplayName { get; private set; }

    public DismountData ReplayData { get; private set; }

    public ReplaySelectPanel Owner { get; private set; }

    private RectTransform _rectTransform;

    [SerializeField]
    private Text _nameText;
    [SerializeField]
    private Text _descText;
    [SerializeField]
    private Button _removeButton;
    [SerializeField]
    private GameObject _content;


    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();

        Button = GetComponent<Button>();
        // Owner is read at click time, so Init must run before the first click.
        Button.onClick.AddListener(() => Owner.PerformElementClick(this));

        _removeButton.onClick.AddListener(() =>
        {
            MessageBox.Show(string.Format(SimpleLocalization.Models.Sl.GetValue("ReplayDeleteDialog"), ReplayName), new MessageBoxConfig().SetCancelButton().SetOkAction(s =>
            {
                ReplaySystem.ReplayManager.DeleteReplay(ReplayName);
                App.ReplaysData.Remove(ReplayName);
                // The element is deactivated, not destroyed.
                gameObject.SetActive(false);
            }));
        });
    }

    private void Update()
    {
        // Content turns off once x leaves a band extending 60% of the width past each screen edge.
        // For example, width 200 on a 1080-wide screen stays visible for x in (-120, 1200].
        if (_content.activeSelf)
        {
            if (_rectTransform.position.x <= -_rectTransform.rect.width * 0.6f || _rectTransform.position.x > Screen.width + _rectTransform.rect.width * 0.6f)
            {
                _content.SetActive(false);
            }
        }

        // Runs after the hide check, so visibility settles within one frame either way.
        if (!_content.activeSelf)
        {
            if (_rectTransform.position.x > -_rectTransform.rect.width * 0.6f && _rectTransform.position.x <= Screen.width + _rectTransform.rect.width * 0.6f)
            {
                _content.SetActive(true);
            }
        }

    }

    private void OnDestroy()
    {
        Button.onClick.RemoveAllListeners();
        _removeButton.onClick.RemoveAllListeners();
    }


    public void Init(ReplaySelectPanel owner, string replayName, DismountData data)
    {
        Owner = owner;
        ReplayName = replayName;
        ReplayData = data;
        _nameText.text = ReplayName;

        StringBuilder sb = new StringBuilder();
        // LevelName and VehicleName are used as localization keys, not shown directly.
        sb.Append(SimpleLocalization.Models.Sl.GetValue("Level") + ": "  + SimpleLocalization.Models.Sl.GetValue(data.LevelName));
        sb.AppendLine();

        // The vehicle line is left out when the replay has no vehicle name.
        if (!string.IsNullOrEmpty(data.VehicleName))
        {
            sb.Append(SimpleLocalization.Models.Sl.GetValue("Vehicle") + ": " +  SimpleLocalization.Models.Sl.GetValue(data.VehicleName));
            sb.AppendLine();            
        }

        sb.Append(SimpleLocalization.Models.Sl.GetValue("Score") + ": " + data.Score);

        _descText.text = sb.ToString();
    }
}

public class ReplaySelectPanel : MonoBehaviour
{
    [SerializeField]
    private ReplayScrollElement _elementPrefab;
    [SerializeField]
    private RectTransform _content;

    private ReplayScrollElement[] _elements;


    public event Action<ReplayScrollElement> ElementClick;


    public void Init()
    {
        // The array is sized from the collection's count and filled in its enumeration order.
        _elements = new ReplayScrollElement[App.ReplaysData.Count];

        int i = 0;
        foreach (var data in App.ReplaysData)
        {
            var element = Instantiate(_elementPrefab);
            element.transform.SetParent(_content);
            // Scale is reset after parenting, since SetParent keeps world scale and may leave the
            // element resized under the canvas.
            element.transform.localScale = Vector3.one;
            _elements[i] = element;

            element.Init(this, data.Key, data.Value);

            i++;
        }
    }

    public void PerformElementClick(ReplayScrollElement element)
    {
        // Needed because the event is null when nothing has subscribed.
        if (ElementClick != null)
        {
            ElementClick(element);
        }
    }
}
