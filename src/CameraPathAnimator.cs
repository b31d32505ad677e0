/*
 * Renders mCamera into an off-screen texture and shows that texture on a full-view quad drawn by a
 * child orthographic camera, so the scene can be faded by changing the quad's vertex-colour alpha.
 * Awake builds the texture, child camera and material, and Start builds the quad mesh. While
 * mAnimation plays, Update drives Time.timeScale from a curve and LateUpdate fires OnFinish once
 * near or at the clip's end. The fade coroutines step the shared alpha field frame by frame
 * through _Color, which rebuilds the mesh on every change.
 */
using UnityEngine;
using System.Collections;

public class CameraPathAnimator : MonoBehaviour
{
    public Camera mCamera;
    public Animation mAnimation;
    /// <summary>
    /// Maps the clip's playback time in seconds to a Time.timeScale value. The default single key
    /// at 0 gives 1 everywhere.
    /// </summary>
    public AnimationCurve mTimeScale = new AnimationCurve(new Keyframe(0, 1));
    public Transform[] EnermyPos;
    public Animation mAttackAnimation;
    public Animation[] mEnermyAnimation;
    public GameObject AttackEffect;
    public GameObject mEnermyEffect;
    public string[] mEnermyAniNames;
    public float FinishTimeBeforeAniEnd;
    /// <summary>
    /// Chooses the quad's UV layout in OnFill. False mirrors the image horizontally.
    /// </summary>
    public bool mForwrad = true;

    public delegate void VoidDelegate();
    public event VoidDelegate OnDamageHUD;
    public VoidDelegate OnFinish;
    
    /// <summary>
    /// Makes OnFill fire at most once per component lifetime. It is reset only in Start.
    /// </summary>
    bool isFinished;


    RenderTexture mRenderTexture;
    Material mat;
    public Camera renderCamera;
    Mesh mMesh;
    private Color color = Color.white;
    float alpha;
    
    void Awake()
    {
        // Width is fixed at 1024 and height follows the camera's aspect. For example, an aspect of
        // 16/9 gives 1024 by 576.
        mRenderTexture = new RenderTexture(1024, (int)(1024/mCamera.aspect), 24);
        mCamera.targetTexture = mRenderTexture;

        GameObject go = new GameObject();
        go.transform.parent = this.gameObject.transform;
        renderCamera = go.AddComponent<Camera>();
        renderCamera.orthographic = true;
        renderCamera.orthographicSize = 1;
        // The camera renders only layer 9, and its own object is put on that layer below, so it
        // sees just its quad.
        renderCamera.cullingMask = 1 << 9;
        // With near -2 and far 0, the visible depth band holds the quad's vertices at z = -1.
        renderCamera.farClipPlane = 0;
        renderCamera.nearClipPlane = -2;
        // Nothing is cleared, so the quad is drawn over whatever the other cameras have already
        // rendered.
        renderCamera.clearFlags = CameraClearFlags.Nothing;

        go.layer = 9;

        var filter = (renderCamera.gameObject.AddComponent<MeshFilter>());
        // mMesh is still null here. CreateMesh in Start assigns the real mesh to this filter.
        filter.mesh = mMesh;
        var render = (renderCamera.gameObject.AddComponent<MeshRenderer>());
        render.material = mat = new Material(Shader.Find("Unlit/Transparent Colored"));
        render.material.mainTexture = mRenderTexture;
    }

    private void CreateMesh()
    {
        mMesh = new Mesh();
        OnFill();
        var filter = (renderCamera.gameObject.GetComponent<MeshFilter>());
        filter.mesh = mMesh;
    }

    void OnFill()
    {
        if (null == mMesh)
        {
            return;
        }

        mMesh.Clear();
        float aspect = renderCamera.aspect;
        float pixelX = 1.0f;
        float pixelY = 1.0f;
        // Orthographic size 1 makes the view 2 units high and 2 × aspect wide, so these corners
        // fill it exactly. At an aspect of 2, x runs from -2 to 2.
        mMesh.vertices = new[]
        {
            new Vector3(-aspect * pixelX, -pixelY, -1),
            new Vector3(-aspect * pixelX,  pixelY, -1),
            new Vector3( aspect * pixelX,  pixelY, -1),
            new Vector3( aspect * pixelX, -pixelY, -1),
        };
        // The four vertices share one colour, so its alpha fades the whole quad evenly.
        mMesh.colors = new Color[] { _Color, _Color, _Color, _Color };
        mMesh.triangles = new[] { 0, 1, 2, 2, 3, 0 };
       
        if (mForwrad)
        {
            mMesh.uv = new[]
            {
            new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f)
            };
        }
        else
        {
            // Swaps the u coordinates of the forward layout, which mirrors the texture left to
            // right.
            mMesh.uv = new[]
            {
            new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f), new Vector2(0f, 0f)
            };
        }
    }

    void Start()
    {
        CreateMesh();
        isFinished = false;
    }

    public static void ResetParticleSystem(GameObject go)
    {
        // Called without the include-inactive flag, so particle systems on inactive objects are
        // not returned. OnShowAttackEffect activates the object first for that reason.
        ParticleSystem[] pss = go.GetComponentsInChildren<ParticleSystem>();
        foreach (var ps in pss)
        {
            // Clearing before Play restarts each system from empty instead of adding to particles
            // already alive.
            ps.Clear();
            ps.Play();
        }
    }

    void OnTimeScale(float scale)
    {
        Time.timeScale = scale;
    }

    void Update()
    {
        if (mAnimation.isPlaying)
        {
            // The curve is sampled at the clip's current time. Because this changes
            // Time.deltaTime, it also changes the speed of the alpha fades.
            Time.timeScale = mTimeScale.Evaluate(mAnimation[mAnimation.clip.name].time);
        }
    }

    void OnPostRender()
    {

    }

    void LateUpdate()
    {
        if (mAnimation.isPlaying && OnFinish != null && !isFinished)
        {
            // Fires once the remaining time is at most FinishTimeBeforeAniEnd. With a 3 s clip and
            // 0.5, that happens once time reaches 2.5.
            if (mAnimation[mAnimation.clip.name].length - mAnimation[mAnimation.clip.name].time <= FinishTimeBeforeAniEnd)
            {
                isFinished = true;
                OnFinish.Invoke();
            }
        }
        else if (!mAnimation.isPlaying && OnFinish != null && !isFinished)
        {
            isFinished = true;
            OnFinish.Invoke();
        }
    }

    void OnShowEnermyAnimation(int index)
    {
        if (mEnermyAnimation != null)
        {
            foreach (var item in mEnermyAnimation)
            {
                // Every enemy plays the same clip name. An index past the end of mEnermyAniNames,
                // or an empty name, plays nothing.
                if (mEnermyAniNames.Length > index && !string.IsNullOrEmpty(mEnermyAniNames[index]))
                {
                    item.Play(mEnermyAniNames[index]);
                }
            }
        }
    }

    void OnShowEnermyEffect()
    {
        if (null != mEnermyEffect)
        {
            // Clones the template under the same parent with the same local transform and leaves
            // the template itself untouched, so each call adds a new copy.
            GameObject go = GameObject.Instantiate(mEnermyEffect) as GameObject;
            go.name = mEnermyEffect.name;
            go.transform.parent = mEnermyEffect.transform.parent;
            go.transform.localPosition = mEnermyEffect.transform.localPosition;
            go.transform.localScale = mEnermyEffect.transform.localScale;
            go.transform.localRotation = mEnermyEffect.transform.localRotation;
            go.SetActive(true);
        }
    }

    void OnShowDamageHUD()
    {
        if (OnDamageHUD != null)
        {
            OnDamageHUD();
        }
    }

    void OnShowAttackEffect()
    {
        if (null != AttackEffect)
        {
            AttackEffect.SetActive(true);
            ResetParticleSystem(AttackEffect);
        }
    }

    void OnDestroy()
    {
        OnDamageHUD = null;
        // Releases the texture, material and mesh created in code, and drops all OnDamageHUD
        // subscribers.
        Destroy(mRenderTexture);
        Destroy(mat);
        Destroy(mMesh);
    }

    Color _Color
    {
        get { return color; }
        // Each assignment rebuilds the whole mesh through OnFill, once per frame during a fade.
        set
        {
            color = value;
            OnFill();
        }
    }

    IEnumerator AlphaTimer(float time, bool Asc, float EventTime, VoidDelegate OnTime)
    {
        // Both alpha and percent advance by deltaTime / time each frame, so they reach 1 after
        // about `time` scaled seconds.
        float rate = 1 / time;
        float percent = 0;
        // Clamps the event to a fraction of the fade in [0, 1]. For example, time 2 and EventTime
        // 0.5 give 0.25, so OnTime fires on the first frame at a quarter of the fade.
        float TriggerPercent = (EventTime / time < 0) ? 0 : (EventTime / time > 1) ? 1 : (EventTime / time);
        bool isTriggered = false;
        if (Asc)
        {
            alpha = 0;
            // Stops on the first frame alpha reaches or passes 1, so the last written alpha can
            // slightly exceed 1.
            while (alpha < 1)
            {
                alpha += Time.deltaTime * rate;
                Color _col = _Color;
                _col.a = alpha;
                _Color = _col;

                percent += Time.deltaTime * rate;
                if (OnTime != null && percent >= TriggerPercent && !isTriggered) { isTriggered = true; OnTime.Invoke(); }
                yield return 1;
            }
        }
        else
        {
            alpha = 1;
            while (alpha > 0)
            {
                alpha -= Time.deltaTime * rate;
                Color _col = _Color;
                _col.a = alpha;
                _Color = _col;

                percent += Time.deltaTime * rate;
                if (OnTime != null && percent >= TriggerPercent && !isTriggered) { isTriggered = true; OnTime.Invoke(); }
                yield return 1;
            }
        }
    }

    IEnumerator AlphaTimer(float time, bool Asc)
    {
        float rate = 1 / time;
        if (Asc)
        {
            alpha = 0;
            while (alpha < 1)
            {
                alpha += Time.deltaTime * rate;
                Color _col = _Color;
                _col.a = alpha;
                _Color = _col;
                yield return 1;
            }
        }
        else
        {
            alpha = 1;
            while (alpha > 0)
            {
                alpha -= Time.deltaTime * rate;
                Color _col = _Color;
                _col.a = alpha;
                _Color = _col;
                yield return 1;
            }
        }
    }


    public void StartTarCamFadeOut(float time, float EventTime, VoidDelegate OnTime)
    {
        StartCoroutine(TarCamFadeOut(time, EventTime, OnTime));
    }

    public IEnumerator TarCamFadeOut(float time, float EventTime, VoidDelegate OnTime)
    {
        NGUIDebug.Log("Start TarCamFadeOut");
        // The clone copies mCamera's settings, including its target texture, which is cleared
        // below so the clone draws to the screen.
        Camera BgColorCamera = GameObject.Instantiate(mCamera) as Camera;
        BgColorCamera.depth = mCamera.depth - 1;
        BgColorCamera.backgroundColor = Color.white;
        // With an empty culling mask and one depth lower, the clone paints only a white background
        // behind the quad.
        BgColorCamera.cullingMask = 0;
        BgColorCamera.transform.parent = mCamera.transform;
        BgColorCamera.transform.localPosition = Vector3.zero;
        BgColorCamera.transform.localScale = Vector3.one;
        BgColorCamera.transform.localRotation = Quaternion.identity;
        BgColorCamera.gameObject.SetActive(true);
        BgColorCamera.targetTexture = null;

        mCamera.gameObject.SetActive(true);

        if (EventTime < 0) { EventTime = 0; }
        if (EventTime > time) { EventTime = time; }

        NGUIDebug.Log("Start AlphaTimer");
        // Raises the quad's alpha from 0 to 1, so the rendered scene replaces the white
        // background. OnTime fires at the clamped EventTime.
        yield return StartCoroutine(AlphaTimer(time, true, EventTime, OnTime));
        NGUIDebug.Log("End AlphaTimer");
        BgColorCamera.gameObject.SetActive(false);
        GameObject.Destroy(BgColorCamera.gameObject);
        NGUIDebug.Log("Destory BgColorCamera");
    }

    public void StartCrossFadePro(Camera cam1, Camera cam2, float time, VoidDelegate OnFadeEnd)
    {
        StartCoroutine(CrossFadePro(cam1, cam2, time, OnFadeEnd));
    }

    public IEnumerator CrossFadePro(Camera cam1, Camera cam2, float time, VoidDelegate OnFadeEnd)
    {
        cam1.gameObject.SetActive(true);
        cam2.gameObject.SetActive(true);
        // Lowers the quad's alpha from 1 to 0, then runs OnFadeEnd once the fade has finished.
        yield return StartCoroutine(AlphaTimer(time, false));
        if (OnFadeEnd != null) { OnFadeEnd.Invoke(); }
    }
}
