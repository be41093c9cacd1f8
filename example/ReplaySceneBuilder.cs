// The "Replay" scene, as Unity's scene file would hold it: one root holding ReplayScene, ReplayManager and
// Animation, with the children the Game scene records under its root ("Camera" with CameraFollow and
// CameraReplayElement, "Score" with ScoreReplayElement), so the recorded paths find their objects; ReplayScene
// adds the doll, level, props and vehicle from App.ReplayData itself. The replay UI on "Canvas" (every field of
// ReplayScene) and the particles the replayed events emit.
using ReplaySystem;
using UnityEngine;
using UnityEngine.UI;

public static class ReplaySceneBuilder
{
    public static void Build()
    {
        var root = B.Go("Replay");
        var scene = root.AddComponent<ReplayScene>();
        var replayManager = root.AddComponent<ReplayManager>();

        var cameraGo = B.Go("Camera", root.transform);
        cameraGo.transform.position = new Vector3(0, 0, -10);
        cameraGo.tag = "MainCamera";
        var camera = cameraGo.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 8;
        var vignette = B.Go("Vignette", cameraGo.transform).AddComponent<SpriteRenderer>();
        vignette.sprite = B.Sprite("vignette");
        var cameraFollow = cameraGo.AddComponent<CameraFollow>();
        B.Set(cameraFollow, "_vignette", vignette);
        B.Set(cameraFollow, "_isFollowTarget", true);
        cameraGo.AddComponent<CameraReplayElement>();
        var scoreRecorder = B.Go("Score", root.transform).AddComponent<ScoreReplayElement>();

        // the UI, in screen pixels (1280 x 720): the controls panel slides down when hidden
        var canvas = B.Ui("Canvas", null).transform;
        var scoreText = B.Text(canvas, "Score", "", 1100, 680);
        B.Set(scoreRecorder, "_scoreReplayText", scoreText);
        var controls = B.Ui("Controls", canvas, 640, 60).transform;
        var play = B.Button(controls, "Play");
        var playImage = B.Image(play.transform, "PlayImage").gameObject;
        var pauseImage = B.Image(play.transform, "PauseImage").gameObject;
        var backwards = B.Button(controls, "Backwards", "<<", -120, 0).gameObject.AddComponent<MyButton>();
        var forwards = B.Button(controls, "Forwards", ">>", 120, 0).gameObject.AddComponent<MyButton>();
        var speedDown = B.Button(controls, "SpeedDown", "-", -260, 0);
        var speedUp = B.Button(controls, "SpeedUp", "+", 260, 0);
        var speed = B.Text(controls, "Speed", "", 0, 60);

        Fill(scene, "_replayManager", replayManager, "_cameraFollow", cameraFollow, "_scoreText", scoreText,
            "_controls", controls, "_showHideButton", B.Button(canvas, "ShowHide", "v", 40, 40),
            "_exitButton", B.Button(canvas, "Exit", "X", 1240, 680),
            "_playImage", playImage, "_pauseImage", pauseImage, "_playButton", play,
            "_backwardsButton", backwards, "_forwardsButton", forwards, "_speedDownButton", speedDown, "_speedUpButton", speedUp,
            "_slider", B.Ui("Slider", canvas, 640, 640).AddComponent<Slider>(), "_timescaleText", speed,
            "_shareButton", B.Button(canvas, "Share", null, 40, 680), "_saveButton", B.Button(canvas, "Save", null, 40, 580));

        // the effects the replayed events emit, looked up by name
        var particles = B.Go("Particles").AddComponent<ParticlesManager>();
        foreach (var name in new[] { "Blood", "Dust", "Crash", "FireWorks" })
        {
            var go = B.Go(name, particles.transform);
            B.Particles(go);
            go.AddComponent<ParticleElement>();
        }
    }

    static T Fill<T>(T target, params object[] pairs)
    {
        for (int i = 0; i < pairs.Length; i += 2) B.Set(target, (string)pairs[i], pairs[i + 1]);
        return target;
    }
}
