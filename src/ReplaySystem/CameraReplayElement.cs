/*
 * Records the zoom of the camera it sits on: the orthographic size for an orthographic camera,
 * otherwise the field of view.
 */
using UnityEngine;
using ReplaySystem.Models;

namespace ReplaySystem
{
    [RequireComponent(typeof(Camera))]
    [AddComponentMenu("Replay System/Camera Replay Element")]
    public class CameraReplayElement : BaseReplayElement
    {
        #region Variables

        private Camera _camera;

        #endregion

        #region Methods
        #region Private methods

        protected override void Awake()
        {
            base.Awake();

            _camera = GetComponent<Camera>();
        }
        #endregion

        #region Public methods

        public override void PrepareToRecord()
        {
            base.PrepareToRecord();

            var path = ReplayManager.GetGameObjectPath(transform);

            // The projection is checked once here and the lambda reads the camera live, so each
            // AddKey samples the current zoom; calling this twice registers a second curve.
            if(_camera.isOrthoGraphic)
                AddCurve(new ReplayCurve(path, typeof(Camera), "orthographic size", () => _camera.orthographicSize));
            else
                AddCurve(new ReplayCurve(path, typeof(Camera), "field of view", () => _camera.fieldOfView));
        }
        #endregion
        #endregion
    }
}
