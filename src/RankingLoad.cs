/*
 * Shows the saved records as a scrollable list. OnEnable loads RecordDataList and fills the
 * ScrollRect content with copies of the uiRecordData prefab. Update scrolls that content with
 * vertical menu input, and cancel loads the main menu scene. OnDisable clears the list and
 * detaches the cancel handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class RankingLoad : MonoBehaviour
{
    [SerializeField]
    private UIRecordData uiRecordData;
    [SerializeField]
    private float scrollSpeed;

    private ScrollRect scrollRect;
    private RectTransform scrollRectTransform;
    private float visibleAreaHeight;

    private void OnEnable()
    {
        this.scrollRect = GetComponentInChildren<ScrollRect>();
        this.scrollRectTransform = scrollRect.GetComponent<RectTransform>();
        this.visibleAreaHeight = scrollRectTransform.rect.height;

        GameCore.PlayerInput.Menu.Enable();
        // OnDisable detaches this handler again, so re-enabling the object does not leave two
        // handlers attached.
        GameCore.PlayerInput.Menu.Cancel.performed += PlayerCanceled;

        var recordDataList = RecordDataList.Load();

        this.DisplayRecordList(recordDataList);
    }

    private void Update()
    {
        Vector2 movement = Vector2.zero;
        Vector2 currentScrollPosition = this.scrollRect.content.anchoredPosition;

        if (GameCore.PlayerInput.Menu.Move.enabled)
            movement = GameCore.PlayerInput.Menu.Move.ReadValue<Vector2>();

        // The content moves against the input's y value; with scrollSpeed 500, input y 1 and a
        // 0.02 s frame, its anchored y drops by 10. No limit is applied here.
        if (movement.y != 0)
            this.scrollRect.content.anchoredPosition = new Vector2(
                currentScrollPosition.x,
                currentScrollPosition.y - (movement.y * scrollSpeed * Time.deltaTime));
    }

    public void DisplayRecordList(RecordDataList recordDataList)
    {
        // Destroy all elements in the content
        this.DestroyElementsInContent();

        // Display all records
        foreach (var recordData in recordDataList.List)
        {
            // Each copy is parented to the content and initialized with one record.
            Instantiate(this.uiRecordData.gameObject, this.scrollRect.content.transform).GetComponent<UIRecordData>().Initialize(recordData);
        }
    }

    void MoveInMenu(InputAction.CallbackContext obj)
    {
        
    }

    void PlayerCanceled(InputAction.CallbackContext obj)
    {
        TransitionManager.Instance?.SetNewScene((byte)GameCore.Scenes.MainMenu);
    }

    void DestroyElementsInContent()
    {
        // This removes every child of the content, walking from the last index to the first.
        for (int i = this.scrollRect.content.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(this.scrollRect.content.transform.GetChild(i).gameObject);
        }
    }

    private void OnDisable()
    {
        this.DestroyElementsInContent();

        GameCore.PlayerInput.Menu.Cancel.performed -= PlayerCanceled;
    }
}
