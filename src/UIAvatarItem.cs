using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One tile of the avatar grid. Clicking or submitting the Button on the same object raises
/// Clicked.
/// </summary>
[RequireComponent(typeof(Button))]
public class UIAvatarItem : MonoBehaviour
{
    [SerializeField] private Image avatarImage;

    public event Action Clicked;

    /// <summary>
    /// The avatar shown on the tile.
    /// </summary>
    public Avatar AvatarData { get; private set; }

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() => Clicked?.Invoke());
    }

    public void Initialize(Avatar avatar)
    {
        AvatarData = avatar;
        avatarImage.sprite = avatar != null ? avatar.Icon : null;
    }
}
