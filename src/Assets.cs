/*
 * Holds sprites and sounds assigned in the inspector. Instance fetches the component from the
 * "Assets" singleton prefab.
 */
using UnityEngine;

public class Assets : SingletonPrefab {

    [System.Serializable]
    public class PlayerSuccessSound {
        public AudioClip[] variants;
    }

    /// <summary>
    /// One sprite per player type, with the array sized by PlayerType.NUM_OF.
    /// </summary>
    public Sprite[] sprPlayerTypes = new Sprite[(int)GameSameScreenMultiplayerTeamed.PlayerType.NUM_OF];
    public PlayerSuccessSound[] audioPlayerSuccess;
    public AudioClip audioPlayerFail;
    public AudioClip audioNewRound, audioRoundStart, audioRoundEnd;
    public Sprite sprScoreForVictory;
    public Sprite sprHighscore;
    public Sprite[] sprRoundDuration;

    public static Assets Instance {
        get {
            return GetSingletonPrefabComponent<Assets>("Assets");
        }
    }
}
