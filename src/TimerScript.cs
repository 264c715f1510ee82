using UnityEngine;

/// <summary>
/// A gauge from 1 (full) to 0. At decrease percent p it empties in 1000 / p seconds; at 0 the game
/// ends.
/// </summary>
public class TimerScript : MonoBehaviour {

    public int decreasePercent;

    //残り時間をxのスケールで見せるバー
    public tk2dSprite timerBar;

    private float remainTime = 1f;

    public void setDefaultDecreasePercent(int percent) {
        decreasePercent = percent;
    }

    public void RecoveryTime(float time) {
        remainTime = System.Math.Min(1f, remainTime + time);
    }

    void Update() {
        if (remainTime <= 0f) {
            return;
        }
        remainTime -= decreasePercent / 1000f * Time.deltaTime;
        if (remainTime <= 0f) {
            remainTime = 0f;
            MainGameScript.Instance.IsGameEnd = true;
        }
        Vector3 barScale = timerBar.gameObject.transform.localScale;
        timerBar.gameObject.transform.localScale = new Vector3(remainTime, barScale.y, barScale.z);
    }
}
