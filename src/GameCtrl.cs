/*
 * Runs a falling-box line puzzle in Unity. Each frame, Update moves the current player box down
 * and sideways from input, and once the box passes below the active line's row, CheckActiveBox
 * judges whether it landed under its own cell. Lines are cloned from a template field (defGField)
 * into gameField, where a line's sibling index sets its row, so reordering, inserting or
 * destroying lines makes CheckLinesPos slide them into place over later frames. Box movement waits
 * while these slides or field-box fade-ins (CheckEffects) are running. StartGame and CloseGame set
 * up and tear down the UI, audio, trail and parachute around the gameActive flag, and options are
 * kept in PlayerPrefs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameCtrl : MonoBehaviour
{
    /// <summary>
    /// gameField holds the lines in play; defGField is the template whose children are cloned into
    /// it and which is hidden during a game.
    /// </summary>
    public GameObject gameField, defGField;
    public Button BtnNewGame;
    public Text btnNGameText;
    public Text eCountText, txtScore, txtTime;
    public Button btnPause, btnExit;
    public GameObject pnlMenu;  //  Game Menu On/Off
    public Button btnOptions;   //  Interactable On/Off
    public GameObject pnlOptions, pnlExtOpt;    //  Scores empty & Visible/Hidden

    public Toggle tglShuffle;
    public Slider sldSpeed;
    public Dropdown drdownGType;
    public Dropdown drdwnLTo, drdwnLFrom, drdScreenRes;
    public Slider sldGVolume, sldEffectsVol, sldMusicVol; 
    public Dropdown drdLangLocal, drdGameMode;

    public GameObject pnlMsg, btnMsgOK;
    public Text txtMsg;

    public AudioClip audioBoxCorrect, audioBoxIncorrect, audioLineSolved,
        audioNewActiveBox, audioBoxMoveH, audioResetLine, audioNewGame, audioWin,
        audioGameCancel, audioSpeedAccel, audioPrshtOpen;

    public GameObject langLocal, musicPlayer;
    private LangCtrl langCtrl;
    private MusicCtrl musicCtrl;

    //  RuleBook
    public GameObject pnlHelp, pnlAbout;
    public Button btnHelp;

    //  Trail controll
    public GameObject trailSphere;
    private TrailRenderer trailRend;

    //  Parashute
    public GameObject parashute;
    private PrshtCtrl prshtCtrl;
    /// <summary>
    /// Indicator shown while a parachute use is available; it always mirrors parashuteAvailable.
    /// </summary>
    public GameObject imgPrsht;

    private AudioSource audioSrc;
    /// <summary>
    /// Chooses sound and message in CloseGame: win shows statistics, loss shows a plain message,
    /// cancel shows no message.
    /// </summary>
    private enum GameResult { win, loss, cancel }   //  cancel - time != 1

    /// <summary>
    /// Set by StartGame and cleared by CloseGame; Update moves the box, and Escape cancels the
    /// game, only while it is true.
    /// </summary>
    private bool gameActive;
    /// <summary>
    /// One parachute use per drop: Space clears it, and it is set again after every judged drop and
    /// at game start.
    /// </summary>
    private bool parashuteAvailable;
    /// <summary>
    /// activeLine is the line being filled; activeBox is the falling player box, and null means
    /// Update will call SetActiveBox once the effects have finished.
    /// </summary>
    private GameObject activeLine, activeBox;
    private int errorCount, score;
    /// <summary>
    /// gFinishTime is used only for the win statistics.
    /// </summary>
    private float gStartTime, gFinishTime;

    /// <summary>
    /// PlayerPrefs keys; Start treats the presence of the LineFrom key as proof that saved options
    /// exist.
    /// </summary>
    private const string oLineFromKName = "LineFrom";
    private const string oLineToKName = "LineTo";
    private const string oGameTypeKName = "GameType";
    private const string oSpeedKName = "Speed";
    private const string oShuffleKName = "Shuffle";
    private const string oGameVolumeKName = "GameVolume";
    private const string oEffectsVolKName = "EffectsVolume";
    private const string oMusicVolKName = "MusicVolume";
    private const string oLangLocalKName = "LangLocal";
    private const string oGModeKName = "GameMode";

    private const int defOLineFrom = 0;
    private const int defOLineTo = 7;
    private const int defOSpeed = 2;
    private const float defOGameVolume = 0.5f;
    private const int defOGameMode = 1;

    /// <summary>
    /// Speed tuning in world units per second: fall speed is speedMin - slider / speedSldCoef, e.g.
    /// slider 2 gives -1.5 - 0.87 = -2.37. Full down input adds up to -3 more, and an open
    /// parachute halves the result.
    /// </summary>
    private const float speedAccel = 3f;    //  1 cell distance per 1 sec (speedMin)
    private const float speedMin = -1.5f;   //  less if speed
    private const float speedSldCoef = 2.3f;
    private const float speedParashuteDiv = 2f;
    /// <summary>
    /// Cell pitch in world units, shared by the row and column grid (GetCellPos, GetCellID) and by
    /// sideways steps; linesSpeed is how fast CheckLinesPos lowers lines.
    /// </summary>
    private const float boxWidth = 1.28f;
    private const float linesSpeed = 1f;

    /// <summary>
    /// The points target is (mode index + 1) * 100, e.g. the default mode 1 needs 200.
    /// </summary>
    private const int gModePointsStep = 100;

    /// <summary>
    /// Skips the clip whenever either the listener's master volume or this object's effects source
    /// volume is zero.
    /// </summary>
    void PlayAudio(AudioClip audio, float volScale = 1f)
    {
        if (AudioListener.volume > 0 && audioSrc.volume > 0)
        {
            audioSrc.PlayOneShot(audio, volScale);
        }
    }

    private void InitScrResOptions()
    {
        // Adds options in Screen.resolutions order, so OnDrdScrResChanged can map the selected
        // index straight back into that array.
        Resolution[] resolutions = Screen.resolutions;
        foreach (Resolution res in resolutions)
        {
            Dropdown.OptionData sResOption = new Dropdown.OptionData(res.width.ToString() + "x" + res.height.ToString());
            drdScreenRes.options.Add(sResOption);
            // Only width and height are compared, so if several entries share the current size
            // (e.g. at different refresh rates), the last one stays selected.
            if (res.width == Screen.currentResolution.width)
            {
                if (res.height == Screen.currentResolution.height)
                {
                    drdScreenRes.value = drdScreenRes.options.IndexOf(sResOption);
                    drdScreenRes.RefreshShownValue();
                }
            }
        }
    }

    /// <summary>
    /// Writes the defaults into the controls and applies volume and language; it needs langCtrl,
    /// audioSrc and musicCtrl, which Start assigns first.
    /// </summary>
    private void SetDefOptions()
    {
        drdwnLFrom.value = defOLineFrom;
        drdwnLTo.value = defOLineTo;
        drdownGType.value = 0;
        sldSpeed.value = defOSpeed;
        tglShuffle.isOn = true;
        AudioListener.volume = defOGameVolume;
        sldGVolume.value = AudioListener.volume;
        sldEffectsVol.value = 1f;
        OnSldEffVolChange();     //  inited audioSrc in Start();
        sldMusicVol.value = 1f;
        musicCtrl.OnSldMusicVolChange();
        drdLangLocal.value = langCtrl.GetDefLangID();
        OnDrdLangLocalChange();
        drdGameMode.value = defOGameMode;
    }

    /// <summary>
    /// Floats are stored as strings and the shuffle toggle as 1 or 0, which is the form LoadOptions
    /// reads back.
    /// </summary>
    private void SaveOptions()
    {
        PlayerPrefs.SetInt(oLineFromKName, drdwnLFrom.value);
        PlayerPrefs.SetInt(oLineToKName, drdwnLTo.value);
        PlayerPrefs.SetInt(oGameTypeKName, drdownGType.value);
        PlayerPrefs.SetInt(oSpeedKName, Mathf.RoundToInt(sldSpeed.value));
        if (tglShuffle.isOn)
        {
            PlayerPrefs.SetInt(oShuffleKName, 1);
        }
        else
        {
            PlayerPrefs.SetInt(oShuffleKName, 0);
        }
        PlayerPrefs.SetString(oGameVolumeKName, AudioListener.volume.ToString());
        PlayerPrefs.SetString(oEffectsVolKName, sldEffectsVol.value.ToString());
        PlayerPrefs.SetString(oMusicVolKName, sldMusicVol.value.ToString());
        PlayerPrefs.SetInt(oLangLocalKName, drdLangLocal.value);
        PlayerPrefs.SetInt(oGModeKName, drdGameMode.value);
    }

    /// <summary>
    /// Mirrors SaveOptions and falls back to the defaults for any missing key; the explicit handler
    /// calls apply the loaded volumes and language.
    /// </summary>
    private void LoadOptions()
    {
        drdwnLFrom.value = PlayerPrefs.GetInt(oLineFromKName, defOLineFrom);
        drdwnLTo.value = PlayerPrefs.GetInt(oLineToKName, defOLineTo);
        drdownGType.value = PlayerPrefs.GetInt(oGameTypeKName, 0);
        sldSpeed.value = PlayerPrefs.GetInt(oSpeedKName, defOSpeed);
        tglShuffle.isOn = (PlayerPrefs.GetInt(oShuffleKName, 1) == 1) ? true : false;
        AudioListener.volume = float.Parse(PlayerPrefs.GetString(oGameVolumeKName, defOGameVolume.ToString()));
        sldGVolume.value = AudioListener.volume;
        sldEffectsVol.value = float.Parse(PlayerPrefs.GetString(oEffectsVolKName, "1"));
        OnSldEffVolChange();
        sldMusicVol.value = float.Parse(PlayerPrefs.GetString(oMusicVolKName, "1"));
        musicCtrl.OnSldMusicVolChange();
        drdLangLocal.value = PlayerPrefs.GetInt(oLangLocalKName, langCtrl.GetDefLangID());
        OnDrdLangLocalChange();
        drdGameMode.value = PlayerPrefs.GetInt(oGModeKName, defOGameMode);
    }

    /// <summary>
    /// Resolves the controllers before either options path, because both call into langCtrl,
    /// audioSrc and musicCtrl. On a first run the defaults are saved, so the next start takes the
    /// load path.
    /// </summary>
    void Start()
    {
        langCtrl = langLocal.GetComponent<LangCtrl>();
        langCtrl.InitLangOptions();
        InitScrResOptions();

        audioSrc = GetComponent<AudioSource>();
        musicCtrl = musicPlayer.GetComponent<MusicCtrl>();
        trailRend = trailSphere.GetComponent<TrailRenderer>();
        prshtCtrl = parashute.GetComponent<PrshtCtrl>();

        if (PlayerPrefs.HasKey(oLineFromKName))
        {
            LoadOptions();
        }
        else
        {
            SetDefOptions();
            SaveOptions();      //  Create and save default options; 
        }
    }

    //  Parashute control functions

    private void ParashuteConnect()
    {
        // Parents the parachute to the falling box at its centre so it travels with it;
        // ParashuteDisconnect closes and detaches it before a box is judged or the game ends.
        parashute.transform.parent = activeBox.transform;
        parashute.transform.localPosition = Vector2.zero;
    }

    private void ParashuteDisconnect()
    {
        prshtCtrl.Close();
        parashute.transform.parent = null;
    }

    //  SpeedTrail function

    private void TrailConnect()
    {
        // The trail follows the box the same way; TrailDisconnect clears what was drawn so the
        // next box does not start with the old streak.
        trailSphere.transform.parent = activeBox.transform;
        trailSphere.transform.localPosition = Vector2.zero;
        trailSphere.SetActive(true);
    }

    private void TrailDisconnect()
    {
        trailRend.Clear();
        trailSphere.transform.parent = null;
        trailSphere.SetActive(false);
    }

    /// <summary>
    /// The enabled checks make the clear and the sound happen once when acceleration starts, not on
    /// every frame it continues.
    /// </summary>
    private void TrailActive(bool active)
    {
        if (active)
        {
            if (!trailRend.enabled)
            {
                trailRend.Clear();
                trailRend.enabled = true;
                PlayAudio(audioSpeedAccel, 0.05f);
            }
        }
        else
        {
            if (trailRend.enabled)
            {
                trailRend.enabled = false;
            }
        }
    }



    /// <summary>
    /// A sideways step moves the box a whole cell in one frame; clearing an enabled trail stops it
    /// from drawing a horizontal streak across the jump.
    /// </summary>
    private void CheckTrail()
    {
        if (trailRend.enabled)
        {
            trailRend.Clear();
        }
    }

    /// <summary>
    /// The game block needs an unpaused time scale, a running game and an active line; the desktop
    /// shortcuts below run in every state.
    /// </summary>
    void Update()
    {
        if (Time.timeScale != 0 && gameActive && activeLine != null)
        {
            // While CheckEffects reports slides or fades in progress, the box neither moves nor
            // spawns; only the clock still updates.
            switch (CheckEffects())
            {
                case true:
                    // A null box means the previous one was judged; SetActiveBox picks the next
                    // one or advances to the next line.
                    if (activeBox == null)
                    {
                        SetActiveBox();
                    }
                    // Downward step for this frame, e.g. slider 2 at 60 fps gives -2.37 / 60,
                    // about -0.04 units.
                    Vector3 curMoveV = new Vector2(0,(speedMin - sldSpeed.value / speedSldCoef) * Time.deltaTime);  //  vertical
                    bool movedRight = false;
                    if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D)
                        || Input.GetKeyDown(KeyCode.Joystick1Button2))
                    {
                        // Sideways moves are whole-cell steps limited to columns 0 to 7. They are
                        // allowed only while the box's row is still above the active line's row,
                        // so a box cannot be shifted once it reaches its line.
                        if (GetCellID(activeBox.transform.position.x) < 7)
                        {
                            if (GetCellID(activeBox.transform.position.y) > activeLine.transform.GetSiblingIndex())
                            {
                                curMoveV.x += boxWidth;
                                CheckTrail();
                                PlayAudio(audioBoxMoveH, 0.5f);
                                movedRight = true;
                            }
                        }
                    }
                    // movedRight stops a frame with both directions pressed from applying two
                    // steps.
                    if (!movedRight && (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A)
                        || Input.GetKeyDown(KeyCode.Joystick1Button0)))
                    {
                        if (GetCellID(activeBox.transform.position.x) > 0)
                        {
                            if (GetCellID(activeBox.transform.position.y) > activeLine.transform.GetSiblingIndex())
                            {
                                curMoveV.x -= boxWidth;
                                CheckTrail();
                                PlayAudio(audioBoxMoveH, 0.5f);
                            }
                        }
                    }
                    //  Space - connected to parashute control
                    if (Input.GetKeyDown(KeyCode.Space) && parashuteAvailable)
                    {
                        // Opening the parachute ends any acceleration trail and uses up the
                        // parachute until the next drop is judged.
                        prshtCtrl.Open();
                        TrailActive(false);
                        parashuteAvailable = false;
                        imgPrsht.SetActive(parashuteAvailable);
                        PlayAudio(audioPrshtOpen, 0.2f);
                    }
                    //  Speed accelerating control via the vertical input axis
                    if (prshtCtrl.IsClosed()) //  if parashute not active; 
                    {
                        float vAxis = Input.GetAxis("Vertical");   //  -1..1 (-acceleration..brake); 
                        // Only the negative half of the axis has an effect; vAxis -1 adds -3 units
                        // per second, and positive input changes nothing.
                        if (vAxis < 0) //  acceleration
                        {
                            curMoveV.y += speedAccel * vAxis * Time.deltaTime;
                        }
                        TrailActive(vAxis < 0);
                    }
                    else if (prshtCtrl.IsOpened())
                    {
                        // Halves the whole fall speed, slider part included, e.g. -2.37 becomes
                        // about -1.19 units per second; in any state other than closed or opened,
                        // neither branch runs.
                        curMoveV.y /= speedParashuteDiv;
                    }
                    //  Apply changes to the active element position:
                    activeBox.transform.position += curMoveV;
                    //  Check new actual Y-line position and change it (if necessary):
                    if (GetCellID(activeBox.transform.position.y) < activeLine.transform.GetSiblingIndex())
                    {
                        // GetCellID on y gives the row; once the rounded row falls below the
                        // active line's row, the box has landed, so its local y is snapped onto
                        // the line and it is judged at once.
                        activeBox.transform.localPosition = new Vector2(activeBox.transform.localPosition.x, 0);
                        CheckActiveBox();
                    }
                    break;  //    true
            }
            // The clock is refreshed even while effects hold the box still.
            TimeUpdate();
        }
        //  User desktop shortcuts:
        if (Input.GetKeyDown(KeyCode.F2) && BtnNewGame.gameObject.activeInHierarchy && BtnNewGame.interactable)
        {
            // Each shortcut acts only when its button is visible and interactable, so shortcuts
            // follow the same locks as the panels; the else-if chain handles at most one per
            // frame.
            BtnNewGameClick();
        }
        else if (Input.GetKeyDown(KeyCode.F3) && btnOptions.gameObject.activeInHierarchy && btnOptions.interactable)
        {
            BtnOptionsClick();
        }
        else if (Input.GetKeyDown(KeyCode.Pause) && btnPause.gameObject.activeInHierarchy && btnPause.interactable)
        {
            BtnPauseClick();
        }
        else if (Input.GetKeyDown(KeyCode.F1) && btnHelp.gameObject.activeInHierarchy && btnHelp.interactable)
        {
            BtnHelpClick();
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes the topmost state in priority order: a running game, then the options
            // panel, then help; only with nothing open does it exit.
            if (gameActive)
            {
                CloseGame(GameResult.cancel);
            }
            else if (pnlOptions.activeSelf)
            {
                BtnOptionsClick();
            }
            else if (pnlHelp.activeSelf)
            {
                ShowHelp(false);
            }
            else if (btnExit.gameObject.activeInHierarchy && btnExit.interactable)
            {
                BtnExitClick();
            }
        }

    }

    /// <summary>
    /// Shows time since StartGame as h:mm:ss, e.g. 3725 seconds gives 1:02:05.
    /// </summary>
    private void TimeUpdate()
    {
        TimeSpan cTime = TimeSpan.FromSeconds(Time.time - gStartTime);
        txtTime.text = langCtrl.StrTime(drdLangLocal.value) + String.Format("{0:0}:{1:00}:{2:00}", cTime.Hours, cTime.Minutes, cTime.Seconds);
    }

    /// <summary>
    /// Lowers at most one line per frame: the first active line found above its slot moves down by
    /// linesSpeed * deltaTime, clamped to the slot. It returns false only when that line is the
    /// active one, so the box waits for its own line but not for lines above it.
    /// </summary>
    private bool CheckLinesPos()
    {   
        foreach (Transform line in gameField.transform)
        {
            if (line.gameObject.activeSelf)
            {
                if (line.localPosition.y > GetLineY(line))
                {
                    Vector2 curMoveV = line.localPosition + Vector3.down * linesSpeed * Time.deltaTime;

                    if (curMoveV.y < GetLineY(line)) //  inaccuracy control
                    {
                        curMoveV.y = GetLineY(line);
                    }
                    line.localPosition = curMoveV;
                    if (line.gameObject == activeLine)
                    {
                        return false;
                    }
                    else 
                    {
                        return true;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Fades in the active line's field boxes one at a time in column order; the first box not yet
    /// opaque gains 0.15 alpha this frame and the method returns false.
    /// </summary>
    private bool CheckCellsAlpha()
    {
        for (int i = 0; i <= activeLine.transform.childCount - 1; i++)
        {
            Transform cell = GetCellByFieldPos(i);
            BoxCtrl box = GetFieldBox(cell).GetComponent<BoxCtrl>();
            if (!box.IsOpaque())
            {
                box.IncAlpha(15*0.01f);
                return false;
            }
        }
        return true;
    }

    private bool CheckEffects()
    {
        //  here can be more Effect checks (like CheckCellsAlpha()) :
        bool isEffOn = CheckLinesPos();
        // Both checks run every frame without short-circuiting, so a line slide and a fade can
        // progress together, and either one holds the box.
        if (!CheckCellsAlpha())
        {
            isEffOn = false;
        }
        return isEffOn;
    }

    
    /// <summary>
    /// Returns true for every mode except the last dropdown entry. In those modes the field holds
    /// all template lines, a wrong drop inserts a penalty line, and reaching the points target
    /// wins; the last mode plays the From..To range once.
    /// </summary>
    private bool IsPointsToWinGMode()
    {
        if (drdGameMode.value != drdGameMode.options.Count-1) //  not last (PointsToWin)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    //  Initiate the GameField:
    private void InitGameField()
    {
        // Lines are added in order, so the first clone becomes sibling 0: the bottom row and the
        // first active line. Its field boxes start at alpha 0 to fade in, while the rest show
        // faintly at 0.15.
        int firstLineID, lastLineID;
        if (IsPointsToWinGMode())
        {
            firstLineID = 0;
            lastLineID = defGField.transform.childCount - 1;
        }
        else
        {
            firstLineID = drdwnLFrom.value;
            lastLineID = drdwnLTo.value;
        }

        for (int i = firstLineID; i <= lastLineID; i++)
        {
            GameObject line = Instantiate(defGField.transform.GetChild(i).gameObject) as GameObject;
            line.transform.SetParent(gameField.transform, false);
            if (i == firstLineID)
            {
                activeLine = line;
                SetLineCellsAlpha(activeLine.transform, 0);
            }
            else
            {
                SetLineCellsAlpha(line.transform, 15*0.01f);     //  15/100 : alpha
            }
            // The vertical slot comes from the clone's sibling index in gameField.
            line.transform.localPosition = new Vector2(0f, GetLineY(line.transform));
            InitLine(line.transform);
        }
        // The template is hidden while playing and shown again by CloseGame.
        defGField.SetActive(false);
    }

    /// <summary>
    /// Points modes append the target, e.g. mode 1 with 30 points reads "30 / 200" after the
    /// localized label.
    /// </summary>
    private string GetScoreStr()
    {
        string strSc = langCtrl.StrScore(drdLangLocal.value) + score.ToString();
        if (IsPointsToWinGMode())
        {
            int pointsToWin = (drdGameMode.value + 1) * gModePointsStep;
            strSc += " / " + pointsToWin.ToString();
        }
        return strSc;
    }

    /// <summary>
    /// Builds the field first, then resets score, errors and parachute, switches the menu to its
    /// in-game state and starts the clock; activeBox null lets Update create the first box once the
    /// fade-in ends.
    /// </summary>
    private void StartGame()
    {
        InitGameField();
        activeBox = null;
        btnOptions.gameObject.SetActive(false);
        score = 0;
        txtScore.text = GetScoreStr();
        // The score panel stays hidden only for a range game with From equal to To, i.e. one line.
        if (IsPointsToWinGMode() || drdwnLTo.value - drdwnLFrom.value > 0)
        {
            txtScore.gameObject.SetActive(true);    //  score panel On
        }
        errorCount = 0;
        eCountText.text = langCtrl.StrErrCount(drdLangLocal.value) + errorCount.ToString();
        parashuteAvailable = true;
        imgPrsht.SetActive(parashuteAvailable);
        btnPause.gameObject.SetActive(true);
        btnHelp.gameObject.SetActive(false);
        btnNGameText.text = langCtrl.StrCancelGame(drdLangLocal.value);
        PlayAudio(audioNewGame, 1f);
        musicCtrl.PlayMusicGame();
        txtTime.text = langCtrl.StrTime(drdLangLocal.value) + "0:00:00";
        txtTime.gameObject.SetActive(true);
        gStartTime = Time.time;
        gameActive = true;          //  game is started
    }

    /// <summary>
    /// A line's row is its sibling index: row 0 sits at local y -4.48 and each later sibling 1.28
    /// higher, so reordering children moves the lines' target slots.
    /// </summary>
    private float GetLineY(Transform line)
    {
        return GetCellPos(line.GetSiblingIndex());
    }

    /// <summary>
    /// A line is filled once every cell's player box is visible; InitLine hides them and
    /// SetActiveBox reveals one per drop.
    /// </summary>
    private bool IsActiveLineFilled()
    {
        foreach (Transform cell in activeLine.transform)
        {
            if (!GetPlayerBox(cell).activeSelf)
            {
                return false;
            }
        }
        return true;
    }

    private void SetActiveBox()
    {
        if (!IsActiveLineFilled())
        {
            // Picks a random start cell and walks forward, wrapping to 0, to the first cell whose
            // player box is still hidden; the filled-line check above ensures such a cell exists,
            // so the loop ends.
            int cellID = UnityEngine.Random.Range(0, activeLine.transform.childCount);

            while (GetPlayerBox(activeLine.transform.GetChild(cellID)).activeSelf)
            {
                if (cellID < activeLine.transform.childCount - 1)
                {
                    cellID++;
                }
                else
                {
                    cellID = 0;
                }
            }

            activeBox = GetPlayerBox(activeLine.transform.GetChild(cellID));
            // The start point depends only on gameField's position, not on the chosen cell, so the
            // player must steer the box to the column of its cell.
            activeBox.transform.position = new Vector2(gameField.transform.position.x + boxWidth / 2,
                (gameField.transform.position.y + boxWidth * 4) - boxWidth / 2);  //  start position near the top left

            activeBox.SetActive(true);
            TrailConnect();
            ParashuteConnect();
            PlayAudio(audioNewActiveBox, 1f);
        }
        else
        {
            NextActiveLine();
        }
    }

    //  reset actual and delete next (2nd and more) line.

    private void ResetActiveLine()
    {
        // Used after a first wrong drop outside points modes: the line is restored, reshuffled,
        // emptied of player boxes and set to fade in again.
        activeBox = null;
        ClearLine(activeLine.transform);
        InitLine(activeLine.transform);
        SetLineCellsAlpha(activeLine.transform, 0);    //  0/100 : alpha 
        PlayAudio(audioResetLine, 1f);
    }

    /// <summary>
    /// Undoes a line's play state. Every box returns to its cell's centre, is made visible and gets
    /// a sorting order from its child index, and each cell returns to the unshuffled x given by its
    /// sibling index; InitLine must follow to hide the player boxes again.
    /// </summary>
    private void ClearLine(Transform line)
    {

        foreach (Transform cell in line)
        {
            int i = 0;      //  sibling Order step
            foreach (Transform box in cell)
            {
                box.localPosition = Vector3.zero;
                box.gameObject.SetActive(true);
                box.GetComponent<SpriteRenderer>().sortingOrder = i;
                i++;
            }
            cell.localPosition = new Vector2(GetCellPos(cell.GetSiblingIndex()), 0f);     //  local cell position from transform.index
        }
    }

    /// <summary>
    /// Optionally shuffles by swapping world positions with a random cell of the same line, then
    /// hides each player box and draws it above the field box. Only positions move, so a cell's
    /// sibling index can differ from its column, which is what CheckActiveBox tests.
    /// </summary>
    private void InitLine(Transform line)
    {
        foreach (Transform cell in line)
        {
            if (tglShuffle.isOn)
            {
                int srndCellID = UnityEngine.Random.Range(0, line.childCount);
                if (srndCellID != cell.GetSiblingIndex())
                {
                    //  Swap Cells position;
                    Vector3 cTmpPos = cell.position;
                    cell.position = line.GetChild(srndCellID).position;
                    line.GetChild(srndCellID).position = cTmpPos;
                }
            }
            GetPlayerBox(cell).SetActive(false);
            GetPlayerBox(cell).GetComponent<SpriteRenderer>().sortingOrder = 1;
            GetFieldBox(cell).GetComponent<SpriteRenderer>().sortingOrder = 0;
        }
    }

    /// <summary>
    /// Advances after a filled line. In points modes, the bottom line is recycled to the top until
    /// the target is met, and a solved penalty line above it is destroyed; in the range mode, the
    /// line above becomes active until none is left, which is a win.
    /// </summary>
    private void NextActiveLine()
    {
        if (IsPointsToWinGMode())
        {
            switch (activeLine.transform.GetSiblingIndex())
            {
                case 0: //  first
                        //check points to win
                    if (score < (drdGameMode.value + 1) * gModePointsStep)
                    {
                        // Making this line the last sibling shifts every other line down one
                        // index, so CheckLinesPos slides them all down. The line is reset and
                        // placed three rows above its new slot, so it slides in from above as
                        // well.
                        activeLine.transform.SetAsLastSibling();
                        ClearLine(activeLine.transform);
                        InitLine(activeLine.transform);
                        SetLineCellsAlpha(activeLine.transform, 15*0.01f); //15/100 : alpha
                        activeLine.transform.localPosition = new Vector2(0f, GetLineY(activeLine.transform) + boxWidth * 3);
                        PlayAudio(audioLineSolved, 1f);
                        activeBox = null;
                        // After the move, the former second line is child 0 and becomes the new
                        // bottom active line.
                        activeLine = gameField.transform.GetChild(0).gameObject;
                    }
                    else
                    {
                        // Target reached: the last box is made fully opaque before the win is
                        // shown.
                        activeBox.GetComponent<BoxCtrl>().SetAlpha(1f);
                        CloseGame(GameResult.win);  //  all lines solved and all blocks opaque
                    }
                    break;
                default: //  no first
                    PlayAudio(audioLineSolved, 1f);
                    activeBox = null;
                    GameObject prevLine = activeLine;
                    activeLine = gameField.transform.GetChild(activeLine.transform.GetSiblingIndex() - 1).gameObject;
                    // Destroy takes effect at the end of the frame; the lines above then drop one
                    // index, and CheckLinesPos lowers them.
                    Destroy(prevLine);
                    break;
            }
        }
        else
        {
            // Range mode works upward from sibling 0. Once the solved line is destroyed, the next
            // line becomes sibling 0 and slides down to the bottom row.
            int nextLineInd = activeLine.transform.GetSiblingIndex() + 1;
            GameObject prevLine = activeLine;
            if (nextLineInd <= gameField.transform.childCount - 1)  //  NEXT line solved
            {
                PlayAudio(audioLineSolved, 1f);
                activeLine = gameField.transform.GetChild(nextLineInd).gameObject;
                activeBox = null;   //  for CheckEffect() pause until active
                Destroy(prevLine);
            }
            else
            {
                //  all lines solved and all blocks opaque
                activeBox.GetComponent<BoxCtrl>().SetAlpha(1f);
                CloseGame(GameResult.win);
            }
        }
    }
    /// <summary>
    /// The range mode scores every line, but points modes score only the bottom line, so clearing
    /// an inserted penalty line adds nothing.
    /// </summary>
    private bool AddPoints()
    {
        if (IsPointsToWinGMode() && activeLine.transform.GetSiblingIndex() != 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    private void CheckActiveBox()
    {
        // Trail and parachute are detached before judging, because the outcome may clear activeBox
        // or destroy the line that holds it.
        TrailDisconnect();
        ParashuteDisconnect();
        //  if (game.box.X-pos == line.cell.X-pos)
        // The drop is correct only when the box belongs to the cell now sitting under its X
        // column; shuffled cells make this differ from the box's own sibling order.
        if (activeBox.transform.IsChildOf(GetCellByFieldPos(GetCellID(activeBox.transform.position.x))))
        {
            // Correct drop: if it completes the line, 10 points are added where AddPoints allows
            // and the line advances; otherwise clearing activeBox makes Update spawn the next box.
            activeBox.GetComponent<BoxCtrl>().Flashing(3, 2);    //  number double flashes per action time
            PlayAudio(audioBoxCorrect, 1f);
            if (IsActiveLineFilled())
            {
                if (AddPoints()) //  add score for NextLine (+10 per Line)
                {
                    score += 10;
                    txtScore.text = GetScoreStr();
                }
                parashuteAvailable = true;
                imgPrsht.SetActive(parashuteAvailable);
                NextActiveLine();
            }
            else
            {
                activeBox = null;
            }
        }
        else
        {
            // Wrong drop: the error is counted and shown and the parachute is restored; what
            // follows depends on the mode.
            PlayAudio(audioBoxIncorrect, 1f);
            errorCount++;
            eCountText.text = langCtrl.StrErrCount(drdLangLocal.value) + errorCount.ToString();
            eCountText.gameObject.SetActive(true);
            parashuteAvailable = true;
            imgPrsht.SetActive(parashuteAvailable);

            if (IsPointsToWinGMode())
            {
                // Penalty lines can raise the active line only up to sibling index 4; a wrong drop
                // at index 5 or higher loses.
                if (activeLine.transform.GetSiblingIndex() < 5)
                {
                    int cloneDefFldLineID = activeBox.transform.parent.GetSiblingIndex();
                    activeBox = null;
                    GameObject line = Instantiate(defGField.transform.GetChild(cloneDefFldLineID).gameObject) as GameObject;
                    line.transform.SetParent(gameField.transform, false);
                    SetLineCellsAlpha(line.transform, 0); //  alpha 0/100
                    // The new line goes directly above the active line, and all lines are
                    // repositioned at once without sliding. The old active line is reset and
                    // dimmed to 0.15, while the new one, at alpha 0, becomes active and fades in.
                    line.transform.SetSiblingIndex(activeLine.transform.GetSiblingIndex() + 1);     //  insert
                    foreach (Transform line_ in gameField.transform)    //  update posY for all exist lines
                    {
                        line_.transform.localPosition = new Vector2(0f, GetLineY(line_.transform));
                    }
                    InitLine(line.transform);
                    ClearLine(activeLine.transform);        //  return cells position after inserting element
                    InitLine(activeLine.transform);
                    SetLineCellsAlpha(activeLine.transform, 15*0.01f);    //  alpha 15/100
                    activeLine = line;
                }
                else
                {
                    CloseGame(GameResult.loss);     //    max height
                }
            }
            else if (errorCount < 2)
            {
                // Outside points modes, the first error resets the line and the second ends the
                // game.
                ResetActiveLine();
            }
            else
            {
                CloseGame(GameResult.loss);     //    err 2+
            }
        }
    }

    /// <summary>
    /// A cell holds the player box and the field box as children 0 and 1, and the game type
    /// dropdown decides which is which, so its value serves directly as a 0 or 1 index.
    /// </summary>
    private GameObject GetPlayerBox(Transform cell)
    {
        return cell.GetChild(drdownGType.value).gameObject;
    }
    private GameObject GetFieldBox(Transform cell)
    {
        return cell.GetChild(1 - drdownGType.value).gameObject;
    }
    //  searching cell for fieldElemID
    private Transform GetCellByFieldPos(int fieldCellID)
    {
        // Matches by world x, so after shuffling the result can differ from the cell with that
        // sibling index; returns null when no cell matches.
        foreach (Transform cell in activeLine.transform)
        {
            Vector3 cellPos = cell.position;
            if (GetCellID(cellPos.x) == fieldCellID)
            {
                return cell.transform;
            }
        }
        return null;
    }
    //  c -> X
    private float GetCellPos(int CellID)    //  Line.cell X-position
    {                                       //  top left line cell X by default=-4.48
        // Index to local coordinate: 0 gives -4.48 and 7 gives 4.48, spaced by boxWidth.
        return -4.48f + CellID * boxWidth;
    }
    //  X -> c
    private int GetCellID(float pos)    //  X-position
    {                                   //  left top by default==-4.48f
        // Rounded inverse of GetCellPos, applied to world x or y: -4.48 gives -5.12 / 1.28 + 4 =
        // 0, and 4.48 gives 3 + 4 = 7.
        return Mathf.RoundToInt((pos - boxWidth / 2) / boxWidth + 4f);
    }

    /// <summary>
    /// Changes only the field boxes; 0 is used for a line about to fade in through CheckCellsAlpha,
    /// and 0.15 for lines waiting above.
    /// </summary>
    private void SetLineCellsAlpha(Transform line, float alpha)
    {
        foreach (Transform cell in line)
        {
            GetFieldBox(cell).GetComponent<BoxCtrl>().SetAlpha(alpha);
        }
    }

    private void ClearGameField()
    {
        // Walks from the last child back to the first.
        for (int child = gameField.transform.childCount - 1; child >= 0; child--)
        {
            Destroy(gameField.transform.GetChild(child).gameObject);
        }
    }

    private void CloseGame(GameResult gameResult)
    {
        // Shared teardown for every result: stops play, records the finish time, detaches trail
        // and parachute, removes all lines, shows the template and restores the menu; only then
        // does the result pick the sound and message.
        gameActive = false;         //  game has ended
        gFinishTime = Time.time;
        txtTime.gameObject.SetActive(false);

        activeBox = null;
        TrailDisconnect();
        ParashuteDisconnect();
        imgPrsht.SetActive(false);
        ClearGameField();
        defGField.SetActive(true);
        txtScore.gameObject.SetActive(false);
        eCountText.gameObject.SetActive(false);
        btnPause.gameObject.SetActive(false);
        btnOptions.gameObject.SetActive(true);
        btnNGameText.text = langCtrl.StrNewGame(drdLangLocal.value);
        btnHelp.gameObject.SetActive(true);     //    help button (when game is closed) ;

        switch (gameResult)
        {
            case GameResult.win:
                PlayAudio(audioWin, 1f);
                ShowMessage(langCtrl.StrWin(drdLangLocal.value) + GetGameStatText(), true);
                break;
            case GameResult.loss:
                ShowMessage(langCtrl.StrLoss(drdLangLocal.value), true);
                break;
            case GameResult.cancel:
                PlayAudio(audioGameCancel, 0.3f);
                // Cancelling while paused restores the time scale and closes the pause message.
                if (Time.timeScale != 1)
                {
                    SetPause(false);    //  close pause-panel;
                }
                break;
        }
        musicCtrl.PlayMusicMenu();

        System.GC.Collect();
    }

    private string GetGameStatText()
    {
        // Uses Unity rich-text tags and includes milliseconds, e.g. 75.5 seconds shows
        // 0:01:15.500.
        TimeSpan gTime = TimeSpan.FromSeconds(gFinishTime - gStartTime);
        string txtS = "<size=26><b><i>";
        string txtScore = "\n\n<color=olive>" + langCtrl.StrScore(drdLangLocal.value) + score.ToString() + "</color>";
        string txtGTime = "\n<color=teal>" + langCtrl.StrGTime(drdLangLocal.value) + String.Format("{0:0}:{1:00}:{2:00}.{3:000}",
            gTime.Hours, gTime.Minutes, gTime.Seconds, gTime.Milliseconds) + "</color>";
        string txtErrCount = "\n<color=#C894B6FF>" + langCtrl.StrErrCount(drdLangLocal.value) + errorCount.ToString() + "</color></i></b></size>";
        return txtS + txtScore + txtGTime + txtErrCount;
    }

    public void DrDwnLFromOnChange()
    {
        // Keeps From no higher than To by pulling To along; DrDwnLToOnChange does the reverse.
        if (drdwnLTo.value < drdwnLFrom.value)
        {
            drdwnLTo.value = drdwnLFrom.value;
        }
    }

    public void DrDwnLToOnChange()
    {
        if (drdwnLFrom.value > drdwnLTo.value)
        {
            drdwnLFrom.value = drdwnLTo.value;
        }
    }

    public void BtnNewGameClick()
    {
        // One button both starts and cancels; StartGame and CloseGame swap its label.
        if (gameActive)
        {
            CloseGame(GameResult.cancel);
        }
        else
        {
            StartGame();
        }
    }
   
    public void BtnOptionsClick()
    {
        // The extra panel mirrors the options panel, and New Game and Help stay locked while
        // options are open.
        pnlOptions.SetActive(!pnlOptions.activeSelf);
        pnlExtOpt.SetActive(pnlOptions.activeSelf);
        BtnNewGame.interactable = !pnlOptions.activeSelf;
        btnHelp.interactable = !pnlOptions.activeSelf;
    }


    public void OnDrdScrResChanged()
    {
        // Relies on the options having been added in Screen.resolutions order; the current
        // full-screen state is kept.
        Screen.SetResolution(Screen.resolutions[drdScreenRes.value].width, Screen.resolutions[drdScreenRes.value].height, Screen.fullScreen);
    }
    //  GameVolume Options
    public void OnSldGVolumeChange()
    {
        // The listener volume scales all audio, and PlayAudio also skips effects while it is zero.
        AudioListener.volume = sldGVolume.value;
        musicCtrl.OnSldMusicVolChange();    //  update music volume
    }
    //  EffectsVolume Options
    public void OnSldEffVolChange()
    {
        // Effects volume is the volume of this object's AudioSource, the one PlayAudio plays
        // through.
        audioSrc.volume = sldEffectsVol.value;
    }

    public void OnDrdLangLocalChange()
    {
        langCtrl.SetLangLocal(drdLangLocal.value);
    }

    private void SetPause(bool active)
    {
        // A time scale of 0 stops Update's game block, and the field is hidden while paused; the
        // pause message has no OK button, so menu buttons stay usable.
        if (active)
        {
            Time.timeScale = 0;             //  game on pause
            ShowMessage(langCtrl.StrPause(drdLangLocal.value));
        }
        else
        {
            Time.timeScale = 1;             //  game active
            CloseMessage();
        }
        gameField.SetActive(!active);
    }

    public void BtnPauseClick()
    {
        // Any time scale other than 1 counts as paused, so a click then resumes.
        SetPause(Time.timeScale == 1);      //  opposite pause mode
    }

    private void ShowMessage(string msg, bool showBtnOk = false)
    {
        txtMsg.text = msg;
        // Menu buttons are disabled only for messages with an OK button, and CloseMessage
        // re-enables them only when that button shows, so the two stay paired.
        btnMsgOK.SetActive(showBtnOk);
        if (showBtnOk)
        {
            EnableMenuButtons(false);
        }
        pnlMsg.SetActive(true);
    }

    private void CloseMessage()
    {
        if (btnMsgOK.activeSelf)
        {
            EnableMenuButtons(true);
        }
        pnlMsg.SetActive(false);
    }

    private void EnableMenuButtons(bool active)
    {
        // Finds buttons nested at any depth under the menu panel, but only active ones, since
        // inactive children are not included by default.
        Button[] menuButtons = pnlMenu.GetComponentsInChildren<Button>();
        foreach (Button btn in menuButtons)
        {
            btn.interactable = active;
        }

    }
    //  Click on OK after Win/Loss/Pause
    public void BtnMsgOkClick()
    {
        CloseMessage();
    }

    //  Click on OK on Help Panel
    public void BtnHelpCloseClick()
    {
        ShowHelp(false);        //  close RuleBook;
    }

    public void BtnHelpClick()  //  OnStart: false
    {
        ShowHelp(!pnlHelp.activeSelf);
    }

    private void ShowHelp(bool show)
    {
        // Any call hides an open About panel, and New Game and Options stay locked while help is
        // shown.
        pnlHelp.SetActive(show);
        if (pnlAbout.activeSelf)    //  active && show == false => close together
        {
            pnlAbout.SetActive(false);
        }
        BtnNewGame.interactable = !pnlHelp.activeSelf;        //  buttons ON/OFF
        btnOptions.interactable = !pnlHelp.activeSelf;
    }

    public void BtnAboutClick()
    {
        pnlAbout.SetActive(!pnlAbout.activeSelf);
    }


    public void BtnExitClick()    //  exit game function
    {
        // Options are written to PlayerPrefs only here and on a first run in Start.
        SaveOptions();
        Application.Quit();
    }
}
