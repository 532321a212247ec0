/*
 * Drives a copter unit that roams near enemies while its ability runs. StartBehavior starts a
 * coroutine that puts the copter at a fixed start point on the field, waits one second and then
 * switches behaviour on. From then on Tick, called every frame, moves the copter toward a target.
 * Once it is within stopping distance, it idles for IdleWaitTime and then picks a new target.
 * Targets are NavMesh points near a random registered enemy, or near the world origin when there
 * are none. Hide stops the coroutine, switches behaviour off, raises BehaviorEnd and moves the
 * copter to a fixed hide point.
 */
using System;
using System.Collections;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using UnityEngine;
using UnityEngine.AI;

public class CopterAbilityAI
{
    private const float MaxDistanceAroundEnemy = 10f;
    private const float MoveSpeed = 3f;
    private const int MaxZCordMovement = 19;
    private const float MaxRadiusForFreeMovement = 5;

    private readonly CopterMono _copter;
    private readonly ICharacterFactory _characterFactory;
    private readonly AbilityMovement _movement;

    private Vector3 _currentTargetPosition;
    private float _idleTimer;
    private bool _isBehaviorActive;

    private readonly Vector3 _originalPosition = new Vector3(13.26f, 0, -5.4f);
    
    private readonly Vector3 _hidePosition = new Vector3(13.26f, 0, -13.4f);

    private Coroutine _behaviorCoroutine;

    public float IdleWaitTime { get; set; }

    public event Action BehaviorEnd;

    public CopterAbilityAI(CopterMono copter, ICharacterFactory characterFactory)
    {
        _copter = copter;
        _characterFactory = characterFactory;
        _movement = copter.Movement;
        _currentTargetPosition = _originalPosition;
    }

    public void Tick()
    {
        if (_isBehaviorActive == false)
        {
            return;
        }

        bool isOnTargetPosition = Vector3.Distance(_copter.transform.position, _currentTargetPosition) <= _movement.StoppingDistance;
        
        if (isOnTargetPosition)
        {
            _copter.Animator.StopMove();

            _idleTimer += Time.deltaTime;

            // With IdleWaitTime left at 0, a new target is picked on the first frame the copter
            // arrives.
            if (_idleTimer >= IdleWaitTime)
            {
                _idleTimer = 0f;
                _currentTargetPosition = GetRandomPositionNearEnemy();
            }
        }
        else
        {
            _copter.Animator.Move(MoveSpeed);
            _movement.Move(_currentTargetPosition);
        }
    }

    public void Hide()
    {
        _copter.StopCoroutine(_behaviorCoroutine);
        _isBehaviorActive = false;
        _movement.SetOnField(false);
        _copter.Animator.StopMove();

        BehaviorEnd?.Invoke();

        _copter.transform.position = _hidePosition;
    }

    public void StartBehavior()
    {
        if (_isBehaviorActive)
        {
            return;
        }

        _behaviorCoroutine = _copter.StartCoroutine(StartMovement());
    }

    private IEnumerator StartMovement()
    {
        _copter.transform.position = _originalPosition;
        _copter.transform.eulerAngles = Vector3.zero;
        _movement.SetOnField(true);

        yield return new WaitForSeconds(1);

        _isBehaviorActive = true;
        _idleTimer = 0;
        _currentTargetPosition = GetRandomPositionNearEnemy();
    }

    private Vector3 GetRandomPositionNearEnemy()
    {
        Enemy enemy = GetRandomEnemy();

        if (enemy == null)
        {
            return GetRandomPositionOnField();
        }

        // insideUnitSphere scaled by 10 gives an offset of up to 10 units in any direction; only x
        // and z keep that randomness.
        Vector3 randomOffset = UnityEngine.Random.insideUnitSphere * MaxDistanceAroundEnemy;
        randomOffset.y = _copter.transform.position.y;
        Vector3 targetPoint = enemy.transform.position + randomOffset;

        // Caps targets at z = 19; e.g. an enemy at z 15 with an offset of 8 gives 23, which
        // becomes 19.
        if (targetPoint.z > MaxZCordMovement)
        {
            targetPoint.z = MaxZCordMovement;
        }

        // Looks for the nearest NavMesh point within 10 units; when none exists the copter's
        // current position is returned, so it counts as arrived and idles again.
        if (NavMesh.SamplePosition(targetPoint, out NavMeshHit hit, MaxDistanceAroundEnemy, NavMesh.AllAreas))
        {
            return hit.position;
        }

        return _copter.transform.position;
    }

    private Vector3 GetRandomPositionOnField()
    {
        // Free-movement targets lie in a 10 by 10 square centred on the world origin, so the z cap
        // of 19 can never trigger here.
        Vector3 randomPosition = new Vector3(
            UnityEngine.Random.Range(-MaxRadiusForFreeMovement, MaxRadiusForFreeMovement),
            _copter.transform.position.y,
            UnityEngine.Random.Range(-MaxRadiusForFreeMovement, MaxRadiusForFreeMovement)
        );

        if (randomPosition.z > MaxZCordMovement)
        {
            randomPosition.z = MaxZCordMovement;
        }

        if (NavMesh.SamplePosition(randomPosition, out NavMeshHit hit, MaxDistanceAroundEnemy, NavMesh.AllAreas))
        {
            return hit.position;
        }

        return _copter.transform.position;
    }

    private Enemy GetRandomEnemy()
    {
        // Copies the registry into an array; Random.Range with int bounds excludes the upper
        // bound, so every index it returns is valid.
        Enemy[] enemies = _characterFactory.Registry.AllEnemies.ToArray();

        if (enemies.Length == 0)
        {
            return null;
        }

        int randomIndex = UnityEngine.Random.Range(0, enemies.Length);
        return enemies[randomIndex];
    }
}
