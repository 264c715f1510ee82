using UnityEngine;

/// <summary>
/// Holds the game's start values, moves the hole, refills the timer and shows the game-over panel.
/// </summary>
public class MainGameScript : MonoBehaviour {

    public static MainGameScript Instance;

    public float StartSpeed;
    public int numFirstGirlsSpawn;
    public int StartFrequency;

    //タイマーが0になったらtrue
    public bool IsGameEnd;

    public HoleScript hole;
    public TimerScript timer;
    public GameObject GOPanel;

    void Awake() {
        Instance = this;
    }

    public void MoveHole(float y) {
        Vector3 holePos = hole.gameObject.transform.position;
        hole.gameObject.transform.position = new Vector3(holePos.x, y, holePos.z);
    }

    public void ReturnHole() {
        MoveHole(hole.StartHoleYPos);
    }

    public void TimerRecovery() {
        timer.RecoveryTime(1f);
    }

    public void AppearGOPanel() {
        GOPanel.SetActive(true);
    }
}
