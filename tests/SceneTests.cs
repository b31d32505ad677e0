/*
 * Runs the scene scripts on stepped frames. Engine.Step advances one frame, and Engine.Run steps
 * until its condition holds. Most tests build a CameraPathAnimator through Animator and check its
 * render-to-texture view, its time-scale curve and finish callback, the handlers its animation
 * events reach, and its fades. The rest cover MouseTest, DoTweenTest and SetUnActive.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;

// The scene scripts as the player loop runs them; animation events come through SendMessage.
public class SceneTests
{
    readonly Device device = new Device();
    int finished;

    // Built inactive as a scene holds it, its fields set, then activated.
    CameraPathAnimator Animator(float finishBefore = 0, bool forward = true)
    {
        GameObject go = new GameObject("animator");
        go.SetActive(false);
        CameraPathAnimator a = go.AddComponent<CameraPathAnimator>();
        a.mCamera = new GameObject("view").AddComponent<Camera>();
        a.mCamera.aspect = 2;
        a.mAnimation = go.AddComponent<Animation>();
        // A one-second clip, so the path ends after about a second of scaled time.
        a.mAnimation.clip = new AnimationClip { name = "path", length = 1 };
        // Time scale runs from 0.5 at the clip's start to 2 at its end.
        a.mTimeScale = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(1, 2));
        a.FinishTimeBeforeAniEnd = finishBefore;
        a.mForwrad = forward;
        // Adds 1 when OnFinish fires while the animation still plays and 100 when it fires after
        // it stopped, so the totals tell early finishing from finishing at the end.
        a.OnFinish = () => finished += a.mAnimation.isPlaying ? 1 : 100;
        go.SetActive(true);
        // One step lets the component's start-up run before the test looks at it.
        Engine.Step();
        return a;
    }

    [Fact]
    public void ViewDrawsIntoATextureShownOnAFullScreenQuadOnLayer9()
    {
        CameraPathAnimator a = Animator(forward: false);
        // Aspect 2 gives a width of 2 × 512 = 1024 over a height of 512.
        Assert.Equal((1024, 512), (a.mCamera.targetTexture.width, a.mCamera.targetTexture.height));
        Camera view = a.renderCamera;
        // Layer 9 and mask 1 << 9 = 512 mean the view camera draws only its own quad.
        Assert.Equal((9, 1 << 9, true, 1f, CameraClearFlags.Nothing), (view.gameObject.layer, view.cullingMask, view.orthographic, view.orthographicSize, view.clearFlags));
        Assert.Same(a.mCamera.targetTexture, view.GetComponent<MeshRenderer>().material.mainTexture);
        Mesh quad = view.GetComponent<MeshFilter>().mesh;
        // Half-size 1 with the quad spanning ±aspect by ±1 makes it fill the view; with forward
        // false, the bottom-left corner takes u 1, so the picture is mirrored left to right.
        Assert.Equal(new Vector3(-view.aspect, -1, -1), quad.vertices[0]);
        Assert.Equal(new Vector3(view.aspect, 1, -1), quad.vertices[2]);
        Assert.Equal(new Vector2(1, 0), quad.uv[0]);

        RenderTexture texture = a.mCamera.targetTexture;
        Material material = view.GetComponent<MeshRenderer>().material;
        Object.Destroy(a.gameObject);
        Engine.Step();
        // Destroyed Unity objects test as false, so the texture, material and mesh are expected to
        // be destroyed with the animator.
        Assert.False(texture || material || quad);
    }

    [Fact]
    public void TimeScaleFollowsTheCurveAndOnFinishFiresOnce()
    {
        // Finishing 0.5 before the end of the one-second clip fires OnFinish while it still plays,
        // so finished becomes 1; the later animator with 0 fires after the clip stops, giving 100.
        CameraPathAnimator a = Animator(0.5f);
        float time = a.mAnimation["path"].time;
        Engine.Step();
        Assert.Equal(a.mTimeScale.Evaluate(time), Time.timeScale);
        // Unequal to the curve's start value shows the scale followed the animation time and did
        // not stay at 0.5.
        Assert.NotEqual(0.5f, Time.timeScale);
        Engine.Run(3, () => !a.mAnimation.isPlaying);
        Engine.Step();
        Assert.Equal(1, finished);

        Object.Destroy(a.gameObject);
        finished = 0;
        a = Animator();
        Engine.Run(3, () => !a.mAnimation.isPlaying);
        Engine.Step();
        Assert.Equal(100, finished);
    }

    [Fact]
    public void AnimationEventsPlayEnemiesCopyTheEffectRaiseTheHudAndSetTimeScale()
    {
        CameraPathAnimator a = Animator();
        a.mEnermyAnimation = new[] { new GameObject().AddComponent<Animation>(), new GameObject().AddComponent<Animation>() };
        a.mEnermyAniNames = new[] { "idle", "hit", "" };
        foreach (Animation e in a.mEnermyAnimation)
        {
            e.clip = new AnimationClip { name = "hit", length = 1 };
        }
        // Index 3 lies past the names and index 2 names the empty string, so neither starts the
        // enemies; index 1, "hit", matches their clips.
        a.gameObject.SendMessage("OnShowEnermyAnimation", 3);
        a.gameObject.SendMessage("OnShowEnermyAnimation", 2);
        Assert.DoesNotContain(a.mEnermyAnimation, e => e.isPlaying);
        a.gameObject.SendMessage("OnShowEnermyAnimation", 1);
        Assert.All(a.mEnermyAnimation, e => Assert.True(e.isPlaying));

        GameObject parent = new GameObject("parent");
        a.mEnermyEffect = new GameObject("effect");
        a.mEnermyEffect.transform.parent = parent.transform;
        a.mEnermyEffect.transform.localPosition = new Vector3(1, 2, 3);
        a.mEnermyEffect.SetActive(false);
        a.gameObject.SendMessage("OnShowEnermyEffect");
        // GetComponentsInChildren skips inactive objects, so Single finds only the active copy,
        // which keeps the name and local position of the inactive original.
        Transform copy = parent.GetComponentsInChildren<Transform>().Single(t => t.name == "effect");
        Assert.Equal(new Vector3(1, 2, 3), copy.localPosition);
        Assert.False(a.mEnermyEffect.activeSelf);

        int hud = 0;
        a.OnDamageHUD += () => hud++;
        a.gameObject.SendMessage("OnShowDamageHUD");
        Assert.Equal(1, hud);

        a.AttackEffect = new GameObject("attack");
        a.AttackEffect.SetActive(false);
        ParticleSystem particles = a.AttackEffect.AddComponent<ParticleSystem>();
        particles.particleCount = 5;
        a.gameObject.SendMessage("OnShowAttackEffect");
        // The attack effect is expected to be switched on, cleared to 0 particles and played.
        Assert.Equal((true, 0, true), (a.AttackEffect.activeSelf, particles.particleCount, particles.isPlaying));

        a.gameObject.SendMessage("OnTimeScale", 0.25f);
        Assert.Equal(0.25f, Time.timeScale);
    }

    [Fact]
    public void FadesPutAWhiteBackdropBehindFadeTheQuadInThenOut()
    {
        CameraPathAnimator a = Animator();
        float alphaAtTime = -1;
        // alphaAtTime starts at -1, so one call leaves exactly the quad's alpha, and InRange 1 to
        // 1.1 shows a single call at a nearly opaque quad; a second call would push it past 2.
        a.StartTarCamFadeOut(1, 5, () => alphaAtTime += 1 + a.renderCamera.GetComponent<MeshFilter>().mesh.colors[0].a);
        // The second camera under mCamera is the backdrop: drawn first at depth -1, culling
        // nothing, cleared white, straight to the screen.
        Camera backdrop = a.mCamera.GetComponentsInChildren<Camera>()[1];
        Assert.Equal((-1f, 0, Color.white, null), (backdrop.depth, backdrop.cullingMask, backdrop.backgroundColor, backdrop.targetTexture));
        // The backdrop is expected to be removed once the fade ends, leaving mCamera alone.
        Assert.True(Engine.Run(3, () => a.mCamera.GetComponentsInChildren<Camera>().Length == 1));
        Assert.InRange(alphaAtTime, 1, 1.1f);

        bool ended = false;
        // A half-second cross fade is expected to end with the quad fully transparent.
        a.StartCrossFadePro(a.mCamera, a.renderCamera, 0.5f, () => ended = true);
        Assert.True(Engine.Run(3, () => ended));
        Assert.True(a.renderCamera.GetComponent<MeshFilter>().mesh.colors[0].a <= 0);
    }

    [Fact]
    public void MouseTestShowsTheColliderUnderTheMouse()
    {
        GameObject eye = new GameObject { tag = "MainCamera" };
        eye.AddComponent<Camera>().orthographic = true;
        new GameObject("target") { transform = { localPosition = new Vector3(2, 0, 0) } }.AddComponent<Collider2D>();
        new GameObject().AddComponent<MouseTest>();
        // At orthographic half-height 5 on a 16:9 screen, the half-width is 5 × 16 / 9 ≈ 8.89, so
        // x 2 sits at (1 + 2 / 8.89) / 2 ≈ 0.61 of the width, on the target.
        Input.mousePosition = new Vector3(Screen.width * (1 + 2 / (5 * 16f / 9)) / 2, Screen.height / 2f, 0);
        Engine.Step();
        Assert.Equal("target", GUI.shown);
        // Moving to the corner, away from any collider, is expected to keep the last shown name.
        Input.mousePosition = Vector3.zero;
        Engine.Step();
        Assert.Equal("target", GUI.shown);
    }

    [Fact]
    public void DoTweenTestLeavesOneTweenLive()
    {
        new GameObject().AddComponent<DoTweenTest>();
        Engine.Step();
        Assert.Equal(1, DOTween.TotalPlayingTweens());
    }

    [Fact]
    public void SetUnActiveHidesAndShowsItsObjectWithItsChildren()
    {
        SetUnActive hider = new GameObject().AddComponent<SetUnActive>();
        GameObject child = new GameObject();
        child.transform.parent = hider.transform;
        // Deactivating the object leaves the child's own flag set but makes it inactive in the
        // hierarchy.
        hider.SetUnactive();
        Assert.False(child.activeInHierarchy);
        hider.SetActive();
        Assert.True(child.activeInHierarchy);
    }
}
