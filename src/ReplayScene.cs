/*
 * Rebuilds a recorded run from App.Replay and App.ReplayData and plays it back with player
 * controls. Awake instantiates the doll, level, props and optional vehicle from Resources and
 * hands the replay to ReplayManager. Start runs after the first frame ends, wires every button,
 * slides the panels in and leaves the replay loaded but paused. Playback speed is carried by
 * Time.timeScale: 0 when paused, an entry of _speeds when playing and 4 while a seek button is
 * held, and the _playing flag decides which applies. Update keeps the slider on the replay time,
 * and Record replays the whole clip while Everyplay captures it.
 */
using System.Collections;
using ReplaySystem;
using ReplaySystem.Models;
using UnityEngine;
using UnityEngine.UI;

public class ReplayScene : MonoBehaviour
{
	[SerializeField]
	private ReplayManager _replayManager;
	[SerializeField]
	private CameraFollow _cameraFollow;

	[SerializeField]
	private Text _scoreText;

	[SerializeField, Space(10)]
	private Transform _controls;
	[SerializeField]
	private Button _showHideButton;
	[SerializeField]
	private Button _exitButton;

	[SerializeField, Space(10)]
	private GameObject _playImage;
	[SerializeField]
	private GameObject _pauseImage;
	[SerializeField]
	private Button _playButton;
	[SerializeField]
	private MyButton _backwardsButton;
	[SerializeField]
	private MyButton _forwardsButton;
	[SerializeField]
	private Button _speedDownButton;
	[SerializeField]
	private Button _speedUpButton;
	[SerializeField]
	private Slider _slider;
	[SerializeField]
	private Text _timescaleText;

	[SerializeField]
	private Button _shareButton;
	[SerializeField]
	private Button _saveButton;

	/// <summary>
	/// Toggled by the show/hide button to choose which way the controls slide.
	/// </summary>
	private bool _controlsVisible = true;

	private Doll _doll;

	/// <summary>
	/// The visible position of the controls, captured in Start; the hidden position is this plus
	/// 300 units down.
	/// </summary>
	private Vector3 _controlsPosition;

	/// <summary>
	/// Time scales offered to the player; SpeedIndex clamps to 0..2, and index 2 (1x) is the
	/// default and the only speed where the doll uses slow motion.
	/// </summary>
	private float[] _speeds = { 0.2f, 0.5f, 1f };
	private int _defaultSpeedIndex = 2;
	private int _speedIndex;

	/// <summary>
	/// Snapshot of the particle systems present when Start runs; only these are cleared when
	/// seeking or recording.
	/// </summary>
	private ParticleSystem[] _particles;

	private bool _playing;
	/// <summary>
	/// Set while a seek button is held.
	/// </summary>
	private bool _rewinding;

	/// <summary>
	/// True while Record runs; Update then treats any mouse press as a request to abort the
	/// capture.
	/// </summary>
	private bool _recording;

	#region Unity methods

	private void Awake()
	{
		// Without a loaded replay nothing is built.
		if (App.Replay == null)
			return;

		// An empty DollName falls back to App.DollNames[0].
		var data = App.ReplayData;

		// create doll
		if (string.IsNullOrEmpty(data.DollName))
			_doll = Instantiate(Resources.Load<Doll>("Dolls/" + App.DollNames[0]));
		else
			_doll = Instantiate(Resources.Load<Doll>("Dolls/" + data.DollName));

		_doll.transform.SetParent(transform);

		// create level
		var level = Instantiate(Resources.Load<Level>("Levels/" + data.LevelName));
		level.transform.parent = transform;
		// The placeholders only supply positions, so they stay hidden.
		level.SetPropPlaceholdersVisibility(false);

		// PropNames[i] pairs with PropPlaceholders[i]; an empty name leaves that slot without a
		// prop.
		for (int i = 0; i < data.PropNames.Length; i++)
		{
			if (string.IsNullOrEmpty(data.PropNames[i]))
				continue;

			var prop = Instantiate(Resources.Load<Prop>("Props/" + data.PropNames[i]));
			prop.transform.position = level.PropPlaceholders[i].transform.position;
			prop.transform.parent = transform;
			prop.name = "prop" + i;
			// Kinematic bodies are not moved by physics, leaving their motion to the replay.
			var rigidbodies = prop.GetComponentsInChildren<Rigidbody>();
			for (int j = 0; j < rigidbodies.Length; j++)
				rigidbodies[j].isKinematic = true;
		}

		level.SpawnForReplay(data.SpawnedIds);

		// create vehicle
		if (!string.IsNullOrEmpty(data.VehicleName))
		{
			var vehicle = Instantiate(Resources.Load<Vehicle>("Vehicles/" + data.VehicleName));
			vehicle.transform.parent = transform;
			// PoseIndex indexes the vehicle's Poses here, and otherwise the assets under
			// Poses/NoVehicle.
			_doll.SetPose(vehicle.Poses[data.PoseIndex]);
		}
		else
			_doll.SetPose(Resources.LoadAll<DollPose>("Poses/NoVehicle/")[data.PoseIndex]);

		_doll.ArrowEnd.gameObject.SetActive(false);

		_cameraFollow.Target = _doll.TransformToFollow;
		_replayManager.SetReplay(App.Replay);

		// music
		MusicManager.Init();
		MusicManager.StopMusic();
	}

	private IEnumerator Start()
	{
		// Setup waits until the first frame has finished.
		yield return new WaitForEndOfFrame();

		// Every AngularVelocity component present now is switched off for playback.
		var angularVelocities = FindObjectsOfType<AngularVelocity>();
		for (int i = 0; i < angularVelocities.Length; i++)
			angularVelocities[i].enabled = false;

		_particles = FindObjectsOfType<ParticleSystem>();
		_controlsPosition = _controls.transform.position;

		// buttons
		_showHideButton.onClick.AddListener(() => 
        {
			_controlsVisible = !_controlsVisible;

			// Running tweens are killed first so rapid clicks do not leave competing animations.
			Go.killAllTweensWithTarget(_showHideButton.transform);
			Go.killAllTweensWithTarget(_controls);

			// TimeScaleIndependentUpdate lets these tweens run while playback is paused at time
			// scale 0.
			Go.to(_showHideButton.transform, 0.35f,
				new GoTweenConfig().eulerAngles(_controlsVisible ? Vector3.zero : Vector3.forward * -180).setEaseType(GoEaseType.BackOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
			Go.to(_controls, _controlsVisible ? 0.35f : 0.5f,
				new GoTweenConfig().position(_controlsVisible ? _controlsPosition : _controlsPosition + Vector3.down * 300).setEaseType(GoEaseType.BackOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
		});
		_exitButton.onClick.AddListener(() => 
        {
			// Returns to the scene the replay was opened from.
			Loading.Load(App.ReplayFromMenu ? "Menu" : "Game", null);
        });
		_playButton.onClick.AddListener(() => 
        {
			SetPlaying(!_playing);
        });
		_backwardsButton.AddOnDownListener(() => 
        {
			StopParticles();
			// Replay events stay off for the whole rewind and are turned back on when the button
			// is released.
			_replayManager.IsEventsEnabled = false;

			// This also stops an earlier Rewind or a running Record.
			StopAllCoroutines();
			Time.timeScale = 4;
			_rewinding = true;

			if (!_replayManager.IsPlaying)
            {
				_replayManager.Play();
				// If the replay had ended it is restarted and placed 0.1 s before its end, so
				// rewinding starts from the last moment.
				_replayManager.ReplayTime = _replayManager.ReplayLength - 0.1f;
            }

			_doll.IsUseSlowMo = false;
			Go.killAllTweensWithTarget(_doll);

			// Rewind steps by -2 times the scaled deltaTime, so at time scale 4 and 60 fps each
			// frame moves back about 0.13 s, about 8 replay seconds per real second.
			StartCoroutine(Rewind(-2));
        });
		_backwardsButton.AddOnUpListener(() => 
        {
			_replayManager.IsEventsEnabled = true;

			_rewinding = false;
			StopAllCoroutines();
			// Restores the chosen speed, or 0 if playback was paused before seeking.
			Time.timeScale = _playing ? _speeds[_speedIndex] : 0;

			_doll.IsUseSlowMo = _speedIndex == _defaultSpeedIndex;
        });
		_forwardsButton.AddOnDownListener(() => 
        {
			StopAllCoroutines();
			Time.timeScale = 4;
			// Forward seeking has no coroutine; the replay simply runs at time scale 4 until
			// release.
			_rewinding = true;

			_doll.IsUseSlowMo = false;
			Go.killAllTweensWithTarget(_doll);
        });
		_forwardsButton.AddOnUpListener(() => 
        {
			_replayManager.IsEventsEnabled = true;

			_rewinding = false;
			Time.timeScale = _playing ? _speeds[_speedIndex] : 0;

			_doll.IsUseSlowMo = _speedIndex == _defaultSpeedIndex;
        });
		// The SpeedIndex setter clamps, so pressing at either end changes nothing.
		_speedDownButton.onClick.AddListener(() => 
        {
			SpeedIndex--;
        });
		_speedUpButton.onClick.AddListener(() => 
        {
			SpeedIndex++;
        });

		_saveButton.onClick.AddListener(SaveDialog);
		_shareButton.onClick.AddListener(() => 
        {
			// After the player confirms, time scale is set to 1 so Record's wait matches the
			// replay length.
			MessageBox.Show(SimpleLocalization.Models.Sl.GetValue("ReplayDialog"), new MessageBoxConfig().SetCancelButton(true).SetOnHideEndAction((ok, text) =>
            {
                if (ok)
                {
					Time.timeScale = 1;
					StartCoroutine(Record());
                }
            }));
        });

		// Unsubscribed in OnDestroy.
		Everyplay.ReadyForRecording += EveryplayOnReadyForRecording;

		// From the menu the save button is moved 300 units left.
		if (App.ReplayFromMenu)
			_saveButton.gameObject.transform.position += new Vector3(-300, 0);

		// animate panels
		App.TweenFromLeft(_showHideButton.transform, true);
		App.TweenFromBottom(_controls.transform, true);
		App.TweenFromTop(_slider.transform, true);
		App.TweenFromRight(_exitButton.transform, true);
		App.TweenFromRight(_scoreText.transform, true);
		App.TweenFromLeft(_shareButton.transform, true);
		App.TweenFromLeft(_saveButton.transform, true);

		// Assigning SpeedIndex here sets the speed label and the enabled state of the speed
		// buttons.
		SpeedIndex = _defaultSpeedIndex;
		_cameraFollow.SetPositionToTarget();
		_slider.maxValue = _replayManager.ReplayLength;
		_replayManager.Play();
		// Play loads the replay and SetPlaying(false) then holds it at time scale 0, so the scene
		// opens paused.
		SetPlaying(false);
	}

	private void Update()
	{
		// When the replay stops by itself, the UI switches to paused.
		if (!_replayManager.IsPlaying &&_playing)
			SetPlaying(false);

		_slider.value = _replayManager.ReplayTime;

        if (_recording)
        {
            // Any mouse press while recording aborts the capture, stops the Record coroutine and
            // restores the hidden UI.
            if (Input.GetMouseButton(0))
            {
				_recording = false;

				StopAllCoroutines();
				Everyplay.StopRecording();
                _showHideButton.gameObject.SetActive(true);
                _controls.gameObject.SetActive(true);
                _exitButton.gameObject.SetActive(true);
                _saveButton.gameObject.SetActive(true);
                _shareButton.gameObject.SetActive(true);
                _slider.gameObject.SetActive(true);

				SetPlaying(false);
            }
        }
	}

	private void OnDestroy()
	{
		// Clears the App replay state that Awake read.
		App.ReplayFromMenu = false;
		App.Replay = null;

		_showHideButton.onClick.RemoveAllListeners();
		_exitButton.onClick.RemoveAllListeners();
		_backwardsButton.RemoveAllListeners();
		_forwardsButton.RemoveAllListeners();
		_saveButton.onClick.RemoveAllListeners();
		_shareButton.onClick.RemoveAllListeners();

		Everyplay.ReadyForRecording -= EveryplayOnReadyForRecording;
	}

	#endregion

	#region Private methods

	private int SpeedIndex
	{
		get
		{
			return _speedIndex;
		}
		set
		{
			// E.g. 3 becomes 2 and -1 becomes 0; the buttons are disabled at the ends, and the
			// time scale changes only while playing.
			_speedIndex = Mathf.Clamp(value, 0, _speeds.Length - 1);

			_speedDownButton.interactable = _speedIndex > 0;
			_speedUpButton.interactable = _speedIndex < _speeds.Length - 1;

			if (_playing)
				Time.timeScale = _speeds[_speedIndex];

			_timescaleText.text = SimpleLocalization.Models.Sl.GetValue("ReplaySpeed") + _speeds[_speedIndex];
			_doll.IsUseSlowMo = _speedIndex == _defaultSpeedIndex;

			Go.killAllTweensWithTarget(_doll);
		}
	}

	/// <summary>
	/// Resuming after the replay has ended restarts it and clears leftover particles; reassigning
	/// SpeedIndex reapplies the time scale. Pausing sets the time scale to 0.
	/// </summary>
	private void SetPlaying(bool playing)
	{
		_playing = playing;
        if (playing)
        {
            if (!_replayManager.IsPlaying)
            {
                _replayManager.Play();
                StopParticles();
            }

            SpeedIndex = _speedIndex;

            _playImage.SetActive(false);
            _pauseImage.SetActive(true);
        }
        else
        {
            Time.timeScale = 0;

            _playImage.SetActive(true);
            _pauseImage.SetActive(false);
        }
	}

	/// <summary>
	/// An empty or already used name shows an error whose closing reopens this dialog, so it
	/// repeats until the name is valid or the player cancels. On success the replay joins
	/// App.ReplaysData, the list is re-sorted and the save button is hidden.
	/// </summary>
	private void SaveDialog()
	{
		MessageBox.Show(SimpleLocalization.Models.Sl.GetValue("SaveReplayDialog"), new MessageBoxConfig().SetCancelButton(true).SetInputField(true).SetOnHideEndAction((ok, text) =>
        {
			if (!ok)
				return;

            if (string.IsNullOrEmpty(text))
            {
				MessageBox.Show(SimpleLocalization.Models.Sl.GetValue("ReplayEmptyDialog"), new MessageBoxConfig().SetOnHideEndAction((o, s) => SaveDialog()));
            }
			else if (ReplayManager.CheckReplayExist(text))
            {
				MessageBox.Show(string.Format(SimpleLocalization.Models.Sl.GetValue("ReplayExistsDialog"), text), new MessageBoxConfig().SetOnHideEndAction((o, s) => SaveDialog()));
            }
			else
            {
				if (ReplayManager.SaveReplay(text, App.Replay, App.ReplayData))
				{
					App.ReplaysData.Add(text, App.ReplayData);
					App.SortReplaysData();
					_saveButton.gameObject.SetActive(false);
				}
				else
					MessageBox.Show(SimpleLocalization.Models.Sl.GetValue("NotEnoughMemoryDialog"));
			}
		}));
	}

	/// <summary>
	/// Loops until StopAllCoroutines, keeping the time in 0..ReplayLength, and moves it only while
	/// the replay is playing.
	/// </summary>
	private IEnumerator Rewind(float speed)
	{
		while (true)
		{
			if (_replayManager.IsPlaying)
				_replayManager.ReplayTime = Mathf.Clamp(_replayManager.ReplayTime + speed * Time.deltaTime, 0, _replayManager.ReplayLength);

			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Clears particles and colours, hides the UI, restarts the replay, waits a frame before
	/// snapping the camera, then records for ReplayLength seconds of scaled time before showing
	/// Everyplay's sharing modal and restoring a paused UI.
	/// </summary>
	private IEnumerator Record()
	{
        StopParticles();
        _doll.ClearPartsColor();

        _showHideButton.gameObject.SetActive(false);
        _controls.gameObject.SetActive(false);
        _exitButton.gameObject.SetActive(false);
        _saveButton.gameObject.SetActive(false);
        _shareButton.gameObject.SetActive(false);
        _slider.gameObject.SetActive(false);

		_doll.IsUseSlowMo = true;

        _replayManager.Play(true);
		_recording = true;

        yield return new WaitForEndOfFrame();

		_cameraFollow.SetPositionToTarget();

		Everyplay.StartRecording();

		yield return new WaitForSeconds(_replayManager.ReplayLength);
		
		Everyplay.StopRecording();
		Everyplay.SetMetadata("Level", App.ReplayData.LevelName);
		Everyplay.SetMetadata("Score", App.ReplayData.Score);
		Everyplay.ShowSharingModal();
		_recording = false;

		_showHideButton.gameObject.SetActive(true);
        _controls.gameObject.SetActive(true);
        _exitButton.gameObject.SetActive(true);
        _saveButton.gameObject.SetActive(true);
        _shareButton.gameObject.SetActive(true);
        _slider.gameObject.SetActive(true);

		SetPlaying(false);
	}

	private void StopParticles()
	{
        for (int i = 0; i < _particles.Length; i++)
        {
            // Only non-looping systems, with their children, are cleared and stopped.
            if (!_particles[i].loop)
            {
				_particles[i].Clear(true);
				_particles[i].Stop(true);
            }
        }
	}

	private void EveryplayOnReadyForRecording(bool ready)
	{
		// Sharing is enabled only while Everyplay reports it is ready to record.
		_shareButton.interactable = ready;
	}

	#endregion
}
