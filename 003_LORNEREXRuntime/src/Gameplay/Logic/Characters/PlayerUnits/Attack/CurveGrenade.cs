/*
 * Moves a grenade straight toward its target in the horizontal plane. Its height comes from a lerp
 * between the start and target heights plus _heightCurve, and the grenade is turned each step to
 * face its direction of travel.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack
{
    public class CurveGrenade : Grenade
    {
        [SerializeField] private AnimationCurve _heightCurve;

        protected override void Move()
        {
            var previousPosition = transform.position;
            base.Move();
            Rotate(previousPosition);
        }

        protected override Vector3 GetMovePosition()
        {
            var current = new Vector2(transform.position.x, transform.position.z);
            var targetVector2 = new Vector2(Target.x, Target.z);
            var startVector2 = new Vector2(StartPoint.x, StartPoint.z);
            var nextPosition = Vector2.MoveTowards(current, targetVector2, Velocity * Time.deltaTime);

            var fullDistance = Vector2.Distance(targetVector2, startVector2);
            var remainingDistance = Vector2.Distance(targetVector2, current);
            // Fraction of the horizontal path covered before this step. For example, start (0,0),
            // target (10,0) and current (4,0) give 0.4, so the height is Lerp(startY, targetY,
            // 0.4) + curve(0.4).
            var spentPath = 1f - remainingDistance / fullDistance;
            var bezierY = Mathf.Lerp(StartPoint.y, Target.y, spentPath) + _heightCurve.Evaluate(spentPath);
            return new Vector3(nextPosition.x, bezierY, nextPosition.y);
        }

        private void Rotate(Vector3 previousPosition) => transform.forward =
            (transform.position - previousPosition).normalized;
    }
}
