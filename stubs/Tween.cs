// Stand-in for the tween extension that the game's scripts call on GameObject: ScaleTo only, with
// its one ease, linear. It runs on the engine stand-in's coroutines.
using System.Collections;
using UnityEngine;

public enum EaseType {
    linear
}

public static class TweenExtensions {
    /// <summary>
    /// Waits delay seconds, then scales the object from its scale at that moment to scale over time
    /// seconds.
    /// </summary>
    public static void ScaleTo(this GameObject target, Vector3 scale, float time, float delay, EaseType easeType) {
        EngineLoop.StartCoroutine(Scale(target.transform, scale, time, delay));
    }

    private static IEnumerator Scale(Transform target, Vector3 scale, float time, float delay) {
        for (; delay > 0f; delay -= Time.deltaTime) {
            yield return null;
        }
        Vector3 from = target.localScale;
        float elapsed = 0f;
        while (elapsed < time) {
            elapsed += Time.deltaTime;
            float t = System.Math.Min(1f, elapsed / time);
            target.localScale = new Vector3(from.x + (scale.x - from.x) * t, from.y + (scale.y - from.y) * t, from.z + (scale.z - from.z) * t);
            yield return null;
        }
    }
}
