/*
 * Creates a one-second float tween, kills every tween and then that tween again, then creates a
 * fresh tween.
 */
using UnityEngine;
using DG.Tweening;

public class DoTweenTest : MonoBehaviour {

	void Start () {
        float fv = 0;
        var tw1 = DOTween.To(() => { return fv; }, x => { fv = x; }, 1f, 1f);
        DOTween.KillAll();
        tw1.Kill();
        tw1 = DOTween.To(() => { return fv; }, x => { fv = x; }, 1f, 1f);
	}
}
