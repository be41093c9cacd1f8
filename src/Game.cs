/*
 * Runs one gameplay scene in which a doll (optionally on a vehicle, with props placed in the
 * level) is launched with a charged power value, then waits for it to settle and shows the
 * results. Awake sets up global state and picks the current goal. Start spawns or finds the doll,
 * level, props and vehicle from the static selections, then wires every button and doll event. The
 * play button moves through three states: leaving props mode, starting the dismount, or resetting
 * by reloading the scene. Static fields carry the pose, props, vehicle and doll choices across
 * those reloads until Clear runs. When the doll stops moving, the EndCountDown coroutine finishes
 * the dismount: it updates goal progress and records, shows the end screen and stores replay data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

[RequireComponent(typeof(AudioSource))]
public class Game : MonoBehaviour
{
	#region Static

	/// <summary>
	/// Set in Awake, so it points at the most recently awoken Game.
	/// </summary>
	public static Game Instanse { get; private set; }

	#endregion

	#region Events

	/// <summary>
	/// Raised from the play button after the doll, level spawners and vehicle have all started
	/// simulating.
	/// </summary>
	public event Action StartDismount;

	#endregion

	#region Static Fields

	/// <summary>
	/// These statics outlive the scene, so a reset through Loading.Load("Game") keeps the chosen
	/// pose, props and vehicle. Clear wipes them before going to the menu.
	/// </summary>
	private static int _poseIndex;
	private static string[] _propNames;
	private static string _vehicleName;
	private static float _lastTime;
	/// <summary>
	/// Counts finished dismounts across scene loads. At 5 or more, Start offers the free-coins
	/// button if an ad is ready.
	/// </summary>
	private static int _dismountsToVideo;

	#endregion

	#region Fields

	private DollPose[] _poses;
	private bool _propsMode;
	private PropPlaceholder _propPlaceholder;
	/// <summary>
	/// Indexed in parallel with _propNames and Level.PropPlaceholders. A null slot means no prop
	/// there.
	/// </summary>
	private Prop[] _props;
	/// <summary>
	/// Set once the end countdown finishes, after which doll move events no longer restart or
	/// cancel it.
	/// </summary>
	private bool _completed;

	private AudioSource _audio;
	/// <summary>
	/// Not reset by Clear, so the chosen doll persists even after returning to the menu.
	/// </summary>
	private static string _dollName;

	[SerializeField, Space(10)]
	private CameraFollow _cameraFollow;
	[SerializeField]
	private ReplaySystem.ReplayManager _replayManager;
	[SerializeField, Space(10)]
	private ScorePanel _scorePanel;
	[SerializeField]
	private Text _tipText;
	[SerializeField]
	private MyButton _playButton;
	[SerializeField]
	private MyButton _ejectButton;
	[SerializeField]
	private PowerBar _powerBar;
	[SerializeField]
	private Button _prevButton;
	[SerializeField]
	private Button _nextButton;
	[SerializeField]
	private Button _charButton;
	[SerializeField]
	private Button _propsButton;
	[SerializeField]
	private Text _propsTitle;
	[SerializeField]
	private Button _vehicleButton;
	[SerializeField]
	private Button _freeCoinsButton;
	[SerializeField]
	private FreeCoinsWindow _freeCoinsWindow;
	[SerializeField]
	private Window _window;
	[SerializeField]
	private Text _endCountText;
	[SerializeField]
	private SpriteRenderer _white;
	[SerializeField]
	private EndScreen _endScreen;
	[SerializeField]
	private GoalPanel _goalPanel;
	[SerializeField]
	private DynamicText _coinsText;
	[SerializeField]
	private Button _pauseButton;
	[SerializeField]
	private Button _replayButton;
	[SerializeField]
	private Indicator _newVehiclesIndicator;
	[SerializeField]
	private Indicator _newPropsIndicator;
	[SerializeField]
	private Indicator _newCharsIndicator;


	[SerializeField, Space(10)]
	private AudioClip _fireworksSound;

	#endregion

	#region Properties

	public ReplaySystem.ReplayManager ReplayManager
	{
		get { return _replayManager; }
	}

	public Vehicle Vehicle { get; private set; }

	public ScorePanel ScorePanel
	{
		get { return _scorePanel; }
	}

	/// <summary>
	/// Reads the number currently shown by the coins text. Writing it updates both the display and
	/// the saved user coins, so spending through this property persists immediately.
	/// </summary>
	public int Coins
	{
		get { return _coinsText.Value; }
		set
		{
			_coinsText.Value = value;
			App.UserData.Coins.SetAndSave(value);
		}
	}

	public Goal Goal { get; private set; }

	public Doll Doll { get; private set; }

	public Level Level { get; private set; }

	#endregion

	#region Methods

	/// <summary>
	/// Resets only the pose, props and vehicle selections. The doll and the dismount counter are
	/// kept.
	/// </summary>
	public void Clear()
	{
		_poseIndex = 0;
		_propNames = null;
		_vehicleName = null;
	}

	[ContextMenu("Complete Goal")]
	public void CompleteGoal()
	{
		// Does nothing when every goal is done and Goal is null. The value is only set here, not
		// saved.
		if (Goal != null)
		{
			App.UserData.GoalValue.Set(9999999);
		}
	}

	#endregion

	#region UnityMethods

	private void Awake()
	{
		Instanse = this;

		_audio = GetComponent<AudioSource>();

		// Must run before any App.UserData or App.Goals access below.
		App.Init();

		// Millisecond gives a seed from 0 to 999 only.
		Random.seed = DateTime.Now.Millisecond;

		_poses = Resources.LoadAll<DollPose>("Poses/NoVehicle/");

		// When GoalIndex has passed the last goal, Goal is null and goal progress is skipped
		// everywhere.
		Goal = App.UserData.GoalIndex.Value < App.Goals.Count
			? App.Goals[App.UserData.GoalIndex.Value]
			: null;

		// Clears a zero or slowed time scale left over from a previous scene.
		Time.timeScale = 1;

		MusicManager.Init();
		MusicManager.StopMusic(false);

		if (string.IsNullOrEmpty(_dollName))
		{
			_dollName = App.DollNames[0];
		}
	}

	private void Start()
	{
		_endCountText.gameObject.SetActive(false);
		_white.gameObject.SetActive(false);
		_endScreen.gameObject.SetActive(false);
		_replayButton.gameObject.SetActive(false);
		_freeCoinsButton.gameObject.SetActive(false);

		// A doll already placed in the scene wins. Otherwise the prefab named by the static
		// _dollName is loaded.
		Doll = FindObjectOfType<Doll>() ?? Instantiate(Resources.Load<Doll>("Dolls/" + _dollName));
		Doll.transform.SetParent(transform);
		_cameraFollow.Target = Doll.TransformToFollow;

		Level = FindObjectOfType<Level>() ?? Instantiate(Resources.Load<Level>("Levels/" + App.CurrentLevelName));
		Level.transform.parent = transform;

		Level.SetPropPlaceholdersVisibility(false);

		// _props is an instance field and is always rebuilt. _propNames is static and kept from an
		// earlier run, so previously placed props are re-created below.
		if (_propNames == null)
		{
			_propNames = new string[Level.PropPlaceholders.Length];
		}
		if (_props == null)
		{
			_props = new Prop[Level.PropPlaceholders.Length];
		}

		for (int i = 0; i < _propNames.Length; i++)
		{
			if (string.IsNullOrEmpty(_propNames[i]))
			{
				continue;
			}
			_props[i] = Instantiate(Resources.Load<Prop>("Props/" + _propNames[i]));
			_props[i].transform.position = Level.PropPlaceholders[i].transform.position;
			_props[i].transform.parent = transform;
			_props[i].name = "prop" + i;
		}

		// A level with no placeholders hides the props button by disabling it and moving it 500
		// units down.
		if (_props.Length == 0)
		{
			_propsButton.interactable = false;
			_propsButton.transform.position += Vector3.down * 500;
		}

		if (!string.IsNullOrEmpty(_vehicleName))
		{
			Vehicle = Instantiate(Resources.Load<Vehicle>("Vehicles/" + _vehicleName));
			Vehicle.transform.parent = transform;
		}

		_playButton.Text = SimpleLocalization.Models.Sl.GetValue("START");
		_ejectButton.gameObject.SetActive(false);
		// Three branches: in props mode it returns to pose editing; while idle it starts the
		// dismount; while simulating it reloads the scene as a reset.
		_playButton.AddOnClickListener(() =>
		{
			if (_propsMode)
			{
				_propsMode = false;

				Level.SetPropPlaceholdersVisibility(false);

				_cameraFollow.IsFollowTarget = true;

				App.TweenFromBottom(_prevButton.transform, false);
				App.TweenFromBottom(_nextButton.transform, false);
				App.TweenFromBottom(_charButton.transform, false);
				App.TweenFromBottom(_propsButton.transform, false);
				App.TweenFromBottom(_vehicleButton.transform, false);
				App.TweenToBottom(_propsTitle.transform);

				_playButton.Text = SimpleLocalization.Models.Sl.GetValue("START");
				return;
			}

			// Stopping the power bar tween first freezes _powerBar.Value, which is the launch
			// strength passed to the doll and the vehicle.
			if (!Doll.IsSimulating)
			{
				Go.killAllTweensWithTarget(_powerBar);
				_replayManager.StartRecord();

				if (!App.IsNullOrDisabled(Vehicle))
				{
					// Subscribed before StartSimulate so the vehicle receives holder break force
					// from the start of the run.
					Doll.HoldersBreakForce += Vehicle.AddDollHoldersBreakForce;
				}
				Doll.StartSimulate(_powerBar.Value);
				if (Doll.IsHoldVehicle)
				{
					App.TweenFromLeft(_ejectButton.transform, false);
				}
				Level.Spawn();
				if (!App.IsNullOrDisabled(Vehicle))
				{
					Vehicle.StartSimulate(_powerBar.Value);
				}

				if (StartDismount != null)
				{
					StartDismount();
				}

				_playButton.Text = SimpleLocalization.Models.Sl.GetValue("RESET");

				App.TweenToBottom(_prevButton.transform);
				App.TweenToBottom(_nextButton.transform);
				App.TweenToBottom(_charButton.transform);
				App.TweenToBottom(_propsButton.transform);
				App.TweenToBottom(_vehicleButton.transform);

				if (_freeCoinsButton.gameObject.activeSelf)
				{
					App.TweenToLeft(_freeCoinsButton.transform);
				}

				if (Analytics.GA != null)
				{
					Analytics.GA.LogEvent("StartDismount", "关卡", App.CurrentLevelName, 0);
					Analytics.GA.LogEvent("StartDismount", "载具", _vehicleName, 0);
				}

				// Unless the persistent data path contains all three fixed substrings, the app
				// quits right after the dismount starts.
				if (Application.persistentDataPath.Contains("RalsaNor") && Application.persistentDataPath.Contains("Stickman") && Application.persistentDataPath.Contains("Dismount"))
				{
					return;
				}

				Application.Quit();
				return;
			}

			// Kills the running button tweens before reloading the scene.
			Go.killAllTweensWithTarget(_prevButton.transform);
			Go.killAllTweensWithTarget(_nextButton.transform);
			Go.killAllTweensWithTarget(_charButton.transform);
			Go.killAllTweensWithTarget(_vehicleButton.transform);
			Go.killAllTweensWithTarget(_propsButton.transform);

			Time.timeScale = 1;
			Loading.Load("Game");
		});

		// Pressing the button animates the power value from its current level to 1 over 0.5 s,
		// with infinite ping-pong looping, so it keeps oscillating until the button is released or
		// the pointer leaves.
		_playButton.AddOnDownListener(() =>
		{
			if (_propsMode || Doll.IsSimulating)
			{
				return;
			}
			Go.to(_powerBar, 0.5f, new GoTweenConfig().floatProp("Value", 1).setEaseType(GoEaseType.QuadIn).setIterations(-1, GoLoopType.PingPong));
			HideTip();
		});

		_playButton.AddOnEnterListener(() =>
		{
			// Re-entering with the mouse still held restarts charging, but only if no power tween
			// is already running.
			if (_propsMode || !Input.GetMouseButton(0) || Doll.IsSimulating || Go.tweensWithTarget(_powerBar, false).Count > 0)
			{
				return;
			}
			Go.to(_powerBar, 0.5f, new GoTweenConfig().floatProp("Value", 1).setEaseType(GoEaseType.QuadIn).setIterations(-1, GoLoopType.PingPong));
			HideTip();
		});

		// Leaving the button cancels the charge and zeroes power, so a release outside it starts
		// with no stored power.
		_playButton.AddOnExitListener(() =>
		{
			if (_propsMode || Doll.IsSimulating)
			{
				return;
			}
			Go.killAllTweensWithTarget(_powerBar);
			_powerBar.Value = 0;
		});

		_ejectButton.AddOnDownListener(() => Doll.Eject());

		_prevButton.onClick.AddListener(PrevPose);
		_nextButton.onClick.AddListener(NextPose);
		_propsButton.onClick.AddListener(() =>
		{
			if (_propsMode || Doll.IsSimulating)
			{
				return;
			}

			_propsMode = true;
			// Play stays disabled until the camera finishes moving to the props view, 0.75 s
			// later.
			_playButton.IsEnabled = false;

			Level.SetPropPlaceholdersVisibility(true);

			_cameraFollow.IsFollowTarget = false;
			Go.to(_cameraFollow.transform, 0.75f, new GoTweenConfig().position(new Vector3(Level.CameraPropsPosition.x, Level.CameraPropsPosition.y, _cameraFollow.transform.position.z)).setEaseType(GoEaseType.ExpoOut).onComplete(
				tween =>
				{
					_playButton.IsEnabled = true;
				}));
			Go.to(_cameraFollow, 0.75f, new GoTweenConfig().floatProp("OrthoSize", Level.CameraPropsOrtho).setEaseType(GoEaseType.ExpoOut));

			App.TweenToBottom(_prevButton.transform);
			App.TweenToBottom(_nextButton.transform);
			App.TweenToBottom(_charButton.transform);
			App.TweenToBottom(_propsButton.transform);
			App.TweenToBottom(_vehicleButton.transform);
			App.TweenFromBottom(_propsTitle.transform, false);

			_playButton.Text = SimpleLocalization.Models.Sl.GetValue("DONE");

			HideTip();

		});
		_vehicleButton.onClick.AddListener(() =>
		{
			if (!Doll.IsSimulating)
			{
				_window.Show(WindowType.Vehicles, _vehicleButton.transform.position);
			}
		});
		_charButton.onClick.AddListener(() =>
		{
			if (!Doll.IsSimulating)
			{
				_window.Show(WindowType.Doll, _charButton.transform.position);
			}
		});
		_freeCoinsButton.onClick.AddListener(() =>
		{
			if (Doll.IsSimulating)
			{
				return;
			}
			// The callback runs after the free-coins window finishes. It restarts the 5-dismount
			// count and refreshes the availability indicators.
			_freeCoinsWindow.Show(() =>
			{
				_dismountsToVideo = 0;

				App.TweenToLeft(_freeCoinsButton.transform);

				_newVehiclesIndicator.Value = App.GetAvailableVehiclesCount();
				_newPropsIndicator.Value = App.GetAvailablePropsCount();
				_newCharsIndicator.Value = App.GetAvailableDollsCount();
			});
		});

		Level.PropPlaceholderClick += OnPropPlaceholderClick;
		_window.ElementClick += WindowOnElementClick;

		_pauseButton.onClick.AddListener(() =>
		{
			// Pausing is allowed only at normal speed 1 or slow-mo 0.2. Any other scale, such as 0
			// while already paused, is ignored, and both dialog choices restore the saved scale.
			if (Doll.TimeScale != 1 && Doll.TimeScale != 0.2f)
			{
				return;
			}
			float timeScale = Doll.TimeScale;
			Doll.TimeScale = 0;

			MessageBox.Show(SimpleLocalization.Models.Sl.GetValue("PauseDialog"), new MessageBoxConfig().SetCancelButton(true).SetCancelButtonText(SimpleLocalization.Models.Sl.GetValue("ToMenu")).SetOkButtonText(SimpleLocalization.Models.Sl.GetValue("Resume")).
				SetOkAction((s) =>
				{
					Doll.TimeScale = timeScale;
				}).SetCancelAction((s) =>
				{
					Doll.TimeScale = timeScale;
					Clear();
					Loading.Load("Menu");
				}));
		});

		_replayButton.onClick.AddListener(() =>
		{
			Loading.Load("Replay");
		});

		Doll.MoveStart += DollOnMoveStart;
		Doll.MoveEnd += DollOnMoveEnd;
		Doll.BreakHolders += DollOnBreakHolders;

		// NextPose increments first, so decrementing here reapplies the stored pose index,
		// wrapping to 0 if it is out of range.
		_poseIndex--;
		NextPose();

		ScorePanel.ClearScore();
		ScorePanel.SetBestScore(App.UserData.GetLevelRecord(Level.Name));

		_window.Init(20);

		App.TweenFromRight(_playButton.transform, true);
		App.TweenFromBottom(_prevButton.transform, true);
		App.TweenFromBottom(_nextButton.transform, true);
		App.TweenFromBottom(_charButton.transform, true);
		App.TweenFromBottom(_propsButton.transform, true);
		App.TweenFromBottom(_vehicleButton.transform, true);
		App.TweenFromRight(_scorePanel.transform, true);
		App.TweenFromLeft(_coinsText.transform, true);
		App.TweenFromLeft(_pauseButton.transform, true);

		ShowTip();

		_coinsText.Clear(App.UserData.Coins.Value);

		_newVehiclesIndicator.Value = App.GetAvailableVehiclesCount();
		_newPropsIndicator.Value = App.GetAvailablePropsCount();
		_newCharsIndicator.Value = App.GetAvailableDollsCount();

		_goalPanel.ShowAndHide(Loading.FadeTime, 2f, Goal);

		// The button appears only after 5 dismounts and when Unity Ads reports an ad ready.
		if (_dismountsToVideo >= 5 && Advertisement.IsReady())
		{
			App.TweenFromLeft(_freeCoinsButton.transform, true);
		}
	}

	private void OnDestroy()
	{
		// Discards goal progress that was not saved, such as the value set by CompleteGoal.
		App.UserData.GoalValue.Revert();

		_playButton.RemoveAllListeners();
		_ejectButton.RemoveAllListeners();
		_prevButton.onClick.RemoveAllListeners();
		_nextButton.onClick.RemoveAllListeners();
		_vehicleButton.onClick.RemoveAllListeners();
		_charButton.onClick.RemoveAllListeners();
		_freeCoinsButton.onClick.RemoveAllListeners();
		Level.PropPlaceholderClick -= OnPropPlaceholderClick;
		_window.ElementClick -= WindowOnElementClick;
		_pauseButton.onClick.RemoveAllListeners();
		_replayButton.onClick.RemoveAllListeners();
		Doll.MoveStart -= DollOnMoveStart;
		Doll.MoveEnd -= DollOnMoveEnd;
		Doll.BreakHolders -= DollOnBreakHolders;

		// Adds whole seconds since the previous Game was destroyed. On the first run _lastTime is
		// 0, so the full time since startup is counted.
		App.UserData.PlayedTime.Add((int)(Time.realtimeSinceStartup - _lastTime));
		App.UserData.PlayedTime.Save();

		_lastTime = Time.realtimeSinceStartup;
	}

	#endregion

	#region Methods

	private void ShowTip()
	{
		// Starts the tip fully transparent, then fades it back to its original color after the
		// loading fade. The tween is time-scale independent, so it still runs while paused.
		Color color = _tipText.color;
		_tipText.color = new Color(color.r, color.g, color.b, 0);
		Go.to(_tipText, 0.5f, new GoTweenConfig().colorProp("color", color).setDelay(Loading.FadeTime).setEaseType(GoEaseType.Linear).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
	}

	private void HideTip()
	{
		// Stops a pending ShowTip fade so the two tweens do not fight over the color.
		Go.killAllTweensWithTarget(_tipText);
		Color color = new Color(_tipText.color.r, _tipText.color.g, _tipText.color.b, 0);
		Go.to(_tipText, 0.25f, new GoTweenConfig().colorProp("color", color).setEaseType(GoEaseType.Linear).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate).onComplete(
			tween =>
			{
				_tipText.gameObject.SetActive(false);
			}));
	}

	private void PrevPose()
	{
		if (Doll.IsSimulating)
		{
			return;
		}

		// A vehicle that is not null and not disabled supplies its own pose list. Otherwise the
		// no-vehicle poses loaded in Awake are used.
		DollPose[] poses = App.IsNullOrDisabled(Vehicle) ? _poses : Vehicle.Poses;

		// Wraps backward. With 4 poses, index 0 becomes 3.
		_poseIndex--;
		if (_poseIndex < 0)
		{
			_poseIndex = poses.Length - 1;
		}

		Doll.SetPose(poses[_poseIndex]);
	}

	private void NextPose()
	{
		if (Doll.IsSimulating)
		{
			return;
		}

		DollPose[] poses = App.IsNullOrDisabled(Vehicle) ? _poses : Vehicle.Poses;

		// Wraps forward. With 4 poses, index 3 becomes 4, which exceeds 3, so it resets to 0.
		_poseIndex++;
		if (_poseIndex > poses.Length - 1)
		{
			_poseIndex = 0;
		}

		Doll.SetPose(poses[_poseIndex]);
	}

	private void OnPropPlaceholderClick(PropPlaceholder propPlaceholder)
	{
		// Ignores placeholder clicks while any window is open, so _propPlaceholder cannot change
		// under an open props window.
		if (_window.IsVisible)
		{
			return;
		}

		_propPlaceholder = propPlaceholder;

		// The window is anchored at the placeholder's screen position, converted from world space
		// by the follow camera.
		_window.Show(WindowType.Props, _cameraFollow.Camera.WorldToScreenPoint(propPlaceholder.transform.position));
	}

	private void WindowOnElementClick(WindowType windowType, ScrollElement scrollElement)
	{
		// A locked item is ignored when coins are short. Otherwise the purchase needs
		// confirmation; OK spends the price through Coins, which saves it, marks the item bought,
		// refreshes the indicators and then selects it.
		if (scrollElement.IsLocked)
		{
			if (Coins < scrollElement.Price)
			{
				return;
			}

			MessageBox.Show(string.Format(SimpleLocalization.Models.Sl.GetValue("BuyDialog"), scrollElement.Text), new MessageBoxConfig().SetOkAction((s) =>
			{
				Coins -= scrollElement.Price;
				scrollElement.IsLocked = false;
				App.UserData.SetAndSaveItemBuyStatus(scrollElement.Name, true);

				_newPropsIndicator.Value = App.GetAvailablePropsCount();
				_newVehiclesIndicator.Value = App.GetAvailableVehiclesCount();
				_newCharsIndicator.Value = App.GetAvailableDollsCount();

				SelectWindowElement(windowType, scrollElement);
			}).SetCancelButton(true));
			return;
		}

		SelectWindowElement(windowType, scrollElement);
	}

	/// <summary>
	/// Rebuilds only when the chosen name differs from the current one. The window is hidden in
	/// every case, including reselecting the same item.
	/// </summary>
	private void SelectWindowElement(WindowType windowType, ScrollElement scrollElement)
	{
		switch (windowType)
		{
			case WindowType.Props:
			{
				// Uses the placeholder stored by OnPropPlaceholderClick, which is why props
				// selection only comes through that path.
				if (_propNames[_propPlaceholder.Index] != scrollElement.Name)
				{
					if (_props[_propPlaceholder.Index] != null)
					{
						Destroy(_props[_propPlaceholder.Index].gameObject);
					}
					_propNames[_propPlaceholder.Index] = scrollElement.Name;
					_props[_propPlaceholder.Index] = Instantiate(Resources.Load<Prop>("Props/" + _propNames[_propPlaceholder.Index]));
					_props[_propPlaceholder.Index].transform.position = Level.PropPlaceholders[_propPlaceholder.Index].transform.position;
					_props[_propPlaceholder.Index].transform.parent = transform;
					_props[_propPlaceholder.Index].name = "prop" + _propPlaceholder.Index;
				}
				break;
			}
			case WindowType.Vehicles:
			{
				if (_vehicleName != scrollElement.Name)
				{
					if (Vehicle != null)
					{
						Destroy(Vehicle.gameObject);
					}

					_vehicleName = scrollElement.Name;

					// The element named "None" clears the vehicle, storing an empty name so Start
					// spawns nothing after a reset.
					if (_vehicleName == "None")
					{
						_vehicleName = String.Empty;
						Vehicle = null;
					}
					else
					{
						Vehicle = Instantiate(Resources.Load<Vehicle>("Vehicles/" + _vehicleName));
						Vehicle.transform.parent = transform;
					}

					// A different vehicle means a different pose list. Setting -1 makes NextPose
					// select pose 0 of the new list.
					_poseIndex = -1;
					NextPose();
				}
				break;
			}
			case WindowType.Doll:
			{
				if (_dollName != scrollElement.Name)
				{
					// Handlers are detached before destroying the old doll and reattached to the
					// new one, so each doll is subscribed only once.
					Doll.MoveStart -= DollOnMoveStart;
					Doll.MoveEnd -= DollOnMoveEnd;
					Doll.BreakHolders -= DollOnBreakHolders;
					Destroy(Doll.gameObject);

					_dollName = scrollElement.Name;
					Doll = Instantiate(Resources.Load<Doll>("Dolls/" + _dollName));

					Doll.transform.SetParent(transform);
					_cameraFollow.Target = Doll.TransformToFollow;

					// Reapplies the current pose index to the new doll.
					_poseIndex--;
					NextPose();

					Doll.MoveStart += DollOnMoveStart;
					Doll.MoveEnd += DollOnMoveEnd;
					Doll.BreakHolders += DollOnBreakHolders;
				}
				break;
			}
		}

		_window.Hide();
	}

	private void DollOnMoveStart()
	{
		if (_completed)
		{
			return;
		}

		// Any movement cancels the running countdown and hides its number, so the dismount
		// completes only after the doll stays still for the full count.
		StopAllCoroutines();
		if (_endCountText.gameObject.activeSelf)
		{
			_endCountText.gameObject.SetActive(false);
		}
	}

	private void DollOnMoveEnd()
	{
		if (_completed)
		{
			return;
		}

		StartCoroutine(EndCountDown());
	}

	private void DollOnBreakHolders()
	{
		App.TweenToLeft(_ejectButton.transform);
	}

	/// <summary>
	/// With the default of 3, it shows 3, 2 and 1, each 0.75 s apart. The doll must therefore stay
	/// still 2.25 s before the run is finalized.
	/// </summary>
	private IEnumerator EndCountDown(int amount = 3)
	{
		for (int i = 0; i < amount; i++)
		{
			yield return new WaitForSeconds(0.75f);
			_endCountText.text = (amount - i).ToString();
			Go.from(_endCountText.transform, 0.35f, new GoTweenConfig().scale(0f).setEaseType(GoEaseType.BackOut));
			if (!_endCountText.gameObject.activeSelf)
			{
				_endCountText.gameObject.SetActive(true);
			}
		}

		_completed = true;
		_scorePanel.IsDisabled = true;
		Doll.IsUseSlowMo = false;

		_dismountsToVideo++;

		if (Goal != null && Goal.Type == GoalType.Meters)
		{
			// Meters goals accumulate distance. ScoreAlive goals add the score only when the doll
			// survived.
			App.UserData.GoalValue.Add(Doll.TotalMeters);
		}

		if (Goal != null && Goal.Type == GoalType.ScoreAlive && Doll.IsAlive)
		{
			App.UserData.GoalValue.Add(ScorePanel.Score);
		}

		yield return new WaitForSeconds(0.75f);

		// Shrinks the font for the longer result message. For example, size 100 becomes 45.
		_endCountText.fontSize = Mathf.RoundToInt(_endCountText.fontSize * 0.45f);
		_endCountText.transform.localScale = Vector3.zero;

		// The record is read before saving, so BestScore is compared with the stored value from
		// earlier runs.
		int oldRecord = App.UserData.GetLevelRecord(Level.Name);

		if (ScorePanel.BestScore > oldRecord)
		{
			_endCountText.text = SimpleLocalization.Models.Sl.GetValue("LEVEL RECORD");
			App.UserData.SetAndSaveLevelRecord(Level.Name, ScorePanel.BestScore);
			StartCoroutine(FireWorks());
		}
		else
		{
			_endCountText.text = SimpleLocalization.Models.Sl.GetValue("DISMOUNT COMPLETED");
		}

		Go.to(_endCountText.transform, 0.5f, new GoTweenConfig().localPosition(_endCountText.transform.localPosition + new Vector3(0, 150, 0)).scale(1f).setEaseType(GoEaseType.BackOut));

		_white.gameObject.SetActive(true);
		Go.from(_white, 0.5f, new GoTweenConfig().colorProp("color", new Color(_white.color.r, _white.color.g, _white.color.b, 0)).setEaseType(GoEaseType.Linear));

		Go.to(_playButton.transform, 0.5f, new GoTweenConfig().position(_playButton.transform.position + new Vector3(500, 0, 0)).setEaseType(GoEaseType.BackOut).onComplete(tween =>
		{
			_playButton.gameObject.SetActive(false);
		}));
		
		Go.to(_powerBar.transform, 0.5f, new GoTweenConfig().position(_powerBar.transform.position + new Vector3(500, 0, 0)).setEaseType(GoEaseType.BackOut).onComplete(tween =>
		{
			_powerBar.gameObject.SetActive(false);
		}));

		// A completed goal advances GoalIndex and saves it. newGoal stays null once the last goal
		// is passed.
		bool goalCompleted = Goal != null && Goal.CheckForComplete();

		Goal newGoal = null;

		if (goalCompleted)
		{
			App.UserData.GoalIndex.SetAndSave(App.UserData.GoalIndex.Value + 1);
			newGoal = App.UserData.GoalIndex.Value < App.Goals.Count
			? App.Goals[App.UserData.GoalIndex.Value]
			: null;
			if (Analytics.GA != null)
			{
				Analytics.GA.LogEvent("Other", "GoalCompleted", App.UserData.GoalIndex.Value.ToString(), 0);
			}
		}

		_endScreen.Show(Doll, Vehicle, _scorePanel.Scores, Goal, goalCompleted, newGoal);

		App.TweenToLeft(_pauseButton.transform);
		if (_ejectButton.gameObject.activeSelf)
		{
			App.TweenToLeft(_ejectButton.transform);
		}

		// Progress resets after completion, when no goal exists, or for one-dismount goals.
		// Otherwise it carries over to the next dismount. It is saved either way.
		if (goalCompleted || Goal == null || Goal.InOneDismount)
		{
			App.UserData.GoalValue.Set(0f);
		}
		App.UserData.GoalValue.Save();

		App.Replay = _replayManager.StopRecord();
		
		// Captures every selection plus the score so the Replay scene can rebuild this dismount.
		DismountData dismountData = new DismountData(Doll.Name, Level.Name, _poseIndex, _vehicleName, _propNames, _scorePanel.Score);
		// Spawn ids are only recorded for levels that have spawners.
		if (Level.Spawners.Length > 0)
		{
			dismountData.SpawnedIds = global::Level.SpawnIds;
		}
		App.ReplayData = dismountData;

		// The replay button slides in after a random 0.5 to 1 s delay.
		yield return new WaitForSeconds(Random.Range(0.5f, 1f));

		App.TweenFromRight(_replayButton.transform, false);
	}

	/// <summary>
	/// Loops until the coroutines are stopped or the object is destroyed. Nothing ends it after the
	/// record is shown.
	/// </summary>
	private IEnumerator FireWorks()
	{
		ParticleElement particles = ParticlesManager.Get("FireWorks");
		if (particles == null)
		{
			yield break;
		}

		while (true)
		{
			// The same x in -1 to 1 sets both the horizontal offset, up to 10 units, and the
			// stereo pan, so the sound matches the burst's side.
			float x = Random.Range(-1f, 1f);
			Vector3 pos = _cameraFollow.transform.position + new Vector3(x * 10, Random.Range(-7f, 7f), 20);
			// Stronger bursts sound lower. A strength of 0.5 gives pitch 1, and 1.0 gives 0.625.
			float strength = Random.Range(0.5f, 1f);
			// The integer Random.Range excludes its maximum, so each burst emits 1 to 3 times.
			int count = Random.Range(1, 4);

			if (App.UserData.Sound.Value)
			{
				_audio.pan = x;
				_audio.pitch = 1 - (strength - 0.5f) * 0.75f;
				_audio.PlayOneShot(_fireworksSound, strength);
			}

			for (int i = 0; i < count; i++)
			{
				particles.Emit(pos, 0, strength + Random.Range(-0.25f, 0.25f));
			}

			yield return new WaitForSeconds(Random.Range(0.5f, 1.5f));
		}
	}

	#endregion
}
