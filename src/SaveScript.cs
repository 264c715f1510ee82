using UnityEngine;

/// <summary>
/// Keeps which rare girls were found, with PlayerPrefs.
/// </summary>
public class SaveScript : MonoBehaviour {

    public const string boolKikiKey = "boolKiki";
    public const string boolMagikaKey = "boolMagika";
    public const string boolMikuKey = "boolMiku";

    public void RecordRare(string key, bool found) {
        PlayerPrefs.SetInt(key, found ? 1 : 0);
        PlayerPrefs.Save();
    }
}
