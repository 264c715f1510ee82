using UnityEngine;
using System.Collections;

/// <summary>
/// Shows a rare girl on the frame: it slides in from where the scene put it to slideInXPos, holds,
/// and slides back.
/// </summary>
public class PopFrame : MonoBehaviour {

    public float slideInXPos;
    public float slideTime;
    public float holdTime;

    private Vector3 outPos;

    void Awake() {
        outPos = gameObject.transform.position;
    }

    public void SlideWithGirlTag(string girlTag) {
        GetComponent<UISprite>().spriteName = girlTag;
        StartCoroutine(Slide());
    }

    private IEnumerator Slide() {
        float totalTime = slideTime * 2 + holdTime;
        float time = 0f;
        while (time < totalTime) {
            time += Time.deltaTime;
            // 0 is out, 1 is in: rising for slideTime, held, then falling for slideTime.
            float shown = System.Math.Max(0f, System.Math.Min(1f, System.Math.Min(time, totalTime - time) / slideTime));
            gameObject.transform.position = new Vector3(outPos.x + (slideInXPos - outPos.x) * shown, outPos.y, outPos.z);
            yield return null;
        }
    }
}
