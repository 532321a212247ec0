/*
 * Checks a robot at a fixed interval during defence for nearby colliders and for the edges of the
 * level grid, posting a navigation obstacle event to the robot's bus in either case. Awake reads
 * the grid bounds once and draws them as lines. A box overlap on the layer mask looks for a
 * collider other than the robot's own. If none is found, a position that newly enters a border
 * band is clamped through the NavMeshAgent.
 */
using LORNEREX.Runtime.Gameplay;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.StateMachine.Unit;
using UnityEngine;
using UnityEngine.AI;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits
{
    public class ObstacleDetection : MonoBehaviour
    {
        [SerializeField] private Robot _robot;
        [SerializeField] private Vector3 _size;
        [SerializeField] private float _updateTime;
        [SerializeField] private LayerMask _layerMask;
        [SerializeField] private bool _isCollision;
        public float Speed;
        
        private float _timer;
        public float Distance;
        /// <summary>
        /// Room for the robot's own collider plus one other, so an obstacle is still seen.
        /// </summary>
        private readonly Collider[] _result = new Collider[2];
        private Collider _self_collider;
        private NavMeshAgent navMeshAgent;
        private BattleState _battleState;
        /// <summary>
        /// Whether the robot was in the z border band at the previous check; this follows the first
        /// value of HitBorder, which tests z. Starting true means a robot already in a band at its
        /// first check is not pushed.
        /// </summary>
        private bool hBorderCross;
        private bool vBorderCross;
        private bool h_hitBorder;
        private bool v_hitBorder;
        private LevelGrid levelGrid;
        private Vector3 min;
        private Vector3 max;
        public float BorderDelta;



        [Inject]
        private void Construct(BattleState battleState)
        {
            _battleState = battleState;
        }

        private void Awake()
        {
            hBorderCross = true;
            vBorderCross = true;
            levelGrid = FindObjectOfType<LevelGrid>();
            levelGrid.Show();
            (min, max) = levelGrid.GetMinMaxPoints();
            navMeshAgent = _robot.GetComponent<NavMeshAgent>();

            UnityEngine.Debug.DrawLine(new Vector3(min.x, 0, min.z), new Vector3(min.x, 0, max.z), Color.blue, 6000);
            UnityEngine.Debug.DrawLine(new Vector3(min.x, 0, max.z), new Vector3(max.x, 0, max.z), Color.blue, 6000);
            UnityEngine.Debug.DrawLine(new Vector3(max.x, 0, max.z), new Vector3(max.x, 0, min.z), Color.blue, 6000);
            UnityEngine.Debug.DrawLine(new Vector3(max.x, 0, min.z), new Vector3(min.x, 0, min.z), Color.blue, 6000);
        }
        
        private void Update()
        {
            if(!_robot.enabled)
                return;

            if (!_battleState.IsDefence)
            {
                return;
            }

            _timer += Time.deltaTime;

            if (_timer > _updateTime)
            {
                _timer = 0;

                _robot.TryGetLocalVariable("Navigation.LastMoveDistance", out Distance);
                CheckCollision();
                if (_isCollision)
                {
                    _robot.EventBus.InvokeEvent("Navigation.ObstacleCollision", "");
                    return;
                }

                   (h_hitBorder,v_hitBorder) = HitBorder(navMeshAgent.transform.position); 

                // && binds before ||, so a push happens only on the check where the robot enters a
                // band after being outside it; staying in the band does not repeat it.
                if (!hBorderCross && h_hitBorder || !vBorderCross && v_hitBorder)
                {
                    var newPos = navMeshAgent.transform.position;
                    // With this local delta of 0 the clamp is to the grid edges, not the band: x
                    // 10.3 with max.x 10 moves by -0.3, while x 9.5 inside the band does not move
                    // yet still posts the event.
                    var borderDelta = 0f;
                    newPos.x = Mathf.Clamp(newPos.x, min.x + borderDelta, max.x - borderDelta);
                    newPos.z = Mathf.Clamp(newPos.z, min.z + borderDelta, max.z - borderDelta);
                    var deltaPos = newPos - navMeshAgent.transform.position;
                    navMeshAgent.Move(deltaPos);
                    _robot.EventBus.InvokeEvent("Navigation.ObstacleCollision", "");
                }

                hBorderCross = h_hitBorder;
                vBorderCross = v_hitBorder;
            }
        }

        private void CheckCollision()
        {
            _self_collider = _robot.GetComponent<Collider>();
            // Half extents are _size divided by 1.5, so a _size of (3, 3, 3) checks a box 4 units
            // across; hits beyond the two slots are not read.
            int num = Physics.OverlapBoxNonAlloc(transform.position, _size/1.5f, _result, transform.rotation, _layerMask);
            // Counts as a collision only if a found collider is not the robot's own.
            _isCollision = false;
            for (int i = 0; i < num; i++)
            {
                if (_result[i] != _self_collider)
                {
                    _isCollision = true;
                    break;
                }
            }
        }

        private (bool, bool) HitBorder(Vector3 newPosition)
        {
            // For example, with min.z 0, max.z 10 and BorderDelta 1, a z of 0.5 or 9.5 gives true
            // for the first value.
            return (newPosition.z < min.z + BorderDelta || newPosition.z > max.z - BorderDelta, 
                newPosition.x < min.x + BorderDelta || newPosition.x > max.x - BorderDelta );
        }
    }
}
