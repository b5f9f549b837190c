/*
 * Serialized references to one entry's profile image, score text and name text; it holds no logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendPanel : MonoBehaviour {
    public Image profileImage;
    public Text scoreText;
    public Text nameText;
}
