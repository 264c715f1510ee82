using UnityEngine;
using System.Collections;

/// <summary>
/// Moves a girl down Speed pixels a frame, fades her out when tapped, and drops her into the hole.
/// Either way she goes back to the pool by becoming inactive.
/// </summary>
public class GirlMoveComp : MonoBehaviour {

    //マイナスなら上に動く
    public float Speed;

    public bool Fading;

    void Update() {
        Vector3 pos = gameObject.transform.position;
        gameObject.transform.position = new Vector3(pos.x, pos.y - Speed, pos.z);

        //穴に落ちた女の子はスコアなしでプールに戻る
        if (!Fading && gameObject.transform.position.y <= MainGameScript.Instance.hole.HoleTopYPos) {
            gameObject.SetActive(false);
        }
    }

    public void StartFadeOut(float time) {
        Fading = true;
        StartCoroutine(FadeOut(time));
    }

    private IEnumerator FadeOut(float time) {
        tk2dSprite sprite = GetComponent<tk2dSprite>();
        float originalTime = time;
        while (time > 0) {
            time -= Time.deltaTime;
            sprite.color = Color.Lerp(new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f), new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f), time / originalTime);
            yield return null;
        }
        gameObject.SetActive(false);
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f);
        Fading = false;
    }
}
