/*
 * Holds references to one booster button's visual parts and its booster data, which
 * FriendBoosterController fills in and switches between the selected and unselected looks.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendBoosterUIElement : MonoBehaviour
{
    public Transform myTransform;
    public Button button;
    public Image image;
    public Text costText;
    public HorizontalLayoutGroup costLayoutGroup;
    public GameObject check;
    public GameObject coinImageGameObject;
    public GameObject particle;
    public FriendBoosterScriptableObject friend;
}
