using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

#region Documentation
/// <summary>
/// The way it works is simple. We get the map of Aircraft Parts data in the game core (not saved, but already loaded) and instinctiate
/// them at a certain position using a pseudo slider of items. Then, one part is being captured using a sub-render texture camera and
/// then is converted to an array of pixel renders and saved as a PNG file.
/// </summary>
#endregion
public class Screenshooter : MonoBehaviour
{
    [SerializeField]
    private Vector3 itemPosition; //Position of the item to capture

    [SerializeField]
    private Quaternion itemRotation; //Rotation of the item to capture

    [SerializeField]
    private float itemDistance; //All of the items to capture in a property then are spread out based on this value to position them correctly

    [SerializeField]
    private Camera mainCamera; //Main camera, camera of UI canvas

    [SerializeField]
    private Camera subCamera; //Camera to capture screenshots

    [SerializeField]
    private Vector3 cameraPositionOffset; //Because the items can have different sizes (body is the largest item), its better to offset its position relativel to the camera

    [SerializeField]
    private float transitionTime; //Wait time between screenshots

    protected int selectedItemIndex; //Current index of the mother instance that is currently being captured

    private List<AircraftPartData> aircraftPartsData; //Aircraft parts instance collected from the core game data to generate
    private List<GameObject> gameObjects; //List that contains the instances of the items in the game currently 
    private bool isTransitioning;

    private void Start()
    {
        // Resources are loaded here since this tool runs in its own scene without the normal game
        // start.
        GameCore.LoadResources();

        // Cache parts
        InstantiateItems();

        if (gameObjects.Count > 0)
        {
            selectedItemIndex = 0;
            // Places the camera on the first item before the first capture.
            ChangeItem();
        }

        StartCoroutine(TakeAllScreenshots()); //Coroutine to execute screenshots
    }

    //Makes instances of the aircraft parts data placing disabling their animator or rotating components
    private void InstantiateItems()
    {
        var position = 0f;

        if (gameObjects != null)
        {
            //To avoid visual effects being viewed in the background when rendering
            for (int i = gameObjects.Count - 1; i >= 0; i--)
            {
                 Destroy(gameObjects[i]);
            }
        }

        //Instantite for each aircraft part
        gameObjects = new List<GameObject>();
        aircraftPartsData = new List<AircraftPartData>();
        for (var i = 0; i < GameCore.AircraftPartsDB.PartList.Count; i++)
        {
            AircraftPartData part = GameCore.AircraftPartsDB.PartList[i];
            // Items are laid out along x, each itemDistance apart, with y and z from itemPosition;
            // e.g. a distance of 10 puts the third part at x = 20.
            var vector = new Vector3(position, itemPosition.y, itemPosition.z);
            GameObject item = Instantiate(part.GameObject);
            Animator anim = item.GetComponent<Animator>();
            RotatingObject rot = item.GetComponent<RotatingObject>();

            //Disable animations or rotations
            if(anim != null)
            {
                // Animation and rotation are disabled so every preview is taken in the same fixed
                // pose.
                anim.enabled = false;
            }
            
            if(rot != null)
            {
                rot.enabled = false;
            }

            //Move objects to specified positions
            item.transform.position = vector;
            item.transform.rotation = itemRotation;

            gameObjects.Add(item);
            aircraftPartsData.Add(part);
            position += itemDistance;
        }
    }

    //Goes to the next item, wrapping back to the first one at the end of the list
    private void NextItem()
    {
        if (selectedItemIndex < gameObjects.Count - 1)
        {
            selectedItemIndex++;
        }
        else
        {
            // Wrapping to 0 is what ends the capture loop, which runs while the index is above 0.
            selectedItemIndex = 0;
            //Ends the coroutine in the end resetting selected item position index to 0
        }

        ChangeItem();
    }

    //Change positions of the camera and game object being captured
    private void ChangeItem()
    {
        // Moves the main camera; the capture itself uses the sub camera.
        mainCamera.transform.position = gameObjects[selectedItemIndex].transform.position + cameraPositionOffset;
        mainCamera.transform.LookAt(gameObjects[selectedItemIndex].transform);
    }

    //Take all screenshots and save them to the images assets path in PNG format
    protected IEnumerator TakeAllScreenshots()
    {
        var path = Application.dataPath + "/Images/Previews/";

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        // Waits before the first capture so loaded items can settle.
        yield return new WaitForSeconds(transitionTime);
        // A do-while so the item at index 0 is captured once before the index check.
        do
        {
            var screenShotName = path + aircraftPartsData[selectedItemIndex].name + ".png";

            //Delete image if alread exists
            var currentImage = new FileInfo(screenShotName);
            if (currentImage.Exists)
            {
                // The old file is deleted first so the new image fully replaces it.
                File.Delete(screenShotName);
            }

            //Initialize render texture to capture screenshot of item
            var renderTexture = RenderTexture.GetTemporary(1024, 1024);
            subCamera.aspect = 1;
            subCamera.orthographic = true;

            var body = aircraftPartsData[selectedItemIndex] as AircraftBodyData;
            var wing = aircraftPartsData[selectedItemIndex] as AircraftWingsData;
            var weapon = aircraftPartsData[selectedItemIndex] as AircraftWeaponData;
            var shield = aircraftPartsData[selectedItemIndex] as AircraftShieldData;
            var special = aircraftPartsData[selectedItemIndex] as SpecialActionData;

            if (body != null)
            {
                // Orthographic size is half the visible height in world units, so larger parts get
                // larger sizes; Mecha parts need a wider view than other families.
                if (body.Family.Name == "Mecha")
                {
                    subCamera.orthographicSize = 4.6f;
                } else
                {
                    subCamera.orthographicSize = 3f;
                }
            } else if (wing != null)
            {
                subCamera.orthographicSize = 4f;
            }
            else if(weapon != null)
            {
                if(weapon.Family.Name == "Mecha")
                {
                    if(weapon.Slot == AircraftWeaponData.WeaponSlot.Primary)
                    {
                        subCamera.orthographicSize = 2f;
                    } else
                    {
                        subCamera.orthographicSize = 7f;
                    }
                }
                else
                {
                    subCamera.orthographicSize = 1.15f;
                }
            }
            else if (shield != null)
            {
                subCamera.orthographicSize = 5f;
            }
            else if (special != null)
            {
                subCamera.orthographicSize = 1f;
            }

            // Rendering by hand captures this frame at once instead of waiting for the normal
            // render.
            subCamera.targetTexture = renderTexture; //Immediatly render screenshot in texture
            subCamera.Render();

            // ReadPixels reads from the active render texture, so it must be set before reading.
            RenderTexture.active = renderTexture;

            //Write to .png in the selected path
            var image = new Texture2D(renderTexture.width, renderTexture.height);
            image.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            File.WriteAllBytes(screenShotName, image.EncodeToPNG());

            //Reset render texture to null
            subCamera.targetTexture = null;
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(renderTexture);
            Destroy(image);

            //Go to the next item
            NextItem();
            // Gives the camera move from NextItem time to apply before the next capture.
            yield return new WaitForSeconds(transitionTime);

        } while (selectedItemIndex > 0);

        //Done
        Debug.Log("Done!");
    }
}
