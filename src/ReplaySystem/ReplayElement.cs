/*
 * Records a GameObject's local position, rotation, scale and, when it has a SpriteRenderer, its
 * colour, as one curve per float component. ReplayManager.StartRecord calls PrepareToRecord,
 * collects the curves through GetCurves, and its Record coroutine samples every curve's getter on
 * each tick. The same path, component type and property name are later passed to
 * AnimationClip.SetCurve, so playback writes the values back through Unity's animation system.
 */
using UnityEngine;
using ReplaySystem.Models;

namespace ReplaySystem
{
    [AddComponentMenu("Replay System/Replay Element")]
    public class ReplayElement : BaseReplayElement
    {
        /// <summary>
        /// Transform of current GameObject
        /// </summary>
        private Transform _transform;

        /// <summary>
        /// SpriteRenderer of current GameObject
        /// </summary>
        private SpriteRenderer _spriteRenderer;

        /// <summary>
        /// Record position flag
        /// </summary>
        [SerializeField]
        private bool _recordPosition = true;

        /// <summary>
        /// Record rotation flag
        /// </summary>
        [SerializeField]
        private bool _recordRotation = true;

        /// <summary>
        /// Record scale flag
        /// </summary>
        [SerializeField]
        private bool _recordScale = true;

        /// <summary>
        /// Record color of SpriteRenderer
        /// </summary>
        [SerializeField]
        private bool _recordSpriteColor = true;

        protected override void Awake()
        {
            base.Awake();
            _transform = transform;
            // This stays null when the object has no SpriteRenderer, which makes PrepareToRecord
            // skip the colour curves.
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        public override void PrepareToRecord()
        {
            // The path drops the topmost ancestor's name, so an object at Root/Ship/Gun yields
            // "Ship/Gun". SetCurve resolves that string below the GameObject whose Animation plays
            // the clip.
            string path = ReplayManager.GetGameObjectPath(transform);

            if (_recordPosition)
            {
                // Each lambda reads the cached field when it is sampled, not now, so every tick
                // stores the current value.
                AddCurve(new ReplayCurve(path, typeof(Transform), "localPosition.x", () => _transform.localPosition.x));
                AddCurve(new ReplayCurve(path, typeof(Transform), "localPosition.y", () => _transform.localPosition.y));
                AddCurve(new ReplayCurve(path, typeof(Transform), "localPosition.z", () => _transform.localPosition.z));
            }

            if (_recordRotation)
            {
                // All four quaternion components are kept instead of Euler angles, and
                // GetAnimationClip runs EnsureQuaternionContinuity on the rebuilt curves.
                AddCurve(new ReplayCurve(path, typeof(Transform), "localRotation.x", () => _transform.localRotation.x));
                AddCurve(new ReplayCurve(path, typeof(Transform), "localRotation.y", () => _transform.localRotation.y));
                AddCurve(new ReplayCurve(path, typeof(Transform), "localRotation.z", () => _transform.localRotation.z));
                AddCurve(new ReplayCurve(path, typeof(Transform), "localRotation.w", () => _transform.localRotation.w));
            }

            if (_recordScale)
            {
                AddCurve(new ReplayCurve(path, typeof(Transform), "localScale.x", () => _transform.localScale.x));
                AddCurve(new ReplayCurve(path, typeof(Transform), "localScale.y", () => _transform.localScale.y));
                AddCurve(new ReplayCurve(path, typeof(Transform), "localScale.z", () => _transform.localScale.z));
            }

            if (_recordSpriteColor && _spriteRenderer != null)
            {
                // m_Color is the SpriteRenderer's serialized field name, which animation curves
                // bind to in place of the color property. With every flag on and a SpriteRenderer
                // present, 14 curves are added.
                AddCurve(new ReplayCurve(path, typeof(SpriteRenderer), "m_Color.r", () => _spriteRenderer.color.r));
                AddCurve(new ReplayCurve(path, typeof(SpriteRenderer), "m_Color.g", () => _spriteRenderer.color.g));
                AddCurve(new ReplayCurve(path, typeof(SpriteRenderer), "m_Color.b", () => _spriteRenderer.color.b));
                AddCurve(new ReplayCurve(path, typeof(SpriteRenderer), "m_Color.a", () => _spriteRenderer.color.a));
            }
        }
    }
}
