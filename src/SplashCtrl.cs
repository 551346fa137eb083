using UnityEngine;

/// <summary>
/// Intro animation: moves the camera and the table cells into place, then reveals the real game
/// field and menu and destroys itself. Escape skips it.
/// </summary>
public class SplashCtrl : MonoBehaviour
{
    const float speedCells = 18.0f;
    const float speedCamSize = 6.0f;
    /// <summary>
    /// The final orthographic size; InitCamera snaps to it as well, so it must match the size the
    /// game expects.
    /// </summary>
    const float camSize = 6.0f;
    const float speedCam = 10.0f;
    const float waitTime = 2.0f; // wait before start, sec

    public GameObject pnlMenu; // virtual joystick, buttons, etc
    public GameObject defGField; // game field

    Vector3 camDestPos = new Vector3(0, 0, -10);

    //------------------------------------------------------------------------------

    // Update is called once per frame
    void Update()
    {
        // timeSinceLevelLoad resets on scene load, so the wait applies after each load of the
        // level.
        if (Time.timeSinceLevelLoad > waitTime)
        { // apply wait time on start
            CameraMove();

            bool moveToFld = MoveToField();

            if (moveToFld || Input.GetKeyDown(KeyCode.Escape))
            { // if field of cells on starting position
                // enable score text and keep it when the splash is removed
                transform.GetChild(7).gameObject.SetActive(true);
                transform.GetChild(7).parent = transform.parent;

                // make field of numbers visible and show menu panel
                defGField.SetActive(true);
                pnlMenu.SetActive(true);
                // Snaps the camera to its end state in case Escape skipped the animation before it
                // finished.
                InitCamera();

                // remove splash
                Destroy(gameObject);
            }
        }
    }

    //------------------------------------------------------------------------------

    void InitCamera()
    { // init camera

        if (Camera.main.orthographicSize != camSize)
        { Camera.main.orthographicSize = camSize; }

        if (Camera.main.transform.position != camDestPos)
        { Camera.main.transform.position = camDestPos; }
        Camera.main.clearFlags = CameraClearFlags.SolidColor;
    }

    //------------------------------------------------------------------------------

    void CameraMove()
    { // move the game camera

        if (Camera.main.orthographicSize > camSize)
        {
            // Shrinks by camSize units per second; speedCamSize is not used here.
            Camera.main.orthographicSize -= camSize * Time.deltaTime;
        }
        else { Camera.main.orthographicSize = camSize; }
        // Moves at a constant 10 units per second; the camera may still be on its way when the
        // cells arrive, which InitCamera corrects.
        Camera.main.transform.position = Vector3.MoveTowards(
            Camera.main.transform.position, camDestPos,
            speedCam * Time.deltaTime);
    }

    //------------------------------------------------------------------------------

    bool MoveToField()
    { // make squares visible in games field
        bool pntOnDest = true;
        // Walks three levels below the splash: group, column, cell. Only cells at the third level
        // are moved, each toward its parent's origin.
        foreach (Transform group in transform)
        {
            foreach (Transform column in group)
            {
                foreach (Transform cell in column)
                {
                    if (cell.gameObject.activeSelf)
                    {
                        // check position of square
                        if (Vector2.Distance(cell.localPosition, Vector2.zero) > 0.01f)
                        { // if position of square is not yet on start position
                            cell.localPosition = Vector2.MoveTowards(
                                cell.localPosition,
                                Vector2.zero, speedCells * Time.deltaTime);
                            // One moving cell is enough to keep the splash running for another
                            // frame.
                            pntOnDest = false;
                        }
                        else // hide the square, if it is not needed
                        if (cell.parent.GetSiblingIndex() > 7)
                        { cell.gameObject.SetActive(false); }
                    }
                }
            }
        }
        return pntOnDest;
    }

    //------------------------------------------------------------------------------
}
