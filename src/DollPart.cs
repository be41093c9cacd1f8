/*
 * Body part of a doll. Collisions become damage that plays hit and bone sounds, flashes the
 * sprite, emits blood, records replay events and raises Hit. ShowDamage, ShowBone and ShowTear let
 * a replay repeat these effects without the damage logic. When its hinge joint is gone,
 * FixedUpdate plays the tear blood once and raises Tear. Init must set Doll before Start runs. The
 * SetSpring overloads drive the hinge spring, and ClearSpring restores the spring from the
 * inspector.
 */
using System;
using System.Collections;
using UnityEngine;
 
[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(SpriteRenderer))]
public class DollPart : GroundDedector
{
	#region Events
 
	/// <summary>
	/// Raised at the end of Damage with the damage after the multiplier, and only when raw damage
	/// reaches Doll.MinDamage.
	/// </summary>
	public event Action<DollPart, int> Hit;
 
	/// <summary>
	/// Raised at most once, after the joint has gone and only when Doll.TearBloodPrefab is set.
	/// </summary>
	public event Action<DollPart> Tear;
 
	#endregion
 
	#region Fields
 
	[SerializeField] 
	private string _desc;
 
	/// <summary>
	/// Original sprite color that every hit flash fades back to.
	/// </summary>
	private Color _color;
	private SpriteRenderer _spriteRenderer;
	
	[SerializeField] 
	private SpriteRenderer _bone;
	private Color _boneColor;
 
	private HingeJoint _joint;
	/// <summary>
	/// Inspector spring state captured in Awake, so ClearSpring can restore it.
	/// </summary>
	private bool _useSpring;
	private JointSpring _spring;
 
	[Space(10)]
	[SerializeField] 
	private RandomAudio _bodyHit;
    [SerializeField] 
    private RandomAudio _boneBreak;
 
    private string _path;
    private ParticleSystem _tearBlood;
    private ParticleSystem _parentTearBlood;
    /// <summary>
    /// Makes sure the tear is handled only once.
    /// </summary>
    private bool _teared;
 
	[SerializeField]
	private float _damageMultiplier = 1;
 
	private float _avTime;
 
	#endregion
 
	#region Properties
 
	public Doll Doll { get; private set; }
 
	public float DamageMultiplier
	{
		get { return _damageMultiplier; }
	}
 
	public string Desc
	{
		get { return _desc; }
	}
 
	#endregion
 
	#region Methods
 
	protected override void Awake()
	{
		base.Awake();
 
		_spriteRenderer = GetComponent<SpriteRenderer>();
		_color = _spriteRenderer.color;
 
		// A part without a bone never caches its joint. For such a part, the spring methods and
		// tear blood do nothing even if a hinge exists.
		if (_bone == null)
			return;
 
		_bone.gameObject.SetActive(false);
		_boneColor = _bone.color;
 
		_joint = GetComponent<HingeJoint>();
		if (_joint == null)
			return;
 
		_useSpring = _joint.useSpring;
 
		_spring = _joint.spring;
 
		// Breakage happens at 85% of the inspector values, so a break force of 1000 becomes 850.
		_joint.breakForce *= 0.85f;
		_joint.breakTorque *= 0.85f;
	}
 
    void Start()
    {
		_path = ReplaySystem.ReplayManager.GetGameObjectPath(transform);
        // This reads Doll, so Init must have run first.
        if (_joint == null || Doll.TearBloodPrefab == null)
            return;
 
        _tearBlood = Instantiate(Doll.TearBloodPrefab);
        _tearBlood.name = "tear blood";
		_tearBlood.transform.position = transform.position;
		// The two emitters always face opposite ways. For a Leg, the part-side emitter keeps the
		// part's angle and the stump-side one is turned 180 degrees. Other parts do the reverse.
		if (_desc == "Leg")
		{
			_tearBlood.transform.Rotate(0, 0, transform.eulerAngles.z);
		}
		else
		{
			_tearBlood.transform.Rotate(0, 0,  180 + transform.eulerAngles.z);
		}
		_tearBlood.transform.SetParent(transform);
 
        _parentTearBlood = Instantiate(Doll.TearBloodPrefab);
        _parentTearBlood.name = name + " tear blood";
		_parentTearBlood.transform.position = transform.position;
		if (_desc == "Leg")
		{
			_parentTearBlood.transform.Rotate(0, 0, 180 + transform.eulerAngles.z);
		}
		else
		{
			_parentTearBlood.transform.Rotate(0, 0, transform.eulerAngles.z);
		}
		
		// Parenting this emitter to the connected body keeps it at the stump after this part comes
		// off.
		_parentTearBlood.transform.SetParent(_joint.connectedBody.transform);
    }
 
    void FixedUpdate()
    {
        // A broken joint is destroyed, so Unity's bool test on _joint turns false. That is how a
        // tear is detected, and only while the doll simulates and the emitter exists.
        if (!Doll.IsSimulating || _tearBlood == false || _teared || _joint)
            return;
        _teared = true;
        GetComponent<DontGoThroughThings>().enabled = false;
 
        if (Doll.TearBloodPrefab == null)
            return;
        ShowTear();
 
        if (Tear != null)
            Tear(this);
		
		if (Game.Instanse != null && Game.Instanse.ReplayManager.IsRecording)
		{
			Game.Instanse.ReplayManager.AddEvent(_path, "ShowTear");
		}
    }
 
	void OnDestroy()
	{
		Go.killAllTweensWithTarget(_spriteRenderer);
		Go.killAllTweensWithTarget(_bone);
	}
 
	protected override void OnCollisionEnter(Collision collision)
	{
		base.OnCollisionEnter(collision);
 
		if (Doll == null)
			return;
 
		// Impact speed times 1.5, truncated, so a speed of 20 gives 30 damage.
		int damage = (int)(collision.relativeVelocity.magnitude * 1.5f);
		
		var positions = 
			new Vector3[collision.contacts.Length];
		
		for (int i = 0; i < positions.Length; i++)
			positions[i] = collision.contacts[i].point;
 
		Damage(damage, positions);
	}
 
	public void Init(Doll doll)
	{
		Doll = doll;
		transform.parent = Doll.transform;
	}
 
	public void Damage(
		int damage, Vector3[] positions, float bloodAmount = 1)
	{
		// Parts already torn off take no damage.
		if (Doll == null || Doll.TearedParts.Contains(name))
			return;
 
		// Hit sound
		float hitVolume = (damage * 0.6f) / Doll.DamageToBrake;
		if (hitVolume > 0.1f)
		{
			
			_bodyHit.Play(hitVolume);
		}
 
		// Raw damage is tested before the MinDamage check, so a bone can show even when no flash
		// follows.
		if (damage > Doll.DamageToBrake 
		    && !Doll.TearedParts.Contains(name))
		{
			float bonesVolume = (damage * 0.4f) / Doll.DamageToBrake;
			_boneBreak.Play(bonesVolume);
 
			ShowBone();
			
			if (Game.Instanse != null && Game.Instanse.ReplayManager.IsRecording)
			{
				Game.Instanse.ReplayManager.AddEvent(_path, "ShowBone");
			}
		}
 
		if (damage < Doll.MinDamage)
			return;			
			
		// Killing the running tween lets each hit restart the flash. The sprite holds the damage
		// color for HitBlinkTime, then fades back over HitFadeTime.
		_spriteRenderer.color = Doll.DamageColor;
		Go.killAllTweensWithTarget(_spriteRenderer);
		Go.to(_spriteRenderer, Doll.HitFadeTime,
			new GoTweenConfig()
				.addTweenProperty(
					new ColorTweenProperty("color", _color, false))
				.setDelay(Doll.HitBlinkTime)
				.setEaseType(GoEaseType.ExpoOut));
		
		// The multiplier is applied only after the sound and bone checks. It affects the blood
		// threshold, the blood amount and the value passed to Hit.
		damage = Mathf.RoundToInt(damage * _damageMultiplier);
		
		// The recorded format is "strength_x;y;z_x;y;z…", with one position per contact. It stays
		// empty when no blood is emitted.
		string parameters = string.Empty;
 
		if (damage > Doll.DamageToBrake)
		{
			var particleElement = 
				ParticlesManager.Get(Doll.BloodParticlesName);
 
			if (particleElement != null)
			{
				// With BloodStrenght 100, bloodAmount 1, damage 60 and multiplier 1.5, the
				// strength is 100·60·2.5/10000 = 1.5.
				float particlesStrenght = (Doll.BloodStrenght * bloodAmount * damage * (1 + _damageMultiplier)) /  10000;
				parameters += particlesStrenght;
				for (int i = 0; i < positions.Length; i++)
				{
					particleElement.Emit(positions[i], 0, particlesStrenght);
					parameters += "_" + positions[i].x + ";" + positions[i].y + ";" + positions[i].z;
				}
			}
		}
		
		if (Game.Instanse != null && Game.Instanse.ReplayManager.IsRecording)
		{
			Game.Instanse.ReplayManager.AddEvent(_path, "ShowDamage", parameters);
		}
 
		if (Hit != null)
			Hit(this, damage);
	}
	
	/// <summary>
	/// Replays a recorded hit by repeating the flash and re-emitting blood from the string Damage
	/// built. It plays no sound and raises no Hit.
	/// </summary>
	public void ShowDamage(string parameters)
	{
		_spriteRenderer.color = Doll.DamageColor;
		Go.killAllTweensWithTarget(_spriteRenderer);
		Go.to(_spriteRenderer, Doll.HitFadeTime,
			new GoTweenConfig()
				.addTweenProperty(
					new ColorTweenProperty("color", _color, false))
				.setDelay(Doll.HitBlinkTime)
				.setEaseType(GoEaseType.ExpoOut));
		
		if (string.IsNullOrEmpty(parameters))
			return;
		
		// The first field is the strength, and each later field holds one contact position.
		string[] fields = parameters.Split(new [] { '_' });
		
		float particlesStrenght = float.Parse(fields[0]); 
		
		var particleElement = 
			ParticlesManager.Get(Doll.BloodParticlesName);
		
		if (particleElement != null)
		{
			for (int i = 1; i < fields.Length; i++)
			{
				string[] positionParams = fields[i].Split(new [] { ';' });
				Vector3 position = new Vector3(float.Parse(positionParams[0]),float.Parse(positionParams[1]), float.Parse(positionParams[2]));
				
				particleElement.Emit(position, 0, particlesStrenght);
			}
		}
	}
 
	/// <summary>
	/// The bone fades in and back out over two ping-pong legs of half HitBlinkTime each, then it is
	/// hidden again.
	/// </summary>
	public void ShowBone()
	{
		if (_bone == null)
			return;
 
		_bone.gameObject.SetActive(true);
 
		var color = _boneColor;
		color.a = 0;
		_bone.color = color;
 
		Go.killAllTweensWithTarget(_bone);
		Go.to(_bone,
			Doll.HitBlinkTime*0.5f, 
			new GoTweenConfig()
			.colorProp("color", _boneColor)
			.setEaseType(GoEaseType.Linear)	
			.setIterations(2, GoLoopType.PingPong)
			.onComplete(
					(tween) =>
					{ 
						_bone.gameObject.SetActive(false);
					}));
 
		// A bone shown on the head stops the doll's scream.
		if (name == "head")
			Doll.StopScream();
	}
 
	/// <summary>
	/// Depends on the tear emitters made in Start, which exist only for parts with a joint and a
	/// tear blood prefab.
	/// </summary>
	public void ShowTear()
	{
		// Tear particles
		var particleElement = 
			ParticlesManager.Get(Doll.BloodParticlesName);
		if (particleElement != null)
			particleElement
				.Emit(transform.position, 0, Doll.BloodStrenght*0.5f);
				
        _tearBlood.Play();
        _parentTearBlood.Play();
 
	}
 
	/// <summary>
	/// Cancels running tweens so none can recolor the sprite after the reset.
	/// </summary>
	public void ClearColorAndBoneVisibility()
	{
		Go.killAllTweensWithTarget(_spriteRenderer);
		Go.killAllTweensWithTarget(_bone);
 
		_spriteRenderer.color = _color;
		if (_bone != null)
			_bone.gameObject.SetActive(false);
	}
 
 
	/// <summary>
	/// The target is the joint's current angle, so the spring holds the present pose.
	/// StopAllCoroutines ends any running spring sequence.
	/// </summary>
	public void SetSpring(float springForce, float damper = 0)
	{
		if (_joint == null)
			return;
		StopAllCoroutines();
		
		_joint.useSpring = true;
		_joint.spring = new JointSpring() {
			spring = springForce,
			damper = damper,
			targetPosition = _joint.angle
		};
	}
 
	public void SetSpring(JointSpring spring)
	{
		if (_joint == null)
			return;
		StopAllCoroutines();
 
		_joint.useSpring = true;
		_joint.spring = spring;
	}
 
	public void SetSpring(JointSpring[] springs, float[] springsDurations)
	{
		if (_joint == null)
			return;
		if (springs.Length != springsDurations.Length)
		{
			Debug.LogWarning("Springs count not equals durations count!");
			return;
		}
		StopAllCoroutines();
 
		StartCoroutine(SpringsCoroutine(springs, springsDurations));
	}
	
	/// <summary>
	/// Restores the useSpring flag and spring captured in Awake.
	/// </summary>
	public void ClearSpring()
	{
		if (_joint == null)
			return;
		StopAllCoroutines();
 
		_joint.useSpring = _useSpring;
		_joint.spring = _spring;
	}
 
	/// <summary>
	/// Cycles through the springs forever, holding each for its matching duration. It ends when the
	/// joint is gone or when SetSpring or ClearSpring stops all coroutines.
	/// </summary>
	private IEnumerator SpringsCoroutine(
		JointSpring[] springs, 
		float[] springsDurations)
	{
		_joint.useSpring = true;
		while (true)
		{
			for (int i = 0; i < springs.Length; i++)
			{
				if (_joint == null)
					yield break;
				_joint.spring = springs[i];
 
				yield return new WaitForSeconds(springsDurations[i]);
			}
		}
	}
 
	#endregion
}
