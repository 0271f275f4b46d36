/*
 * Scales and repositions GUI objects laid out for a 1280x768 reference screen so they fit the
 * actual screen. In Start, if enableResize is set and either screen dimension is below the
 * reference, each objectToResize has its x and y local scale and its EZScreenPlacement position
 * multiplied by the screen-to-reference ratios. The onlyReposition objects get just the position
 * change, and the statPanel tree is walked by Traverse. Whenever enableResize is set, the joystick
 * GUITextures get pixel insets scaled from fixed reference rects, and the results are passed to
 * PlayerMain and to each Joystick component.
 */
using UnityEngine;

public class resizeGUI : MonoBehaviour {
    public bool enableResize = true;
    public Transform[] objectToResize;  // objects that that will be resized
    int totalObjects;
    public Transform[] onlyReposition;  // position objects that should not be resized
    int totalReposition;
    public GameObject leftJoystick;
    public GameObject rightJoystick;
    public GameObject statPanel;  // transform all objects in this tree
    int originalWidth; // the original width, reference guis were designed for
    int originalHeight; // the original height, reference guis were designed for
    int screenWidth; // the actual width on player's device
    int screenHeight; // the actual height on player's device
    /// <summary>
    /// Fetched on first need from GameManager.playerTransform, then shared by the resize loop and
    /// the left joystick block.
    /// </summary>
    PlayerMain playerScript;

    // Use this for initialization
    void Start() {
        // check whether enableResize is true
        if (!enableResize) {
            // Returning here also skips the joystick inset updates at the end of Start.
            return;
        }
            // cache objectsToResize length
        totalObjects = objectToResize.Length;
        // cache onlyReposition length
        totalReposition = onlyReposition.Length;

        // Every ratio below is screen size over these values; an 800x480 screen gives 0.625 on
        // both axes.
        originalWidth = 1280;
        originalHeight = 768;
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        // check whether we need to resize
        if (screenWidth < originalWidth || screenHeight < originalHeight) {
            // loop through each object to resize
            for (int i = 0; i < totalObjects; i++) {
                // With localScale.x of 1 on an 800-wide screen this gives 800 * 1 / 1280 = 0.625;
                // z is left unchanged.
                float newWidthScale = screenWidth * objectToResize [i].localScale.x / originalWidth;
                float newHeightScale = screenHeight * objectToResize [i].localScale.y / originalHeight;

                Vector3 newScale = new Vector3 (newWidthScale, newHeightScale, objectToResize [i].localScale.z);
                objectToResize [i].localScale = newScale;

                // pass resized jbtexture width and height to playerMain, so we have correct sizes for touch detection
                if (leftJoystick != null && i == 1) {
                    // Only index 1 reaches here, and only when a left joystick is assigned.
                    if(playerScript == null)
                        playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
                    // The touch sizes are scaled by the same ratios as the texture, so 200 becomes
                    // 800 * 200 / 1280 = 125 on an 800-wide screen.
                    playerScript.jBTextureW = screenWidth * playerScript.jBTextureW / originalWidth;
                    playerScript.jBTextureH = screenHeight * playerScript.jBTextureH / originalHeight;
                }
          
                EZScreenPlacement screenPlace = objectToResize [i].GetComponent<EZScreenPlacement> ();
            
                //position correctly
                if (screenPlace != null) {
                    // Position is scaled by the same ratios, then PositionOnScreen is called so
                    // the new value is applied.
                    screenPlace.screenPos.x = screenPlace.screenPos.x * screenWidth / originalWidth;
                    screenPlace.screenPos.y = screenPlace.screenPos.y * screenHeight / originalHeight;
                    screenPlace.PositionOnScreen ();
                }
            }
        
            // loop through each object to reposition
            if (totalReposition > 0) {
                // These objects keep their scale; only their screen position is scaled.
                for (int i = 0; i < totalReposition; i++) {
                    EZScreenPlacement screenPlace = onlyReposition [i].GetComponent<EZScreenPlacement> ();
                
                    //position correctly
                    if (screenPlace != null) {
                        screenPlace.screenPos.x = screenPlace.screenPos.x * screenWidth / originalWidth;
                        screenPlace.screenPos.y = screenPlace.screenPos.y * screenHeight / originalHeight;
                        screenPlace.PositionOnScreen ();
                    }
                }
            }

            if (statPanel != null) {
                // The whole statPanel hierarchy is scaled, the root included.
                Traverse (statPanel);
            }
        }
        // This runs even when the screen is at or above the reference, so on a 1920-wide screen x
        // grows from 70 to 105.
        if (leftJoystick != null) {
            //						    x      y	   w      h
            // original pixelInsetRect(70,   60,   100,   100)
            GUITexture gT = leftJoystick.GetComponent<GUITexture> ();
            // At 800x480 this rect becomes (43.75, 37.5, 62.5, 62.5).
            float x = 70;
            float y = 60;
            float w = 100;
            float h = 100;
            float newX = screenWidth * x / originalWidth;
            float newY = screenHeight * y / originalHeight;
            float newW = screenWidth * w / originalWidth;
            float newH = screenHeight * h / originalHeight;
            gT.pixelInset = new Rect(newX, newY, newW, newH);
            if(playerScript == null)
                playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
            // PlayerMain receives the scaled joystick size, separate from the jBTexture sizes set
            // in the loop.
            playerScript.jTextureW = newW;
            playerScript.jTextureH = newH;
            // refresh joystick pixelinset
            Joystick joyCon = leftJoystick.GetComponent<Joystick>();
            // This runs after the new pixelInset is assigned above.
            joyCon.reAssignPixelInset();
        }
        // Unlike the left joystick, this block writes nothing to PlayerMain.
        if (rightJoystick != null) {
            //						    x      y	   w      h
            // original pixelInsetRect(-146,  45, 	100,   100)
            GUITexture gT = rightJoystick.GetComponent<GUITexture> ();
            float x = -146;
            float y = 45;
            float w = 100;
            float h = 100;
            // The reference x is an offset from the right edge, so it is scaled and then
            // screenWidth is added: at 800 wide, -146 becomes -91.25 + 800 = 708.75.
            float newX = screenWidth * x / originalWidth + screenWidth;
            float newY = screenHeight * y / originalHeight;
            float newW = screenWidth * w / originalWidth;
            float newH = screenHeight * h / originalHeight;
            gT.pixelInset = new Rect(newX, newY, newW, newH);
            // refresh joystick pixelinset
            Joystick joyCon = rightJoystick.GetComponent<Joystick>();
            joyCon.reAssignPixelInset();
        }
    }
    /// <summary>
    /// Depth-first walk over obj and all its descendants; an object named "Stats" is not scaled,
    /// but its children still are.
    /// </summary>
    void Traverse(GameObject obj) {
        if (obj.name != "Stats") {
            Transform thisTransform = obj.GetComponent<Transform> ();
            if (thisTransform != null) {
                float newWidthScale = screenWidth * thisTransform.localScale.x / originalWidth;
                float newHeightScale = screenHeight * thisTransform.localScale.y / originalHeight;
                Vector3 newScale = new Vector3 (newWidthScale, newHeightScale, thisTransform.localScale.z);
                thisTransform.localScale = newScale;
                EZScreenPlacement screenPlace = thisTransform.GetComponent<EZScreenPlacement> ();
                if (screenPlace != null) {
                    screenPlace.screenPos.x = screenPlace.screenPos.x * screenWidth / originalWidth;
                    screenPlace.screenPos.y = screenPlace.screenPos.y * screenHeight / originalHeight;
                    // The recursive variant is used here, where the resize loop calls
                    // PositionOnScreen.
                    screenPlace.PositionOnScreenRecursively ();
                }
            }
        }
        foreach (Transform child in obj.transform) {
            Traverse (child.gameObject);
        }
    }
}
