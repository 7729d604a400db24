using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an avatar's icon; with no avatar the image is hidden.
/// </summary>
public class UIAvatar : MonoBehaviour
{
    [SerializeField] private Image avatarImage;

    public void Initialize(Avatar avatar)
    {
        avatarImage.sprite = avatar != null ? avatar.Icon : null;
        avatarImage.enabled = avatar != null;
    }
}
