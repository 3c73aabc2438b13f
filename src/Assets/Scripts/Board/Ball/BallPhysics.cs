/*
 * Predicts a ball's path one collision at a time. Each step sweeps a circle of the ball's radius
 * along the current direction, picks the first usable collider, and wraps it in a BallHitInfo
 * holding the contact centroid, normal and outgoing direction. GetNextHitInfo first commits the
 * previous target's position, direction and collider, then casts again, so the ball advances from
 * contact to contact. RecomputeCurrentHitInfoFrom moves the start point and recasts without
 * committing anything. The query buffers, the empty hit and the miss counter are static, so every
 * instance shares them.
 */
using System.Linq;
using Assets.Scripts.Board.Ball;
using UnityEngine;

namespace Assets.Scripts.Board.Ball
{
    public class BallPhysics
    {
        /// <summary>
        /// Cast length: a collider farther than this along the direction is not reported.
        /// </summary>
        private const float _MaxBoardSize = 20f;
        /// <summary>
        /// All layers except "Ball" and "GameOverBound", so casts never stop on another ball or on
        /// that line.
        /// </summary>
        private static readonly LayerMask hitMask = ~LayerMask.GetMask("Ball", "GameOverBound");
        /// <summary>
        /// Buffers for the NonAlloc queries. Results beyond 50 overlaps or 100 cast hits are
        /// dropped, and each call overwrites what the last call left.
        /// </summary>
        private static Collider2D[] overlapHits = new Collider2D[50];
        private static RaycastHit2D[] hits = new RaycastHit2D[100];
        /// <summary>
        /// Colliders that GetNextHit passes over in both of its passes. Outside code may add and
        /// remove entries.
        /// </summary>
        public readonly System.Collections.Generic.HashSet<Collider2D> ignoredObjects = new System.Collections.Generic.HashSet<Collider2D>();
        /// <summary>
        /// Default hit with no collider, returned when nothing qualifies; BallHitInfo then logs an
        /// error and leaves the target element null.
        /// </summary>
        private static RaycastHit2D emptyHit;
        /// <summary>
        /// Collider of the last committed target. GetNextHit never picks it, so the ball cannot
        /// re-hit the surface it is starting from.
        /// </summary>
        public Collider2D lastCollider;
        private Vector2[] lastHits = new Vector2[2];
        private Vector2 currentDirection;
        /// <summary>
        /// Rolling history capped at ten entries in GetNextHitInfo; it is only written in this
        /// class.
        /// </summary>
        private System.Collections.Generic.Queue<Collider2D> Last10Colliders = new System.Collections.Generic.Queue<Collider2D>();
        private float Radius;
        /// <summary>
        /// Pending hit that has been computed but not yet committed; GetNextHitInfo applies it
        /// before casting again.
        /// </summary>
        private BallHitInfo Target;

        /// <summary>
        /// Snapshot of one predicted collision: where it happens, what was hit and which way the
        /// ball leaves.
        /// </summary>
        public class BallHitInfo
        {
            public Collider2D targetCollider;
            public IBoardElement targetElement;
            public IHitable targetHitable => targetElement as IHitable;
            public IDestroyable targetDestroyable => targetElement as IDestroyable;

            public Vector3 position;
            public Vector2 nextDirection;

            public Vector2 HitNormal;

            public BallHitInfo()
            {
            }
            /// <summary>
            /// Only bumpers (IBumber) reflect the direction about the contact normal; every other
            /// element keeps the incoming direction. Example: direction (1,-1) against normal (0,1)
            /// gives (1,-1) - 2·(-1)·(0,1) = (1,1).
            /// </summary>
            public BallHitInfo(RaycastHit2D hit, Vector3 direction)
            {
                targetCollider = hit.collider;
                if (targetCollider == null)
                {
                    Debug.LogError("no collision for ball");
                }

                targetElement = targetCollider != null ? targetCollider.GetComponent<IBoardElement>() : null;
                position = hit.centroid;
                nextDirection = direction;
                HitNormal = hit.normal;

                if (targetElement is IBumber)
                    nextDirection = Vector2.Reflect(direction, hit.normal);
            }

            public T GetHitElementAs<T>() where T : class, IBoardElement
            {
                return targetElement as T;
            }
            /// <summary>
            /// Subscribes only when the target is IDestroyable. UnRegister must get the same
            /// delegate to remove it.
            /// </summary>
            public void Register(System.Action<RowObject> onTargetDestroy)
            {
                if (targetDestroyable != null)
                    targetDestroyable.onDestroy += onTargetDestroy;
            }

            public void UnRegister(System.Action<RowObject> onTargetDestroy)
            {
                if (targetDestroyable != null)
                    targetDestroyable.onDestroy -= onTargetDestroy;
            }
            /// <summary>
            /// Forwards the hit only when the target implements IHitable; otherwise nothing
            /// happens.
            /// </summary>
            public void HitByBall(global::Ball ball)
            {
                if (targetHitable != null)
                    targetHitable.OnHitByBall(ball);
            }
        }


        public BallPhysics(Vector3 startPosition, Vector3 direction, float radius)
        {
            currentDirection = direction;
            CurrentPosition = startPosition;
            Radius = radius;
        }

        public Vector2 CurrentPosition { get; private set; }

        /// <summary>
        /// The order matters. The old Target is committed before the new cast, so the next cast
        /// starts from the last contact point, uses the outgoing direction, and excludes that
        /// collider. On the first call Target is null, so the cast starts from the constructor's
        /// position.
        /// </summary>
        public BallHitInfo GetNextHitInfo()
        {
            if (Target != null)
            {
                Last10Colliders.Enqueue(Target.targetCollider);
                if (Last10Colliders.Count > 10)
                    Last10Colliders.Dequeue();
                currentDirection = Target.nextDirection;
                CurrentPosition = Target.position;
                lastCollider = Target.targetCollider;
            }
            Target = GetCurrentHitInfo();
            return Target;
        }
        public BallHitInfo GetCurrentHitInfo()
        {
            var hit = GetNextHit();
            return new BallHitInfo(hit, currentDirection);
        }
        /// <summary>
        /// Replaces the start point and the pending target. The direction and lastCollider stay as
        /// they were.
        /// </summary>
        public BallHitInfo RecomputeCurrentHitInfoFrom(Vector2 pos)
        {
            CurrentPosition = pos;
            return Target = GetCurrentHitInfo();
        }

        /// <summary>
        /// Static count of consecutive failed first passes, shared by every instance. Any success
        /// resets it; above 20 misses it turns on debug drawing and logging.
        /// </summary>
        private static int missCount;
        /// <summary>
        /// First pass: walk the cast hits in the order returned and take the first one that is not
        /// lastCollider, faces the ball, is not an already-overlapped BounceBonus or ReturnBound,
        /// and is not ignored.
        /// </summary>
        private RaycastHit2D GetNextHit()
        {
            int circleHits = Physics2D.OverlapCircleNonAlloc(CurrentPosition, Radius, overlapHits, hitMask);

            int rayHits = Physics2D.CircleCastNonAlloc(CurrentPosition, Radius, currentDirection, hits, _MaxBoardSize, hitMask);

            if (rayHits == 0)
            {
                Debug.LogError("no object to hit");
            }

            RaycastHit2D hit = emptyHit;
            var found = false;

            for (int i = 0; i < rayHits; i++)
            {
                var potentialHit = hits[i].collider;

                if (potentialHit != lastCollider)
                {
                    // A positive dot means the surface normal points along the travel direction,
                    // i.e. a face the ball is leaving. Example: direction (0,1) with normal (0,1)
                    // gives 1, so it is skipped.
                    var dot = Vector3.Dot(currentDirection, hits[i].normal);

                    if (dot > 0)
                        continue;

                    var skip = false;
                    // A BounceBonus or ReturnBound that already overlaps the ball's start circle
                    // is skipped, so the ball does not trigger it again from inside. Other
                    // overlapping colliders stay eligible.
                    for (int j = 0; j < circleHits; j++)
                    {
                        if (overlapHits[j] == potentialHit)
                        {
                            if (potentialHit.GetComponentInParent<BounceBonus>() != null ||
                                potentialHit.GetComponentInParent<ReturnBound>() != null)
                            {
                                skip = true;
                                break;
                            }
                        }
                    }

                    if (skip)
                        continue;


                    // ignored objects
                    if (ignoredObjects != null && ignoredObjects.Contains(potentialHit))
                    {
                        continue;
                    }


                    hit = hits[i];
                    found = true;
                    break;
                }
            }

            // Fallback pass: drops the normal and overlap checks and takes the first hit that is
            // neither lastCollider nor ignored.
            if (!found)
            {
                missCount++;
                if (missCount > 20)
                {
                    Debug.DrawLine(CurrentPosition, CurrentPosition + (currentDirection * 10), Color.magenta, 10f);
                    Debug.LogError("no object to hit!!!");
                }

                for (int i = 0; i < rayHits; i++)
                {
                    if (hits[i].collider != lastCollider)
                    {
                        // ignored objects
                        if (ignoredObjects != null && ignoredObjects.Contains(hits[i].collider))
                        {
                            continue;
                        }

                        hit = hits[i];
                        found = true;
                        break;
                    }
                }
                // If the fallback also finds nothing after more than 20 misses, Debug.Break pauses
                // the editor for inspection.
                if (!found && missCount > 20)
                {
                    Debug.Break();
                    Debug.LogError("no object to hit!!! AGAIN!!!");
                }

            }
            else
            {
                missCount = 0;
            }
            return hit;
        }
    }
}
