using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using ReplaySystem;

public class Doll : BaseShopElement
{
	#region Bones' constants
	private const string Head = "head";
	private const string Spine1 = "spine1";
	private const string Spine2 = "spine2";
	private const string Spine3 = "spine3";
	private const string ArmLU = "armLU";
	private const string ArmLL = "armLL";
	private const string ArmRU = "armRU";
	private const string ArmRL = "armRL";
	private const string LegLU = "legLU";
	private const string LegLL = "legLL";
	private const string LegRU = "legRU";
	private const string LegRL = "legRL";
	private const string FootR = "footR";
	private const string FootL = "footL";
	#endregion

	public event Action MoveStart;
	public event Action MoveEnd;
	public event Action<DollPart, int> PartHit;
	public event Action BreakHolders;

	private readonly Dictionary<string, DollPart> _parts = new Dictionary<string, DollPart>();
	private readonly List<Joint> _holdersJoints = new List<Joint>();
	private float _startAirTime; // время начала полета
	private int _airCount; // количесвто прыжков/фликов в полете
	private float _rotation; // количество угла вращения
	private bool _sleep; // сон, если скорость куклы мала
	private bool _leftVehicle; // вышла ли кукла из машины или вышла
	private string _path; // путь к игровому объекту всроенный в систему записи и проигрования
	private float _screamPitch;

	[Space (10)] // отступ в инспекторе юнити
	public Transform ArrowStart; // точка начала стрелы
	public Transform ArrowEnd; // точка конца стрелы, она двигается со cтрелой, от точки начала к концу
	public int HoldersBreakForce = 100;
	public Transform[] Holders;
	public AudioSource ScreamSound;
	public float ScreamSoundMinPitch = 0.75f; // минимальный питч(тон) крика
	public float ScreamSoundMaxPitch = 1; // максимальный питч(тон) крика
	public RandomAudio OuchSound; // звук ойка
	public ParticleSystem TearBloodPrefab;
	[Space (10)]
	public string BloodParticlesName = "Blood"; // частицы крови для скрипта из набора, который проигрывают фиксированный набор погружаемых интерактивных частиц
	public float BloodStrenght = 1f; // количество крови в разбрызнутом облаке
	public Color DamageColor = new Color(0.5f, 0.2f, 0.2f); // цвет в который окрашиваются части тела куклы при сильном ударе
	[Space (10)]
	public int MinForce = 50; // мгимальное воздействие стрелы, то есть силы которой она вышибает куклу
	public int MaxForce = 600; // максимальное воздействие стрелы, то есть силы которой она вышибает куклу
	[Space (10)]
	public int MinDamage = 20; // минимальное количество урона которое необходимо причинить после которого кукла начнет кричать и ойкать
	public int DamageToBrake = 100; // количество урона которое необходимо причинить кукле чтобы она слома кость
	public float HitBlinkTime = 0.5f; // время пулсации красного свечения куклы после попадания
	public float HitFadeTime = 2; // время после которого удар исчезнет и не будет пульсировать красным
	public string[] BonesToSlowmo = { "Head", "Spine" }; // список кастей которые замедляют игру после попадания
	public int AirScore = 100; // колчиество очков за один полет без фликов
	public int FlipScore = 200; // количество очков за фликанье
	[Space (10)]
	public bool IsUseBehaviour = true; // нужно ли куклу переводить в определенные позы при различных ситуациях
	public bool IsUseSlowMo = true; // нужно ли куклу замедлять

	/// <summary>
	/// Initialize doll 
	/// </summary>
	private void Awake()
	{
		Name = name.Replace("(Clone)", string.Empty);
		name = "Doll"; // change the name of dell because in the doll spawner follows by name
		BrokenBones = new Dictionary<string, int>();
		TearedParts = new List<string>();

		FindParts(transform); // find all the bones and put up into a dictionary

		// all the parts are ready for the game
		foreach (var part in _parts.Values)
		{
			part.Init(this);
			part.Hit += PartOnHit;
			part.Tear += PartOnTear;
		}

		// transform to follow with the camera during the haos time
		TransformToFollow = _parts[Spine1].transform;
	}

	private void Start()
	{
		_path = ReplayManager.GetGameObjectPath(transform); // path to this game object in the replay system
	}

	private void Update()
	{
		// set doll's screams pitch according to the current time scale
		if (ScreamSound.pitch != Time.timeScale * _screamPitch)
			ScreamSound.pitch = Time.timeScale * _screamPitch;

		// if the holders are not destroyed, check it
		if (!IsSimulating || !IsHoldVehicle || CheckHolders())
			return;

		// set the holders flag as destroyed
		IsHoldVehicle = false;
		// notify that the holders are broken
		if (BreakHolders != null)
			BreakHolders();
	}

	/// <summary>
	/// Update doll logic
	/// </summary>
	private void FixedUpdate()
	{
		if (!IsSimulating)
			return;

		// if the velocity of main parts is low, the doll is a sleep
		if (_parts[Spine1].Rigidbody.velocity.magnitude < 3)
		{
			if (!_sleep)
			{ // callback onto the end of the moving
				_sleep = true;
				if (MoveEnd != null)
					MoveEnd();
			}
		}
		else
		{ // callback onto the start of the moving
			if (_sleep)
			{
				_sleep = false;
				if (MoveStart != null)
					MoveStart();
			}
		}

		var oldIsGrounded = IsGrounded;
		IsGrounded = _parts[Spine1].CheckForGrounded(); // check if this doll is on the ground

		// reset in air data if the doll left the ground
		if (oldIsGrounded && !IsGrounded)
		{
			_startAirTime = Time.time;
			_airCount = 0;
		}
		
		// jump score
		if (!IsGrounded && (Time.time - _startAirTime > 0.5f)) // если не на земле 0.5 секунды
		{
			_startAirTime = Time.time; // каждый 0.5 секунды
			var scoreName = "air";
			if (_airCount > 0)
				scoreName = scoreName + " x" + (_airCount + 1); // add multiple
			if (Game.Instanse != null)
				Game.Instanse.ScorePanel.AddScore(Mathf.RoundToInt(AirScore * (1 + _airCount)), ScoreType.Air, scoreName); // добавим очков
			_airCount++; // увеличивается флаг количества полетов в прыжках
            if (_airCount == UnityEngine.Random.Range(2, 4) && Behaviour == DollBehaviourType.Fly) // если прыжков было 2 или 3, то кукла кричит
                Scream(UnityEngine.Random.Range(ScreamSoundMinPitch, ScreamSoundMaxPitch));
		}
		
		// count total air time
		if (!IsGrounded)
		{
			TotalAirTime += Time.fixedDeltaTime;

			// calc goal value
			if (Game.Instanse != null && Game.Instanse.Goal != null && Game.Instanse.Goal.Type == GoalType.Air)
				App.UserData.GoalValue.Add(Time.fixedDeltaTime);
				
		}

		// calc rotation
		_rotation += _parts[Spine1].Rigidbody.angularVelocity.z;

		// flip score
		if (Mathf.Abs(_rotation) > 360 && !TearedParts.Contains(Spine3) && !TearedParts.Contains(Spine2)) // если 360 градусов и позвоночная кость не разбита
		{
			_rotation = 0; // нулевое значение вращения начинают считать после добавления очков и сбрасывания
			var scoreName = "flip";
			if (TotalFlipCount > 0)
				scoreName = scoreName + " x" + (TotalFlipCount + 1); // add multiple
			if (Game.Instanse != null)
				Game.Instanse.ScorePanel.AddScore(Mathf.RoundToInt(FlipScore * (1 + TotalFlipCount)), ScoreType.Flip, scoreName); // добавим очков
			TotalFlipCount++; // увеличивается количество фликов
			if (Game.Instanse != null && Game.Instanse.Goal != null && Game.Instanse.Goal.Type == GoalType.Flips)
				App.UserData.GoalValue.Add(1);
		}

		// count total meters
		TotalMeters += _parts[Spine1].Rigidbody.velocity.magnitude / 250;

		// check vehicle
		var nearVehicle = false;
		// пока кукла не вышла из машины проверим все коллайдеры на расстоянии 2.4 метров от спинной кости,  если один из коллайдеров принадлежит машине то кукла рядом с машиной
		if (!_leftVehicle)
		{
			Collider[] colliders = Physics.OverlapSphere(_parts[Spine1].transform.position, 2.4f);
			foreach (Collider col in colliders)
			{
				if (col.GetComponent<VehiclePart>() == null && (col.transform.parent == null || col.transform.parent.GetComponent<VehiclePart>() == null))
					continue;
				nearVehicle = true;
				break;
			}
		}
		if (!_leftVehicle && !nearVehicle) // если кукла вышла, то такого больше не произойдет
			_leftVehicle = true;

		// check behaviour
		if (BrokenBones.ContainsKey(Head) || TearedParts.Contains(Head) || TearedParts.Contains(Spine3) || TearedParts.Contains(Spine2)) // если кукла мертва
		{
			SetBehaviour(DollBehaviourType.Relax); // то включвить состояние Relax
		}
		else
		{
			if (nearVehicle && (IsHoldVehicle || _holdersJoints.Count == 0)) // если кукла рядом с машиной - менее 2.4 метров от спинной кости
			{
				SetBehaviour(DollBehaviourType.OnVehicle); // то включить состояние OnVehicle
			}
			else
			{
				bool isGroundNear = false;
				// проверим все коллайдеры из сферы радиусом 1.6 метров вокруг головы, смещенной по скорости спинной кости на 0.5 
				Collider[] colliders = Physics.OverlapSphere(_parts[Head].transform.position + _parts[Spine1].Rigidbody.velocity * 0.5f, 1.6f);
				foreach (Collider col in colliders)
				{
					if (col.GetComponent<Ground>() == null) // если один из коллайдеров не принадлежит к Ground
						continue;
					isGroundNear = true;
					break;
				}

				// последует проверка в зависимости от условий
				if (!isGroundNear && !IsGrounded) // если рядом нет Ground и кукла в воздухе
				{
					SetBehaviour(DollBehaviourType.Fly);
				}
				else if (_parts[Head].Rigidbody.velocity.magnitude > 3) // если скорость тела превышает 3 метра в сек
				{
					SetBehaviour(DollBehaviourType.Defence);
				}
				else // если все условия не подошли
				{
					SetBehaviour(DollBehaviourType.Relax);
				}
			}
		}

		// calc goal value
		if (Game.Instanse != null && Game.Instanse.Goal != null && Game.Instanse.Goal.Type == GoalType.Velocity)
		{
			if (_parts[Spine1].Rigidbody.velocity.magnitude * 2 > App.UserData.GoalValue.Value)
				App.UserData.GoalValue.Set(_parts[Spine1].Rigidbody.velocity.magnitude * 2);
		}
	}

	/// <summary>
	/// Debug
	/// </summary>
	private void OnDrawGizmos()
	{
		// draw gizmos
		if (Application.isPlaying)
		{
			// behaviour gizmos
			switch (Behaviour)
			{
				case DollBehaviourType.Relax:
					Gizmos.color = Color.white;
					break;
				case DollBehaviourType.Defence:
					Gizmos.color = Color.green;
					break;
				case DollBehaviourType.Fly:
					Gizmos.color = Color.blue;
					break;
				case DollBehaviourType.OnVehicle:
					Gizmos.color = Color.black;
					break;
			}
			Gizmos.DrawWireSphere(_parts[Head].transform.position + _parts[Spine1].rigidbody.velocity * 0.5f, 1.6f);
			if (!_leftVehicle)
			{
				Gizmos.color = Color.black;
				Gizmos.DrawWireSphere(_parts[Spine1].transform.position, 2.4f);
			}
		}
		
		Gizmos.color = Color.yellow;
		// draw holder centers
		if (Holders != null && Holders.Length > 0)
		{
			foreach (var holder in Holders)
			{
				if (holder != null)
					Gizmos.DrawWireSphere(holder.position, 0.15f);
			}
		}

		// draw arrow end
		if (ArrowEnd == null || !ArrowEnd.gameObject.activeSelf)
			return;

		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(ArrowEnd.position, 0.1f);
	}

	private void OnDestroy()
	{
		Go.killAllTweensWithTarget(this);
		foreach (var part in _parts.Values)
			part.Hit -= PartOnHit;
	}

	public float TimeScale
	{
		get { return Time.timeScale; }
		set { Time.timeScale = value; }
	}
	public string Name { get; private set; } // doll name without "Clone"
	public Dictionary<string, int> BrokenBones { get; private set; } // all the broken bones
	public List<string> TearedParts { get; private set; } // all the teared parts
	public int TotalBoneBreaksCount { get; private set; } // the broken bones' count for all time
	public int TotalFlipCount { get; private set; } // flips count
	public float TotalAirTime { get; private set; } // time in air according to all the jumps
	public float TotalMeters { get; private set; } // total meters that flew
	public bool IsGrounded { get; private set; }

	/// <summary>
	/// Current behaviour type
	/// </summary>
	public DollBehaviourType Behaviour { get; private set; }

	// is during moving
	public bool IsSimulating { get; private set; }

	// holding doll on vehicle now
	public bool IsHoldVehicle { get; private set; }

	/// <summary>
	/// Doll is alive
	/// </summary>
	public bool IsAlive { get { return !BrokenBones.ContainsKey(Head); } }

	/// <summary>
	/// Main tranform for camera follow
	/// </summary>
	public Transform TransformToFollow { get; private set; }

	/// <summary>
	/// Start doll simulation
	/// </summary>
	public void StartSimulate(float amount)
	{
		IsSimulating = true; // active doll moving

		// set holder joints
		foreach (var holder in Holders)
		{
			// find all one holder colliders near
			Collider[] colliders = Physics.OverlapSphere(holder.transform.position, 0.15f);
			Rigidbody body = null;
			foreach (Collider col in colliders)
			{
				if (col.GetComponent<DollPart>() != null)
					continue;
				body = col.attachedRigidbody;
				break;
			}
			if (body == null)
				continue;

			var joint = holder.parent.gameObject.AddComponent<FixedJoint>();
			joint.anchor = holder.localPosition;
			joint.connectedBody = body;
			joint.breakTorque = joint.breakForce = HoldersBreakForce;
			_holdersJoints.Add(joint);
			IsHoldVehicle = true; // the doll is still on the vehicle
		}

		// all the doll's parts start moving
		foreach (var dollPart in _parts.Values)
		{
			dollPart.rigidbody.isKinematic = !IsSimulating;
		}

		AddArrowForce(amount); // push the arrow
		_startAirTime = Time.time; // start the air time
	}

	/// <summary>
	/// Trying to eject doll
	/// </summary>
	public void Eject()
	{
		// do nothing if all the holders are already destroyed
		if (!CheckHolders())
			return;

		// remove holder joints
		foreach (var joint in _holdersJoints)
			Destroy(joint);
		// impulse the spine
		_parts[Spine1].Rigidbody.AddForce(new Vector3(1e4f, 5e4f));
	}

	/// <summary>
	/// Set doll pose
	/// </summary>
	public void SetPose(DollPose pose)
	{
		pose.Set(this);
	}

	/// <summary>
	/// Set doll behaviour type
	/// </summary>
	public void SetBehaviour(DollBehaviourType behaviour)
	{
		if (!IsUseBehaviour)
			return;
		if (Behaviour == behaviour) // if nothing changes, do no thing
			return;
		Behaviour = behaviour;

		foreach (var dollPart in _parts.Values)
			dollPart.ClearSpring();

		switch (behaviour)
		{
			case DollBehaviourType.Defence:
				_parts[ArmLU].SetSpring(new JointSpring { spring = 15, targetPosition = 25 });
				_parts[ArmLL].SetSpring(new JointSpring { spring = 10, targetPosition = 65 });
				_parts[ArmRU].SetSpring(new JointSpring { spring = 15, targetPosition = 35 });
				_parts[ArmRL].SetSpring(new JointSpring { spring = 10, targetPosition = 55 });
				_parts[LegLU].SetSpring(new JointSpring { spring = 20, targetPosition = 125 });
				_parts[LegLL].SetSpring(new JointSpring { spring = 20, targetPosition = -95 });
				_parts[LegRU].SetSpring(new JointSpring { spring = 20, targetPosition = 115 });
				_parts[LegRL].SetSpring(new JointSpring { spring = 20, targetPosition = -105 });
				_parts[FootL].SetSpring(new JointSpring { spring = 5, targetPosition = 5 });
				_parts[FootR].SetSpring(new JointSpring { spring = 5, targetPosition = -5 });
				_parts[Spine2].SetSpring(new JointSpring { spring = 30, targetPosition = -25 });
				_parts[Spine3].SetSpring(new JointSpring { spring = 30, targetPosition = -25 });
				_parts[Head].SetSpring(new JointSpring { spring = 20, targetPosition = -25 });
				break;
			case DollBehaviourType.Fly:
				_parts[ArmLU].SetSpring(new[]
				{
					new JointSpring { spring = 20, damper = 4, targetPosition = 90 },
				    new JointSpring { spring = 20, damper = 4, targetPosition = -30 },
				}, new[] { 0.5f, 0.5f });
				_parts[ArmLL].SetSpring(new[]
				{
					new JointSpring { spring = 20, damper = 4, targetPosition = 60 },
				    new JointSpring { spring = 20, damper = 4 },
				}, new[] { 0.5f, 0.5f });
				_parts[ArmRU].SetSpring(new[]
				{
				    new JointSpring { spring = 20, damper = 4, targetPosition = -30 },
					new JointSpring { spring = 20, damper = 4, targetPosition = 90 },
				}, new[] { 0.5f, 0.5f });
				_parts[ArmRL].SetSpring(new[]
				{
				    new JointSpring { spring = 20, damper = 4 },
					new JointSpring { spring = 20, damper = 4, targetPosition = 60 },
				}, new[] { 0.5f, 0.5f });
				_parts[LegLU].SetSpring(new[]
				{
				    new JointSpring { spring = 30, damper = 6, targetPosition = -25 },
					new JointSpring { spring = 30, damper = 6, targetPosition = 75 },	
				}, new[] { 0.5f, 0.5f });
				_parts[LegLL].SetSpring(new[]
				{
				    new JointSpring { spring = 30, damper = 6 },
					new JointSpring { spring = 30, damper = 6, targetPosition = -60 },
				}, new[] { 0.5f, 0.5f });
				_parts[LegRU].SetSpring(new[]
				{
				    new JointSpring { spring = 30, damper = 6, targetPosition = 75 },
					new JointSpring { spring = 30, damper = 6, targetPosition = -25 },
				}, new[] { 0.5f, 0.5f });
				_parts[LegRL].SetSpring(new[]
				{
				    new JointSpring { spring = 30, damper = 6, targetPosition = -60 },
					new JointSpring { spring = 30, damper = 6 },
				}, new[] { 0.5f, 0.5f });
				_parts[Spine2].SetSpring(new JointSpring { spring = 30, damper = 6, targetPosition = -10 });
				_parts[Spine3].SetSpring(new JointSpring { spring = 30, damper = 6, targetPosition = -10 });
				break;
			case DollBehaviourType.OnVehicle:
				_parts[ArmLU].SetSpring(Game.Instanse.Vehicle.DollPoseStrength * 10, 1);
				_parts[ArmLL].SetSpring(Game.Instanse.Vehicle.DollPoseStrength * 10, 1);
				_parts[ArmRU].SetSpring(Game.Instanse.Vehicle.DollPoseStrength * 10, 1);
				_parts[ArmRL].SetSpring(Game.Instanse.Vehicle.DollPoseStrength * 10, 1);
				_parts[LegLU].SetSpring(Game.Instanse.Vehicle.DollPoseStrength * 20, 2);
				_parts[LegLL].SetSpring(Game.Instanse.Vehicle.DollPoseStrength * 20, 2);
				_parts[LegRU].SetSpring(Game.Instanse.Vehicle.DollPoseStrength * 20, 2);
				_parts[LegRL].SetSpring(Game.Instanse.Vehicle.DollPoseStrength * 20, 2);
				_parts[FootL].SetSpring(Game.Instanse.Vehicle.DollPoseStrength * 20, 2);
				_parts[FootR].SetSpring(Game.Instanse.Vehicle.DollPoseStrength * 20, 2);
				_parts[Spine2].SetSpring(Game.Instanse.Vehicle.DollPoseStrength * 30, 3);
				_parts[Spine3].SetSpring(Game.Instanse.Vehicle.DollPoseStrength * 30, 3);
				_parts[Head].SetSpring(Game.Instanse.Vehicle.DollPoseStrength * 20, 2);
				break;
		}
	}

	/// <summary>
	/// Start slowmo effect
	/// </summary>
	public void SlowMo()
	{
		if (!IsUseSlowMo)
			return;

		// add slowmo event for replay system
		if (Game.Instanse != null && Game.Instanse.ReplayManager.IsRecording)
			Game.Instanse.ReplayManager.AddEvent(_path, "SlowMo", null);

		// do no thing if the slowmo settings turned off
		if (!App.UserData.SlowMo.Value)
			return;

		Go.killAllTweensWithTarget(this); // if the multipils slowmos happen at the same time
		TimeScale = 0.2f; // slow down time
		Go.to(this, 1, new GoTweenConfig().floatProp("TimeScale", 1).setDelay(0.2f).setEaseType(GoEaseType.ExpoOut)); // speed up time after a while
	}

	/// <summary>
	/// Start doll screaming
	/// </summary>
	public void Scream(float pitch = 1)
	{
		if (ScreamSound.isPlaying)
			return;

		_screamPitch = pitch; // scream pitch change it

		// play sound
		if (App.UserData.Sound.Value)
		{
			ScreamSound.Play();
		}

		// add event for replay system
		if (Game.Instanse != null && Game.Instanse.ReplayManager.IsRecording)
		{
			Game.Instanse.ReplayManager.AddEvent(_path, "Scream", pitch);
		}
	}

	/// <summary>
	/// Stop screaming doll
	/// </summary>
	public void StopScream()
	{
		// stop sound
		if (ScreamSound.isPlaying)
			ScreamSound.Stop();
	}

	/// <summary>
	/// Clear doll's parts color
	/// </summary>
	public void ClearPartsColor()
	{
		foreach (DollPart dollPart in _parts.Values)
			dollPart.ClearColorAndBoneVisibility();
	}
	#region Private methods

	/// <summary>
	/// The arrow is trying to push the doll into the flight
	/// </summary>
	private void AddArrowForce(float amount)
	{
		if (!IsSimulating || ArrowEnd == null || !ArrowEnd.gameObject.activeSelf) // if arrow was already used
			return;

		// find colliders around the arrow end
		Collider[] colliders = Physics.OverlapSphere(ArrowEnd.position, 0.1f);
		if (colliders.Length == 0) // if no colliders, do nothing
			return;

		float force = UnityEngine.Random.Range(0.9f, 1.1f) * Mathf.Lerp(MinForce, MaxForce, amount) / colliders.Length; // push force
		for (int i = 0; i < colliders.Length; i++)
		{
			// take only the doll part
			DollPart part = colliders[i].GetComponent<DollPart>();
			if (part == null) // skip if it is no doll part
				continue;
			var direction = ArrowEnd.position - ArrowStart.position;
			part.rigidbody.AddForceAtPosition(direction * force, ArrowEnd.position, ForceMode.Impulse); // push with the arrow direction
		}
		// hide the arrow end
		ArrowEnd.gameObject.SetActive(false);
	}

	/// <summary>
	/// Doll part hits
	/// </summary>
	private void PartOnHit(DollPart dollPart, int damageScore)
	{
		if (!IsSimulating) // if the doll is not moving
			return;

		float damage = damageScore / dollPart.DamageMultiplier; // damage to doll part - physical

		if (Game.Instanse != null)
			Game.Instanse.ScorePanel.AddScore(damageScore, ScoreType.Regular);

		// brake bone if strong hit
		if (damage > DamageToBrake && !TearedParts.Contains(dollPart.name))
		{
			TotalBoneBreaksCount++; // increase total bone breaks count

			// if the bone hit is crutial then slowmo
			if (!TearedParts.Contains(Head) && !TearedParts.Contains(Spine3) && !TearedParts.Contains(Spine2) && BonesToSlowmo.Contains(dollPart.Desc))
				SlowMo();

			// calc goal value
			if (Game.Instanse != null && Game.Instanse.Goal != null && Game.Instanse.Goal.Type == GoalType.Bones)
			{
				if (string.IsNullOrEmpty(Game.Instanse.Goal.Additional))
					App.UserData.GoalValue.Add(1);
				else if (dollPart.Desc == Game.Instanse.Goal.Additional)
					App.UserData.GoalValue.Add(1);
			}

			// add bone break
			if (!BrokenBones.ContainsKey(dollPart.name))
			{
				BrokenBones.Add(dollPart.name, 0);
				// if broke head delete all holder joints in order to fall off the vehicle
				if (dollPart.name == Head)
				{
					foreach (var joint in _holdersJoints)
						Destroy(joint);
				}
			}
			BrokenBones[dollPart.name]++;

			// bone break score
			if (Game.Instanse!= null)
				Game.Instanse.ScorePanel.AddScore(damageScore * (BrokenBones[dollPart.name] + 1), ScoreType.BoneBreak);
		}
		
		// play bouch sounds
		if (!ScreamSound.isPlaying && !BrokenBones.ContainsKey(Head) && damage > MinDamage && Behaviour != DollBehaviourType.Relax)
			if (UnityEngine.Random.Range(0, 2) == 1 && (dollPart.Desc == "Head" || dollPart.Desc == "Spine"))
				OuchSound.Play(Mathf.Clamp01(damage / (MinDamage * 1.5f)));

		if (PartHit != null)
			PartHit(dollPart, damageScore);
	}

	/// <summary>
	/// Doll part tears
	/// </summary>
	private void PartOnTear(DollPart dollPart)
	{
		TearedParts.Add(dollPart.name);

		// tear off score
		var score = dollPart.DamageMultiplier * 75 * (4 + TearedParts.Count);
		if (Game.Instanse != null)
			Game.Instanse.ScorePanel.AddScore((int)score, ScoreType.Dismembered);
	}

	/// <summary>
	/// Find parts in doll  
	/// </summary>
	private void FindParts(Transform parent)
	{
		for (int i = 0, childCount = parent.childCount; i < childCount; i++)
		{
			// take doll part and put up into its name dictionary
			DollPart part = parent.GetChild(i).GetComponent<DollPart>();
			if (part == null)
			{
				continue;
			}
			_parts.Add(part.name, part);
			FindParts(part.transform);
		}
	}

	/// <summary>
	/// Check if any holder joint still exists
	/// </summary>
	private bool CheckHolders()
	{
		foreach (var holder in _holdersJoints)
		{
			if (holder == null) // the holder was destroyed
			{
				continue;
			}
			return true; // the holder exists
		}
		return false; // all the holders were destroyed
	}
	#endregion
}
