/*
 * xUnit tests run the stub engine's player loop by hand and check each scene script frame by
 * frame. Every test class builds its objects in field initializers and constructors, before any
 * Engine.Frame, so Awake and OnEnable wait for the first frame as in a loaded scene. Dispose calls
 * Engine.NewScene to clear the shared static objects, invokes and time. Parallel runs are off
 * because Engine and Time are static and shared by every test.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest : IDisposable
{
    public void Dispose() => Engine.NewScene();

    protected static T Add<T>() where T : Component, new() => new GameObject().AddComponent<T>();

    /// <summary>
    /// Sums the absolute differences of all three components, so 1e-3 bounds the total error, not
    /// each axis alone.
    /// </summary>
    protected static void Near(Vector3 e, Vector3 a) => Assert.True(MathF.Abs(e.x - a.x) + MathF.Abs(e.y - a.y) + MathF.Abs(e.z - a.z) < 1e-3f, $"{e} != {a}");
}

public class ArQuadMeshTests : SceneTest
{
    private readonly Camera camera = Add<Camera>();
    private readonly MeshFilter filter = Add<MeshFilter>();

    [Fact]
    public void FillsTheMovedCameraViewAtDepth20()
    {
        Transform target = new GameObject().transform;
        (target.position, camera.transform.position, camera.aspect) = (new Vector3(-4, 8, 1), new Vector3(3, 2, -6), 1.5f);
        camera.transform.LookAt(target);
        filter.gameObject.AddComponent<ArQuadMesh>()._mArCamera = camera;
        Engine.Frame(0.1f);
        // The view direction from (3, 2, -6) to (-4, 8, 1) is (-7, 6, 7), of length √134, so the
        // quad's centre is expected 20 units along it.
        Near(new Vector3(3, 2, -6) + new Vector3(-7, 6, 7) * (20 / MathF.Sqrt(134)), filter.transform.position);
        Assert.Equal(camera.transform.rotation, filter.transform.rotation);
        float half = 20 * MathF.Tan(MathF.PI / 6);
        // With the 60° field of view, the half height at depth 20 is 20·tan 30° ≈ 11.55 and the
        // half width is 1.5 times that; vertex 2 is the top-right corner and vertex 0 the
        // bottom-left, in local space.
        Near(new Vector3(half * 1.5f, half, 0), filter.mesh.vertices[2]);
        Near(new Vector3(-half * 1.5f, -half, 0), filter.mesh.vertices[0]);
    }

    [Fact]
    public void SetsNoMeshWithoutCameraAndOnDestroyDestroysIt()
    {
        ArQuadMesh quad = filter.gameObject.AddComponent<ArQuadMesh>();
        Engine.Frame(0.1f);
        // No camera is set in the first frame, so no mesh is expected; a later frame with the
        // camera set must create one before OnDestroy can flag it.
        Assert.Null(filter.mesh);
        quad._mArCamera = camera;
        Engine.Frame(0.1f);
        quad.OnDestroy();
        Assert.True(filter.mesh.destroyed);
    }
}

public class CameraFollowAnimationTests : SceneTest
{
    private readonly Camera camera = Add<Camera>();
    private readonly CameraFollowAnimation follow = Add<Animator>().gameObject.AddComponent<CameraFollowAnimation>();

    public CameraFollowAnimationTests()
    {
        (follow.CamPos, follow.CamLookAtPos, follow.DelayTime, follow.DurationTime) = (new GameObject().transform, new GameObject().transform, 2, 5);
        follow.CamLookAtPos.position = new Vector3(0, 0, 50);
    }

    // CamPos goes to x = 1, 2, ... before frames of 1 s; gives the camera's x after each.
    private float[] Run(int frames) => Enumerable.Range(1, frames).Select(x =>
    {
        follow.CamPos.position = new Vector3(x, 0, 0);
        Engine.Frame(1f);
        return camera.transform.position.x;
    }).ToArray();

    [Fact]
    public void FollowsAfterTheDelayForTheDurationThenReleases()
    {
        follow.cam = camera;
        // Time.time equals x after each frame: the camera stays at 0 through time 3, copies CamPos
        // from time 4 to 9, then holds 9.
        Assert.Equal(new float[] { 0, 0, 0, 4, 5, 6, 7, 8, 9, 9, 9, 9 }, Run(12));
        // At the end the camera sits at (9, 0, 0) and looks at (0, 0, 50), along (-9, 0, 50) of
        // length √2581.
        Near(new Vector3(-9, 0, 50) * (1 / MathF.Sqrt(2581)), camera.transform.rotation * Vector3.forward);
    }

    [Fact]
    public void ConstFollowingStartsAtOnceAndNeverStops()
    {
        (follow.cam, follow.isConstFollowing) = (camera, true);
        // The first frame is skipped; from the second frame on, the camera is expected to match
        // CamPos exactly.
        Assert.Equal(new float[] { 2, 3, 4, 5, 6, 7, 8, 9, 10 }, Run(10).Skip(1));
    }

    [Fact]
    public void WithoutCamDrivesTheMainCameraUntilCloseAnim()
    {
        follow.isConstFollowing = true;
        // The test's camera is the only one, so Camera.main finds it.
        Assert.Equal(2, Run(2)[1]);
        follow.CloseAnim();
        // Run restarts CamPos at x = 1, yet the camera is expected to stay at 2.
        Assert.Equal(new float[] { 2, 2 }, Run(2));
    }
}

public class DelayTests : SceneTest
{
    private readonly Delay delay = Add<Delay>();

    public DelayTests() => delay.delayTime = 1.5f;

    private bool[] Shown(int frames) => Enumerable.Range(0, frames).Select(_ =>
    {
        Engine.Frame(0.5f);
        return delay.gameObject.activeInHierarchy;
    }).ToArray();

    [Fact]
    public void ShowsOnlyAfterTheDelay()
    {
        // With frames of 0.5 s and a delay of 1.5 s, the object is expected hidden at times 0.5
        // and 1.0 and shown from 1.5 on.
        Assert.Equal(new[] { false, false, true, true, true }, Shown(5));
    }

    [Fact]
    public void HidesAgainWhenReenabled()
    {
        Shown(3);
        delay.gameObject.SetActive(false);
        delay.gameObject.SetActive(true);
        // Toggling the object at time 1.5 is expected to restart the delay: hidden at 2.0 and 2.5,
        // shown again at 3.0.
        Assert.Equal(new[] { false, false, true, true }, Shown(4));
    }

    [Fact]
    public void StaysHiddenWhilePaused()
    {
        Time.timeScale = 0;
        // Time.time stays at 0, so the delay never passes; new bool[4] is four false values.
        Assert.Equal(new bool[4], Shown(4));
    }
}

public class EffUnTimeScalTests : SceneTest
{
    [Fact]
    public void PlaysOnUnscaledTimeWhilePaused()
    {
        ParticleSystem particles = Add<ParticleSystem>();
        particles.gameObject.AddComponent<EffUnTimeScal>();
        Time.timeScale = 0;
        for (int frame = 1; frame <= 3; ++frame)
        {
            Engine.Frame(0.5f);
            // The particles advance by the unscaled 0.5 s each frame, while scaled Time.time stays
            // at 0.
            Assert.Equal(0.5f * frame, particles.time);
            Assert.Equal(0, Time.time);
        }
    }
}
