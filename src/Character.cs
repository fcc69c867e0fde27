/*
 * Runs one battle unit in a Unity scene. Init registers it in the battle manager's ally or enemy
 * list, and SetState then switches between coroutine states (idle, moving, attacking, rooted,
 * fleeing, dead) that chase and strike the first entry of Target. A repeating SetTarget raises
 * OnGetTarget, and GetTarget fills Target by ordering one side's list. Strikes land only when an
 * enabled CharacterAttackTrigger child calls DoAttack, which raises OnAttack. Boons, regeneration
 * and poison share one dictionary of remaining seconds keyed by string, and the serializable
 * CharacterData and BaseCharacterStat hold the inspector-authored stats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Character : MonoBehaviour, IKillable, IDamageable
{
	public int m_CharacterID;
	public bool isAlly;
	/// <summary>
	/// Home point that BackToBase walks an idle ally to; x is random in [-104, -94] minus Range/3,
	/// clamped to [-103, -93], so random -100 with Range 30 gives -110, clamped to -103.
	/// </summary>
	Vector3 m_randomMinimumDistance;

	[SerializeField]
	public bool targetAlly;
	/// <summary>
	/// Only element 0 is checked by TargetValid and AttackTargetValid and followed by Moving; any
	/// further entries just hold extra picks from GetTarget.
	/// </summary>
	Character[] m_Target;

	Animator m_CharacterAnimator;
    [SerializeField]
    SpriteRenderer m_CharacterModel;

	/// <summary>
	/// Counts down in Rooted; while it is positive, SetState refuses every state except Dead.
	/// m_fleeTime does the same for Flee.
	/// </summary>
	float m_rootTime;
	float m_fleeTime;
	/// <summary>
	/// X position at the previous UpdateLayer call, used to face an idle ally that is walking left.
	/// </summary>
	float m_lastPosition;
	RectTransform m_minimapTransform;

	BattleManager stageManager;

	[HideInInspector]
	public bool IsAttacking;
	/// <summary>
	/// Multipliers start at 1 and boons add to them, so two +0.2 power boons give 1.4 rather than
	/// 1.44.
	/// </summary>
	float m_BoonPower = 1f;
	float m_BoonDefense = 1f;
	float m_BoonAttackRate = 1f;
	float m_BoonMoveSpeed = 1f;
	float m_BoonEvasion = 1f;
	float m_BoonCritical = 1f;
	/// <summary>
	/// Remaining seconds per key, shared by boons, regeneration and poison, so a key used by one
	/// kind refreshes any other kind with that key.
	/// </summary>
	Dictionary<string, float> m_BoonStack = new Dictionary<string, float>();

	public float Health { get; private set; }
	public CharacterState CurrentState { get; private set; }
	public BaseCharacterStat BaseStat { get; private set; }
	public CharacterConstruct Construct { get; private set; }

    public Character[] Target
	{
		get => m_Target;
		set => m_Target = value;
	}

	public float BoonedPower => m_BoonPower;
	public float BoonedCritical => m_BoonCritical;
	#region Action delegation

	public delegate void AttackAction();
	public event AttackAction OnAttack;

	public delegate void AttackedAction();
	public event AttackedAction OnAttacked;

	/// <summary>
	/// Handlers may rewrite value and duration through the out parameters; with several handlers
	/// the last one's outputs are used, and with none BoonStat keeps its own arguments.
	/// </summary>
	public delegate void BoonAction(StatType st, float val, float dur, out float value, out float duration);
	public event BoonAction OnReceiveBoon;

	public delegate void DeadAction();
	public event DeadAction OnDead;

	public delegate void FleeAction();
	public event FleeAction OnFlee;

	public delegate void GetTargetAction();
	public event GetTargetAction OnGetTarget;

	public delegate void IdleAction();
	public event IdleAction OnIdle;

	public delegate void KilledAction();
	public event KilledAction OnKilled;

	public delegate void MovingAction();
	public event MovingAction OnMoving;

	public delegate void RootedAction();
	public event RootedAction OnRooted;

	#endregion

	/// <summary>
	/// Init relies on the animator and manager cached here, so it must run after Awake.
	/// </summary>
	void Awake()
	{
		m_CharacterAnimator = GetComponent<Animator>();
		stageManager = BattleManager.Instance;
	}

	/// <summary>
	/// Sets current health to the base maximum, picks a home point, subscribes BaseOnDead and
	/// starts the two repeating timers.
	/// </summary>
	public void Init(CharacterConstruct cc)
	{
		Construct = cc;
		BaseStat = GameManager.Instance.gameLibrary.GetBaseStat(Construct);

		if (isAlly)
			stageManager.allies.Add(this);
		else
			stageManager.enemies.Add(this);
		// Costume index 0 keeps the prefab's animator; higher indices swap in that costume's
		// controller.
		if (Construct.UsedCostume > 0)
			m_CharacterAnimator.runtimeAnimatorController = GameManager.Instance.gameLibrary.GetCharacterData(Construct).CharacterCostume[Construct.UsedCostume].Animator;

		Health = BaseStat.Health;
		m_randomMinimumDistance = new Vector3(Mathf.Clamp(UnityEngine.Random.Range(-104f, -94f) - BaseStat.Range / 3f, -103f, -93f), transform.position.y, transform.position.z);

		Target = null;
		m_minimapTransform = stageManager.InitMinimap(isAlly);

		// Runs first among OnDead handlers subscribed later, taking the unit out of the manager
		// lists so GetTarget stops picking it.
		OnDead += BaseOnDead;
		SetState(CharacterState.Moving);
		GetComponent<BoxCollider2D>().enabled = true;
		// Layering and facing refresh every 0.3s from now; retargeting runs every 0.9s after a
		// one-second delay.
		InvokeRepeating("UpdateLayer", 0f, 0.3f);
		InvokeRepeating("SetTarget", 1f, 0.9f);
	}

	/// <summary>
	/// The minimap icon lingers one second before being destroyed, and the handler unsubscribes
	/// itself so it runs once.
	/// </summary>
	void BaseOnDead()
	{
		Destroy(m_minimapTransform.gameObject, 1f);
		if (isAlly)
			BattleManager.Instance.allies.Remove(this);
		else
			BattleManager.Instance.enemies.Remove(this);
		OnDead -= BaseOnDead;
	}

	/// <summary>
	/// Chooses which reward handler fires on OnKilled.
	/// </summary>
	public void InitEnemy(bool isBoss)
	{
		if (isBoss)
			OnKilled += BossPerk;
		else
			OnKilled += MinionPerk;
	}

	/// <summary>
	/// Level 5, tier 2 gives 10 exp, 40 to 150 gold (Random.Range int excludes 16) and 4*2^2*5 = 80
	/// shards; mana (1 to 3) drops only when BattleUtility.Critical(50f) passes.
	/// </summary>
	public void MinionPerk()
    {
		if (BattleUtility.Critical(50f))
			BattleManager.Instance.DropMana(transform.position, UnityEngine.Random.Range(1, 4));
		BattleManager.Instance.AddExp(Construct.CharacterLevel * Construct.Tier * 1);
		BattleManager.Instance.AddGolds(Construct.CharacterLevel * Construct.Tier * UnityEngine.Random.Range(4, 16));
		BattleManager.Instance.AddShards((int)(4 * Mathf.Pow(2, Construct.Tier) * Construct.CharacterLevel));
		BattleManager.Instance.AddMinionKill();
		OnKilled -= MinionPerk;
        if (OnlineHandler.SignedIn)
            OnlineHandler.Instance.RecordEvent("ACHIEVEMENT_ID_MINION_KILL", 1);
	}

	/// <summary>
	/// Same formulas as MinionPerk, with exp and gold times ten and shard base 32 instead of 4, so
	/// level 5, tier 2 gives 100 exp and 640 shards. Mana always drops: 1 to 3, times 4 or 2.
	/// </summary>
	public void BossPerk()
	{
		BattleManager.Instance.DropMana(transform.position, UnityEngine.Random.Range(1, 4) * (BattleUtility.Critical(50f) ? 4 : 2));
		BattleManager.Instance.AddExp(Construct.CharacterLevel * Construct.Tier * 10);
		BattleManager.Instance.AddGolds(Construct.CharacterLevel * Construct.Tier * UnityEngine.Random.Range(4, 16) * 10);
		BattleManager.Instance.AddShards((int)(32 * Mathf.Pow(2, Construct.Tier) * Construct.CharacterLevel));
		BattleManager.Instance.AddBossKill();
		OnKilled -= BossPerk;
		if (OnlineHandler.SignedIn)
			OnlineHandler.Instance.RecordEvent("ACHIEVEMENT_ID_BOSS_KILL", 1);
	}

	public void SetState(CharacterState state)
	{
		// && binds tighter than ||, so this returns on a repeated state, on any call once dead, or
		// while rooted or fleeing with time left unless the new state is Dead.
		if (state == CurrentState || CurrentState == CharacterState.Dead || (CurrentState == CharacterState.Rooted && m_rootTime > 0 || CurrentState == CharacterState.Flee && m_fleeTime > 0) && state != CharacterState.Dead)
			return;

		CurrentState = state;
		switch (CurrentState)
		{
			case CharacterState.Idle:
				OnIdle?.Invoke();
				StartCoroutine(Idle());
				m_CharacterAnimator.SetTrigger("Idle");
				break;
			case CharacterState.Moving:
				OnMoving?.Invoke();
				StartCoroutine(Moving());
				m_CharacterAnimator.SetTrigger("Moving");
				break;
			case CharacterState.Attacking:
				StartCoroutine(Attacking());
				break;
			case CharacterState.Attacked:
				OnAttacked?.Invoke();
				m_CharacterAnimator.SetTrigger("Attacked");
				break;
			case CharacterState.Rooted:
				OnRooted?.Invoke();
				StartCoroutine(Rooted());
				break;
			case CharacterState.Flee:
				OnFlee?.Invoke();
				StartCoroutine(Flee());
				break;
			case CharacterState.Dead:
				OnDead?.Invoke();
				// OnDead runs before coroutines stop; the flash is then reset because an Attacked
				// coroutine may be stopped mid-flash.
				StopAllCoroutines();

				m_CharacterModel.material.SetFloat("_FlashAmount", 0);
				GetComponent<BoxCollider2D>().enabled = false;
				m_CharacterAnimator.SetTrigger("Dead");
				// The GameObject stays five seconds for the death animation, while this component
				// is removed at frame end so no later logic runs.
				Destroy(gameObject, 5f);
				Destroy(this);
				break;
		}
	}

	/// <summary>
	/// Polls every 0.1s for up to a second and stops early once a target exists; the outer loop
	/// ends as soon as SetState leaves Idle.
	/// </summary>
	IEnumerator Idle()
	{
		float timer = 1f;
		bool shouldAttack = false;
		bool comingHome = false;
		while (CurrentState == CharacterState.Idle)
		{
			while (timer > 0)
			{
				yield return new WaitForSeconds(0.1f);
				if (TargetValid)
				{
					shouldAttack = true;
					break;
				}
				timer -= 0.1f;
			}
			timer = 1f;

			// Enemies always resume Moving, since Moving walks them forward even without a target.
			// An ally without a target starts BackToBase once per idle spell.
			if (isAlly)
			{
				if (shouldAttack)
				{
					SetState(CharacterState.Moving);
				}
				else if (!comingHome)
				{
					comingHome = true;
					StartCoroutine(BackToBase());
				}
			}
			else
				SetState(CharacterState.Moving);
		}
	}

	/// <summary>
	/// Runs apart from the state machine. MoveTowards lands exactly on the home point, so the exact
	/// equality ends the loop, and a target appearing ends it early.
	/// </summary>
	IEnumerator BackToBase()
	{
		m_CharacterAnimator.SetTrigger("Moving");
		while (!transform.position.Equals(m_randomMinimumDistance))
		{
			transform.position = Vector3.MoveTowards(transform.position, m_randomMinimumDistance, BaseStat.MoveSpeed * m_BoonMoveSpeed * Time.deltaTime);
			if (TargetValid)
				yield break;
			yield return null;
		}
		m_CharacterAnimator.SetTrigger("Idle");
	}

	/// <summary>
	/// Movement per frame is MoveSpeed times the boon, clamped to [0.05, 100], times deltaTime:
	/// speed 2, boon 1.5 and dt 0.02 give 0.06 units, so zero or negative boons still creep.
	/// </summary>
	IEnumerator Moving()
	{
		float speed = 0f;
		m_CharacterAnimator.speed = Mathf.Clamp(m_BoonMoveSpeed, 0.05f, 100f);
		while (CurrentState == CharacterState.Moving)
		{
			speed = BaseStat.MoveSpeed * Mathf.Clamp(m_BoonMoveSpeed, 0.05f, 100f) * Time.deltaTime;

			// A targetless enemy marches in -x; a targetless ally drops back to Idle.
			if (!TargetValid)
			{
				if (!isAlly)
				{
                    transform.Translate(-speed, 0f, 0f);
				}
				else
				{
					SetState(CharacterState.Idle);
					yield return new WaitForEndOfFrame();
				}
			}
			else if (Vector2.Distance(transform.position, Target[0].transform.position) > BaseStat.Range)
			{
				transform.position = Vector3.MoveTowards(transform.position, Target[0].transform.position, speed);
			}
			else
			{
				SetState(CharacterState.Attacking);
			}
			yield return null;
		}
		m_CharacterAnimator.speed = 1f;
	}

	/// <summary>
	/// The loop depends only on the target staying in range, not on CurrentState.
	/// </summary>
	IEnumerator Attacking()
	{
		yield return new WaitForSeconds(0.1f);
		m_CharacterAnimator.speed = Mathf.Clamp(m_BoonAttackRate, 0.05f, 100f);

		while (AttackTargetValid)
		{
			m_CharacterAnimator.SetTrigger("Attacking");
			IsAttacking = true;
			// Nothing here clears IsAttacking, so the swing waits until the public field is set
			// false.
			yield return new WaitUntil(() => !IsAttacking);
			// The cooldown is 5s minus the boosted rate clamped to [0.2, 4.8]: rate 2 with boon
			// 1.5 waits 2s, and rates at or above 4.8 wait 0.2s.
			yield return new WaitForSeconds(5f - Mathf.Clamp(BaseStat.AttackRate * m_BoonAttackRate, 0.2f, 4.8f));
			m_CharacterAnimator.speed = Mathf.Clamp(m_BoonAttackRate, 0.05f, 100f);
		}

		m_CharacterAnimator.speed = 1f;
		// Another state took over mid-attack, so no retarget. Otherwise a new in-range target goes
		// to Moving, which switches straight back to Attacking.
		if (CurrentState != CharacterState.Attacking)
			yield break;
		SetTarget();
		if (AttackTargetValid)
			SetState(CharacterState.Moving);
		else
			SetState(CharacterState.Idle);
	}

	IEnumerator Attacked(bool critical)
	{
		Color flashColor = Color.white;
		if (critical)
			flashColor = Color.red;

		m_CharacterModel.material.SetColor("_FlashColor", flashColor);
		m_CharacterModel.material.SetFloat("_FlashAmount", 0.5f);

		yield return new WaitForSeconds(0.05f);
		m_CharacterModel.material.SetFloat("_FlashAmount", 0);

	}

	/// <summary>
	/// Root can raise m_rootTime while this runs, which extends the countdown.
	/// </summary>
	IEnumerator Rooted()
	{
		while (m_rootTime > 0f)
		{
			m_rootTime -= Time.deltaTime;
			yield return null;
		}
		SetState(CharacterState.Moving);
	}

	/// <summary>
	/// Target is cleared so nothing pulls the unit back, and the flee timer keeps SetState from
	/// switching away until it runs out.
	/// </summary>
	IEnumerator Flee()
	{
		m_Target = null;
		m_CharacterAnimator.SetTrigger("Moving");
		while (m_fleeTime > 0)
		{
			float speed = BaseStat.MoveSpeed * m_BoonMoveSpeed * Time.deltaTime;
			// Allies flee in -x and enemies in +x, against the -x direction enemies advance in.
			if (isAlly)
				speed = -speed;

			m_fleeTime -= Time.deltaTime;
			transform.Translate(speed, 0f, 0f);
			yield return null;
		}
		SetState(CharacterState.Moving);
	}

	#region Battle Impact

	/// <summary>
	/// A swing whose target died or left range deals nothing.
	/// </summary>
	public void DoAttack()
	{
		if (!AttackTargetValid)
			return;

		OnAttack();
	}

	/// <summary>
	/// Returns false at or above maximum. Otherwise the heal is capped to the missing health and
	/// rounded up: 90 of 100 healed by 25 gives 10.
	/// </summary>
	public bool TakeHeal(float healTaken)
	{
		if (Health >= BaseStat.Health)
			return false;

		float takenHp = Mathf.Ceil(Health + healTaken > BaseStat.Health ? healTaken - (Health + healTaken - BaseStat.Health) : healTaken);
		BattleFeedback.Instance.ShowVitalityFeedback(takenHp, transform.position, BattleFeedback.BattleFeedBackType.heal);
        Health += takenHp;
		return true;
	}

	/// <summary>
	/// The order is evasion roll, OnAttacked, damage, then crowd control, then the death check, so
	/// an evaded hit triggers nothing.
	/// </summary>
	public void TakeDamage(float damageTaken, bool critical, bool knockback)
    {
		if (CurrentState == CharacterState.Dead)
			return;

		if (BattleUtility.Critical(BaseStat.Evasion * m_BoonEvasion))
		{
			BattleFeedback.Instance.ShowMissText(transform.position);
			return;
		}

		if (OnAttacked != null)
			OnAttacked();

		// Damage is clamped to [0, max health], so one hit never heals or overshoots by more than
		// a full bar.
		float dmgTaken = Mathf.Clamp(BattleUtility.Damage(damageTaken, critical, (BaseStat.Defense * m_BoonDefense)), 0, BaseStat.Health);
        BattleFeedback.Instance.ShowVitalityFeedback(dmgTaken, transform.position, critical ? BattleFeedback.BattleFeedBackType.crit : isAlly ? BattleFeedback.BattleFeedBackType.dmgally : BattleFeedback.BattleFeedBackType.dmgenemy);
        Health -= dmgTaken;
		StartCoroutine(Attacked(critical));

		// A critical knockback hit roots for two seconds (respecting immunity) and pushes back 2
		// units. Otherwise a timid unit may flee for 1 to 2 seconds.
		if (critical && knockback)
		{
			Root(2, false);
			Knockback(2);
		}
		else if (BaseStat.BaseTraits.Timid && BattleUtility.Critical(60f))
		{
			m_fleeTime = UnityEngine.Random.Range(1f, 2f);
			SetState(CharacterState.Flee);
		}
		
		// OnKilled fires before Kill, so reward handlers read Construct and position before the
		// unit dies.
		if (Health <= 0)
		{
            OnKilled?.Invoke();
			Kill();
        }
	}

	public void Knockback(float force)
	{
		if (BaseStat.BaseTraits.KnockbackImmune)
			return;

		Target = null;
		StartCoroutine(KnockedBack(force));
	}

	// Ignore traits
	public void AbsoluteKnockback(float force)
	{
		Target = null;
		StartCoroutine(KnockedBack(force));
	}

	/// <summary>
	/// Stops any running tween on this object before starting the new one.
	/// </summary>
	IEnumerator KnockedBack(float force)
    {
        iTween.Stop(gameObject);
		yield return new WaitForEndOfFrame();

		float yOff = UnityEngine.Random.Range(-1f, 1f);
		// Keeps the final y inside the spawn spread: y 2.5, max 3 and yOff 0.8 would reach 3.3, so
		// yOff drops by 0.3 to 0.5.
		if (yOff + transform.position.y > BattleManager.Instance.m_maxSpawnSpread)
			yOff -= (transform.position.y + yOff) - BattleManager.Instance.m_maxSpawnSpread;
		else if (yOff + transform.position.y < BattleManager.Instance.m_minSpawnSpread)
			yOff -= (transform.position.y + yOff) - BattleManager.Instance.m_minSpawnSpread;

		iTween.MoveBy(gameObject, transform.right * (isAlly ? -force : force) + new Vector3(0f, yOff), 2);
        m_CharacterAnimator.SetTrigger("Knockup");
    }

	/// <summary>
	/// force bypasses RootedImmune. Root never shortens an existing root: with 3s left, Root(2) is
	/// ignored and Root(5) sets 5.
	/// </summary>
	public void Root(float value, bool force)
	{
		if (BaseStat.BaseTraits.RootedImmune && !force)
			return;

		// Only a longer root overwrites the timer.
		if (m_rootTime > value)
			return;

		m_rootTime = value;

		if (CurrentState != CharacterState.Rooted)
			SetState(CharacterState.Rooted);
	}

	/// <summary>
	/// Goes through SetState so a dead unit cannot die twice.
	/// </summary>
	public void Kill()
	{
		SetState(CharacterState.Dead);
	}

	/// <summary>
	/// A new key adds value to one multiplier and starts EffectiveBoon. An existing key only has
	/// its duration reset, so the same key never stacks.
	/// </summary>
	public void BoonStat(StatType st, string key, float value, float duration)
	{
		// value and duration may be replaced here before use.
		OnReceiveBoon?.Invoke(st, value, duration, out value, out duration);
		// A refreshed duration is set outright, not extended or maxed, so a 0.5s refresh on a boon
		// with 1s left shortens it.
		if (!BoonStackCheck(key, duration))
		{
			m_BoonStack.Add(key, duration);
			switch (st)
			{
				case StatType.Power:
					m_BoonPower += value;
					break;
				case StatType.Defense:
					m_BoonDefense += value;
					break;
				case StatType.AttackRate:
					m_BoonAttackRate += value;
					break;
				case StatType.MoveSpeed:
					m_BoonMoveSpeed += value;
					break;
				case StatType.Evasion:
					m_BoonEvasion += value;
					break;
				case StatType.Critical:
					m_BoonCritical += value;
					break;
			}
			StartCoroutine(EffectiveBoon(st, key, value, duration));
		}
	}

	/// <summary>
	/// Counts down the shared entry each frame, so refreshes prolong it. Then it subtracts exactly
	/// the added value, restoring the multiplier: power 1 to 1.5, back to 1. Removing the key lets
	/// it be applied anew.
	/// </summary>
	IEnumerator EffectiveBoon(StatType st, string key, float value, float duration)
	{
		while (m_BoonStack[key] > 0)
		{
			m_BoonStack[key] -= Time.deltaTime;
			yield return null;
		}

		switch (st)
		{
			case StatType.Power:
				m_BoonPower -= value;
				break;
			case StatType.Defense:
				m_BoonDefense -= value;
				break;
			case StatType.AttackRate:
				m_BoonAttackRate -= value;
				break;
			case StatType.MoveSpeed:
				m_BoonMoveSpeed -= value;
				break;
			case StatType.Evasion:
				m_BoonEvasion -= value;
				break;
			case StatType.Critical:
				m_BoonCritical -= value;
				break;
		}

		m_BoonStack.Remove(key);
	}

	/// <summary>
	/// Same key rules as BoonStat; a duplicate key only resets the remaining time.
	/// </summary>
	public void Regeneration(float value, float duration, string key)
	{
		if (!BoonStackCheck(key, duration))
		{
			m_BoonStack.Add(key, duration);
			StartCoroutine(Regeneration(value, key));
		}
	}

	/// <summary>
	/// Heals at once, then every second, counting down by 1: duration 3 or 2.5 both give three
	/// heals.
	/// </summary>
	IEnumerator Regeneration(float value, string key)
	{
		while (m_BoonStack[key] > 0)
		{
			TakeHeal(value);
			yield return new WaitForSeconds(1);
			m_BoonStack[key] -= 1;
		}
		m_BoonStack.Remove(key);
	}

	public void Poison(float value, float duration, string key)
    {
		if (BaseStat.BaseTraits.PoisonImmune)
			return;

		if (!BoonStackCheck(key, duration))
		{
			m_BoonStack.Add(key, duration);
			StartCoroutine(Poison(value, key));
		}
	}

	/// <summary>
	/// Ticks like Regeneration, but through TakeDamage, so each tick can be evaded and a tick can
	/// kill.
	/// </summary>
	IEnumerator Poison(float value, string key)
	{
		while (m_BoonStack[key] > 0)
		{
			TakeDamage(value, false, false);
			yield return new WaitForSeconds(1);
			m_BoonStack[key] -= 1;
		}
		m_BoonStack.Remove(key);
	}

	/// <summary>
	/// Returns true when the key exists, after overwriting its remaining time with duration.
	/// </summary>
	bool BoonStackCheck(string key, float duration)
    {
		if (m_BoonStack.ContainsKey(key))
		{
			m_BoonStack[key] = duration;
			return true;
        }
		return false;
    }

	#endregion
	#region Targeting
	/// <summary>
	/// Runs every 0.9s and after attacks; it skips only when the current target is already in
	/// range, so a valid but distant target can still be replaced.
	/// </summary>
	public void SetTarget()
	{
		if (AttackTargetValid)
			return;
        OnGetTarget();
	}

	/// <summary>
	/// value is how many targets to pick; a single pick keeps an in-range target.
	/// </summary>
	public void GetTarget(int value, OrderMode orderMode, bool randomize)
	{
		if (value == 1 && AttackTargetValid)
			return;

		Vector3 currentPos = transform.position;

		// Copies the list so removing self leaves the manager's list untouched.
		List<Character> t_targetList = new List<Character>(targetAlly ? stageManager.allies : stageManager.enemies);
		if (t_targetList.Count == 0)
		{
			Target = null;
			return;
		}

		// Self stays when too few others remain: with value 3 and [self, A, B], the count 3 is not
		// above 3, so self is among the targets.
		if (targetAlly == isAlly && t_targetList.Contains(this) && t_targetList.Count > value)
			t_targetList.Remove(this);

		Character[] prioritized = null;

		switch (orderMode)
		{
			case OrderMode.Nearest:
				prioritized = t_targetList.OrderBy(t => Vector2.Distance(t.transform.position, currentPos)).ToArray();
				break;
			case OrderMode.Front:
				// Front on the ally list takes highest x first, on the enemy list lowest x first;
				// Back reverses both.
				prioritized = targetAlly ? t_targetList.OrderByDescending(t => t.transform.position.x).ToArray() : t_targetList.OrderBy(t => t.transform.position.x).ToArray();
				break;
			case OrderMode.Back:
				prioritized = targetAlly ? t_targetList.OrderBy(t => t.transform.position.x).ToArray() : t_targetList.OrderByDescending(t => t.transform.position.x).ToArray();
				break;
			case OrderMode.LowestHealthOffense:
				prioritized = t_targetList.OrderBy(t => t.Health / t.BaseStat.Health).ToArray();
				break;
			case OrderMode.LowestHealthSupport:
				prioritized = t_targetList.OrderBy(t => t.Health / t.BaseStat.Health).ToArray();
				break;
			case OrderMode.HighestHealth:
				prioritized = t_targetList.OrderByDescending(t => t.Health / t.BaseStat.Health).ToArray();
				break;
			case OrderMode.LowestDefense:
				prioritized = t_targetList.OrderBy(t => t.BaseStat.Defense).ToArray();
				break;
			case OrderMode.HighestPower:
				prioritized = t_targetList.OrderByDescending(t => t.BaseStat.Power).ToArray();
				break;
		}

		// randomize picks uniformly among the first up to three candidates (int Random.Range
		// excludes the upper bound). Multi-target takes the first value entries, or fewer if the
		// list is shorter.
		if (value == 1)
		{
			if (randomize)
			{
				int range = 3;
				if (prioritized.Length < 3)
					range = prioritized.Length;
				Target = new Character[] { prioritized[UnityEngine.Random.Range(0, range)] };
			}
			else
				Target = new Character[] { prioritized[0] };
		}
		else
		{
			Target = prioritized.Take(value).ToArray();
		}
	}

	/// <summary>
	/// Unity's overloaded bool makes a destroyed target count as missing.
	/// </summary>
	public bool TargetValid
	{
		get
		{
			if (Target == null)
				return false;

			if (!Target[0])
				return false;

			return true;
		}
	}

	/// <summary>
	/// Adds a 3D distance check against Range to TargetValid.
	/// </summary>
	public bool AttackTargetValid
	{
		get
		{
			if (Target == null)
				return false;

			if (!Target[0])
				return false;

			if (Vector3.Distance(transform.position, Target[0].transform.position) > BaseStat.Range)
				return false;

			return true;
		}
	}
	#endregion

	/// <summary>
	/// Runs every 0.3s and updates facing, draw order and minimap icon position.
	/// </summary>
	void UpdateLayer()
	{
		bool flipped = false;
		// Fleeing is always flipped. Otherwise the sprite faces its target: an ally flips when the
		// target has lower x, an enemy when it has higher x.
		if (CurrentState == CharacterState.Flee)
			flipped = true;
		else if (TargetValid)
			flipped = isAlly ? transform.position.x > Target[0].transform.position.x : transform.position.x < Target[0].transform.position.x;
		else
		{
			if (isAlly && CurrentState == CharacterState.Idle)
				flipped = transform.position.x < m_lastPosition;
		}

        // Draw order comes from y: y 1.234 gives abs(floor(-123.4)) = 124, and y -0.5 gives 50.
        m_CharacterModel.sortingOrder = Mathf.Abs(Mathf.FloorToInt(-transform.position.y * 100));
		m_CharacterModel.flipX = flipped;
		// x -95, y 0.5 maps to (80 - 95, 1.5 * 2.5) * 10 = (-150, 37.5).
		m_minimapTransform.anchoredPosition = new Vector2(80f + transform.position.x, (transform.position.y + 1f) * 2.5f) * 10;

		m_lastPosition = transform.position.x;
	}
}

/// <summary>
/// Each time this object is enabled, it asks the Character on itself or a parent to resolve a
/// strike.
/// </summary>
public class CharacterAttackTrigger : MonoBehaviour
{
    Character m_character;

    void Awake()
    {
        m_character = GetComponentInParent<Character>();
    }

    private void OnEnable()
    {
        m_character.DoAttack();
    }
}

/// <summary>
/// Per-character data authored in the inspector, read through read-only properties.
/// </summary>
[Serializable]
public struct CharacterData
{
    [SerializeField]
    string m_CharacterName;
    [SerializeField]
	[TextArea]
    string m_CharacterStory;
    [SerializeField]
    Sprite m_CharacterPortrait;
    [SerializeField]
    Sprite m_DefaultCostume;

    [SerializeField]
    BaseCharacterStat m_BaseCharacterStat;
    [SerializeField]
    CharacterStatGrowth m_CharacterStatGrowth;
    [SerializeField]
    CharacterTalent[] m_CharacterTalents;
    [SerializeField]
    CharacterCostume[] m_CharacterCostume;
    [SerializeField]
    CharacterRequirement[] m_CharacterRequirement;

    [SerializeField]
    GameObject m_CharacterPrefab;

    public string CharacterName => m_CharacterName;
    public string CharacterStory => m_CharacterStory;
    public Sprite CharacterPortrait => m_CharacterPortrait;
    public Sprite DefaultCostume => m_DefaultCostume;

    public BaseCharacterStat BaseCharacterStat => m_BaseCharacterStat;
    public CharacterStatGrowth CharacterStatGrowth => m_CharacterStatGrowth;
    /// <summary>
    /// A null talent array is replaced by an empty one.
    /// </summary>
    public CharacterTalent[] CharacterTalents
	{
		get
		{
			if (m_CharacterTalents == null)
				m_CharacterTalents = new CharacterTalent[] { };
			return m_CharacterTalents;
		}
	}

	/// <summary>
	/// An empty costume list becomes one default entry built from DefaultCostume and the prefab's
	/// animator controller, so index 0 always exists for Character.Init.
	/// </summary>
	public CharacterCostume[] CharacterCostume
	{
		get
		{
			if (m_CharacterCostume.Length == 0)
			{
				m_CharacterCostume = new CharacterCostume[]
				{
					new CharacterCostume("Default", DefaultCostume, m_CharacterPrefab.GetComponent<Animator>().runtimeAnimatorController,0,ResourceType.Gold)
				};
			}
			return m_CharacterCostume;
		}
	}

	public CharacterRequirement[] CharacterRequirement => m_CharacterRequirement;

    public GameObject CharacterPrefab => m_CharacterPrefab;
}
/// <summary>
/// Fixed stats set once by the constructor. Health is the maximum, while Character.Health tracks
/// the current value; Evasion is rolled through BattleUtility.Critical, Range is compared to world
/// distance, and AttackRate is subtracted from a 5s cooldown.
/// </summary>
[Serializable]
public class BaseCharacterStat
{
    [SerializeField]
    float m_MaxHealth;
    [SerializeField]
    float m_BasePower;
    [SerializeField]
    float m_BaseDefense;
    [SerializeField]
    float m_BaseAttackRate;
    [SerializeField]
    float m_BaseMoveSpeed;
    [SerializeField]
    float m_BaseEvasion;
    [SerializeField]
    float m_BaseCritical;
    [SerializeField]
    float m_BaseRange;
    [SerializeField]
    CharacterTraits m_BaseTraits;

    public BaseCharacterStat(float health, float power, float defense, float attackrate, float speed, float evasion, float critical, float range, CharacterTraits traits)
    {
        m_MaxHealth = health;
        m_BasePower = power;
        m_BaseDefense = defense;
        m_BaseAttackRate = attackrate;
        m_BaseMoveSpeed = speed;
        m_BaseEvasion = evasion;
        m_BaseCritical = critical;
        m_BaseRange = range;
        m_BaseTraits = traits;
    }

    public float Health => m_MaxHealth;
    public float Power => m_BasePower;
    public float Defense => m_BaseDefense;
    public float AttackRate => m_BaseAttackRate;
    public float MoveSpeed => m_BaseMoveSpeed;
    public float Evasion => m_BaseEvasion;
    public float Critical => m_BaseCritical;
    public float Range => m_BaseRange;
    public CharacterTraits BaseTraits => m_BaseTraits;
}
