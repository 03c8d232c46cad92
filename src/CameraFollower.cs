/*
 * Moves an orthographic camera smoothly after the player and keeps its view inside the level
 * field. It waits until gameplayVars.playerMoveFinished has been true once. The first active step
 * runs DefineMaxSize a single time to read the field bounds, pick the limiting axis and the
 * largest zoom, and pass the min and max size to SlidersAndDropdown.InitCamera.
 */
using UnityEngine;

public class CameraFollower : MonoBehaviour
{
    GameObject player;

    Camera cam;
    public Vector2 fr;
    public Vector2 to;
    public GameObject joyPosSetter;

    bool inited = false;

    public float smoothing = 2f;
    public float minSize = 2f;
    public float fieldHeight;
    public float fieldWidth;
    public bool clampWidth;
    public bool clampHeight;
    public float camWidth;
    public float camHeight;
    public float maxSize;

    bool definedMaxSize = false;

    /// <summary>
    /// camHeight and camWidth are half-extents of the view, derived from the orthographic size and
    /// the screen aspect.
    /// </summary>
    public void GetWH()
    {
        camHeight = cam.orthographicSize;
        camWidth = camHeight * ((float)Screen.width / (float)Screen.height);
    }

    private void Awake()
    {
        cam = GetComponent<Camera>();
    }

    void FixedUpdate()
    {
        if(FieldCeller.fieldInstance.gameplayVars.playerMoveFinished == true)
        {
            inited = true;
        }
        if (inited)
        {
            DefineMaxSize();
            GetWH();
            float posx = transform.position.x;
            float posy = transform.position.y;
            float pposx = player.transform.position.x;
            float pposy = player.transform.position.y;
            // The Lerp factor is a fraction per step: smoothing 2 with a 0.02 physics step covers
            // 4% of the remaining distance.
            posx = Mathf.Lerp(posx, pposx, smoothing * Time.deltaTime);
            posy = Mathf.Lerp(posy, pposy, smoothing * Time.deltaTime);
            // When the view covers the padded field on an axis, the camera is centred on that axis
            // instead of following the player.
            if (camHeight >= fieldHeight / 2)
            {           
                posy = (to.y + fr.y)/2;
            }
            if (camWidth >= fieldWidth / 2)
            {                
                posx = (to.x + fr.x) / 2 ;
            }         
            if (clampWidth)
            {
                // The clamps keep the view edges within the field bounds widened by 1.5, the same
                // margin as the padding of 3 added in DefineMaxSize.
                posx = Mathf.Clamp(posx, fr.x - 1.5f + camWidth, to.x + 1.5f - camWidth);
                if(cam.orthographicSize < fieldHeight/2)
                {
                    posy = Mathf.Clamp(posy, fr.y - 1.5f + camHeight, to.y + 1.5f - camHeight);
                }
            }
         
            if (clampHeight)
            {
                posy = Mathf.Clamp(posy, fr.y - 1.5f + camHeight, to.y + 1.5f - camHeight);
                if (cam.orthographicSize < fieldWidth * Screen.height / Screen.width / 2)
                {
                    posx = Mathf.Clamp(posx, fr.x - 1.5f + camWidth, to.x + 1.5f - camWidth);
                }
            }
          
            transform.position = new Vector3(posx, posy, transform.position.z);
        }
    }

    void DefineMaxSize()
    {
        if(definedMaxSize)
        {
            return;
        }
        player = GameManager.instance.Player;
        transform.position = new Vector3(player.transform.position.x, player.transform.position.y, transform.position.z);
        fr = FieldCeller.fieldInstance.levelScript.START_FROM_VECTOR;
        to = FieldCeller.fieldInstance.levelScript.END_AT_VECTOR;
        fieldHeight = System.Math.Abs(to.y - fr.y) + 3;
        fieldWidth = System.Math.Abs(to.x - fr.x) + 3;
        // Example on a 1920x1080 screen: bounds from 0,0 to 17,7 give a width of 20 and a height
        // of 10. Since 20 × 0.5625 = 11.25 ≥ 10, width is the limit, and maxSize = 20 / 1.778 / 2
        // ≈ 5.63, the size at which the view spans the padded width.
        if (fieldHeight <= fieldWidth * ((float)Screen.height / (float)Screen.width))
        {
            clampWidth = true;
            clampHeight = false;
        }
        else
        {
            clampWidth = false;
            clampHeight = true;
        }
        if (clampHeight)
        {
            maxSize = fieldHeight / 2;
        }
        if (clampWidth)
        {
            maxSize = fieldWidth / ((float)Screen.width / (float)Screen.height) / 2;
        }
        GetWH();
        definedMaxSize = true;
        Camera.main.orthographicSize = maxSize;
        FindObjectOfType<SlidersAndDropdown>().InitCamera(minSize, maxSize);
    }

}
