using System;
using UnityEngine;

// The engine's part: builds the scene as Unity would load it, then runs frames of 0.5 s.
Camera camera = new GameObject().AddComponent<Camera>();
Transform camPos = new GameObject().transform, lookAt = new GameObject().transform;
lookAt.position = new Vector3(0, 0, 10);
CameraFollowAnimation follow = new GameObject().AddComponent<Animator>().gameObject.AddComponent<CameraFollowAnimation>();
(follow.cam, follow.DelayTime, follow.DurationTime, follow.CamPos, follow.CamLookAtPos) = (camera, 1f, 2f, camPos, lookAt);
MeshFilter quad = new GameObject().AddComponent<MeshFilter>();
quad.gameObject.AddComponent<ArQuadMesh>()._mArCamera = camera;
Delay delay = new GameObject().AddComponent<Delay>();
delay.delayTime = 1.5f;
ParticleSystem particles = new GameObject().AddComponent<ParticleSystem>();
particles.gameObject.AddComponent<EffUnTimeScal>();

for (int frame = 1; frame <= 14; ++frame)
{
    // Paused in frames 2 to 4; moving CamPos is the Animator clip's part.
    Time.timeScale = frame >= 2 && frame <= 4 ? 0f : 1f;
    camPos.position = new Vector3(frame, 2, -5);
    Engine.Frame(0.5f);
    Vector3[] corners = quad.mesh.vertices;
    Console.WriteLine($"time {Time.time:F1} x{Time.timeScale}: camera {camera.transform.position} looks {camera.transform.rotation * Vector3.forward}; "
        + $"quad {quad.transform.position} corners {corners[0]} {corners[2]}; delay shown {delay.gameObject.activeSelf}; particles {particles.time:F1}");
}
