/*
 * Holds every user-facing label of the game in five languages and pushes the chosen language into
 * the Unity UI. Each string array is indexed by a language ID from 0 to 4, in the order of
 * langNames. InitLangOptions fills the language dropdown in that same order, and GetDefLangID
 * picks a starting ID from the operating system language. SetLangLocal writes all the static
 * labels and then rebuilds the game mode list through InitGModeOptions. The public Str getters
 * return single strings, mostly ones that SetLangLocal does not apply itself, such as the cancel,
 * error count, win, loss, score and time labels.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// None of the public Text and Dropdown fields is assigned in this class, so they must all be set
/// before SetLangLocal runs, or it throws at the first null one.
/// </summary>
public class LangCtrl : MonoBehaviour
{
	#region strings

    /// <summary>
    /// Sets the column order for every table below: index 0 English, 1 Russian, 2 German, 3 French,
    /// 4 Spanish. The dropdown filled from this list and GetDefLangID both use these indices, so a
    /// new language must be added at the same position in every array.
    /// </summary>
    private string[] langNames = {
		"English",
		"Русский",
		"Deutsch",
		"Français",
        "Español"
	};

	/// <summary>
	/// Read by SetLangLocal for txtBtnNewGame and also returned by StrNewGame.
	/// </summary>
	private string[] strNewGame = {
		"NEW GAME",
		"НОВАЯ ИГРА",
		"NEUES SPIEL",
		"NOUVEAU JEU",
        "NUEVO JUEGO",
	};

	/// <summary>
	/// Never read by SetLangLocal; it is reached only through StrCancelGame.
	/// </summary>
	private string[] strCancelGame = {
		"CLOSE GAME",
		"ЗАВЕРШИТЬ ИГРУ",
		"ABBRECHEN SPIEL",
		"ANNULER LE JEU",
        "ANULAR EL JUEGO",
	};

	private string[] strOptions = {
		"SETTINGS",
		"НАСТРОЙКИ",
		"OPTIONEN",
		"PARAMÈTRES",
        "OPCIONES",
	};

	/// <summary>
	/// Used by SetLangLocal for the pause button and returned again by StrPause.
	/// </summary>
	private string[] strPause = {
		"PAUSE",
		"ПАУЗА",
		"PAUSE",
		"PAUSE",
        "PAUSA"
	};

	private string[] strExit = {
		"EXIT",
		"ВЫХОД",
		"VERLASSEN SPIEL",
		"QUITTER LE JEU",
        "DEJAR EL JUEGO"
	};

	/// <summary>
	/// Ends with a colon and a space, so a count appended by the caller reads like "Errors: 3"; it
	/// is reached only through StrErrCount.
	/// </summary>
	private string[] strErrCount = {
		"Errors: ",
		"Ошибки: ",
		"Fehler: ",
		"Erreurs: ",
        "Errores: "
	};

	/// <summary>
	/// Same trailing colon and space as strErrCount; returned only by StrScore.
	/// </summary>
	private string[] strScore = {
		"Score: ",
		"Баллы: ",
		"Punkte: ",
		"Points: ",
		"Puntos: "
	};

	private string[] strShuffle = {
		"Shuffle",
		"Перемешать",
		"Shuffle",
		"Mélanger",
		"Barajar"
	};

	private string[] strSpeed = {
		"Speed",
		"Скорость",
		"Geschwindigkeit",
		"Vitesse",
		"Velocidad"
	};

	/// <summary>
	/// This table and strSpeedMax label the two ends of the speed control.
	/// </summary>
	private string[] strSpeedMin = {
		"Slow",
		"Медленно",
		"Langsam",
		"Lent",
		"Lento"
	};

	private string[] strSpeedMax = {
		"Fast",
		"Быстро",
		"Schnell",
		"Vite",
        "Rápidamente"
	};

	private string[] strGameType = {
		"Game type",
		"Вычисление",
		"Berechnung",
		"Type de jeu",
		"Tipo de juego"
	};

	/// <summary>
	/// SetLangLocal writes this caption into option 0 of drdGType and strGTypeExpByRes into option
	/// 1, so the order here must match the dropdown's own option order.
	/// </summary>
	private string[] strGTypeResByExp = {
		"Find result",
		"По примеру",
		"Finden ergebnis",
		"Trouver le résultat",
		"Encontrar el resultado"
	};

	private string[] strGTypeExpByRes = {
		"Find expression",
		"По результату",
		"Finden ausdruck",
		"Trouver l'expression",
		"Encontrar la expresión"
	};

	private string[] strLineNumbers = {
		"Lines",
		"Линии таблицы",
		"Linien",
		"lignes",
		"Líneas"
	};

	/// <summary>
	/// This table and strLFrom label the bounds of the table line range.
	/// </summary>
	private string[] strLTo = {
		"To",
		"До",
		"Bis",
		"jusqu'à",
        "a"
	};

	private string[] strLFrom = {
		"From",
		"От",
		"Von",
		"à partir de",
        "de"
	};

	/// <summary>
	/// The quoted mode name must match strGMOneCycle for each language, because both are plain text
	/// kept in step by hand.
	/// </summary>
	private string[] strLNmbrsInfo = {
		"Only in \"One cycle\" game mode",
		"Только в режиме игры \"Один цикл\"",
		"Nur in \"Ein Zyklus\" Spielmodus",
		"Uniquement dans le mode de jeu \"Un cycle\"",
        "Sólo en el modo de juego \"Un ciclo\""
	};

	private string[] strScrRes = {
		"Screen resolution",
		"Разрешение экрана",
		"Bildschirmauflösung",
		"Résolution d'écran",
        "Resolución de la pantalla"
	};

	private string[] strGVolume = {
		"Volume",
		"Громкость",
		"Volumen",
		"Volume",
        "Volumen"
	};

	/// <summary>
	/// Shared by all three volume sliders: SetLangLocal writes this to the min labels for the
	/// general, effects and music volume, and strVolumeMax to all three max labels.
	/// </summary>
	private string[] strVolumeMin = {
		"Min",
		"Тише",
		"Min",
		"Min",
        "Min"
	};

	private string[] strVolumeMax = {
		"Max",
		"Громче",
		"Max",
		"Max",
        "Max"
	};

	private string[] strEffVol = {
		"Effects volume",
		"Громкость эффектов",
		"Effektlautstärke",
		"Volume des effets",
        "Volumen de los efectos"
	};

	private string[] strMusicVol = {
		"Music volume",
		"Громкость музыки",
		"Musiklautstärke",
		"Volume de la musique",
        "Volumen de la música"
	};

	private string[] strGameMode = {
		"Game mode",
		"Режим игры",
		"Spielmodus",
		"Mode de jeu",
		"Modo de juego"
	};

	/// <summary>
	/// Starts with a space because InitGModeOptions appends it directly to a number: 300 with index
	/// 0 gives "300 points to win".
	/// </summary>
	private string[] strPtsToWin = {
		" points to win",
		" баллов для победы",
		" Punkte zu gewinnen",
		" points pour gagner",
		" puntos para ganar"
	};

	/// <summary>
	/// Becomes the last game mode option, after the five point targets.
	/// </summary>
	private string[] strGMOneCycle = {
		"One cycle",
		"Один цикл",
		"Ein Zyklus",
		"Un cycle",
		"Un ciclo"
	};

	private string[] strLang = {
		"Language",
		"Язык",
		"Sprache",
		"Langue",
        "Idioma"
	};

	/// <summary>
	/// strWin and strLoss are reached only through StrWin and StrLoss, never by SetLangLocal.
	/// </summary>
	private string[] strWin = {
		"The game is won!",
		"Победа!",
		"Das spiel ist gewonnen!",
		"Le jeu est gagné!",
        "El juego se gana!"
	};

	private string[] strLoss = {
		"The game is lost",
		"Игра проиграна",
		"Das spiel ist verloren",
		"Le jeu est perdu",
        "El juego se pierde"
	};

	/// <summary>
	/// Both time tables end with ": " so that a time value can be appended directly.
	/// </summary>
	private string[] strTime = {
		"Time: ",
		"Время: ",
		"Zeit: ",
		"Temps: ",
        "Tiempo: "
	};

	private string[] strGTime = {
		"Game time: ",
		"Время игры: ",
		"Spielzeit: ",
		"Temps de jeu: ",
        "Tiempo de juego: "
	};

	private string[] strBtnOK = {
		"OK",
		"ОК",
		"OK",
		"OK",
        "OK"
	};

	private string[] strBtnAbout = {
		"Author",
		"Автор",
		"Autor",
		"Auteur",
        "Autor"
	};

	/// <summary>
	/// Full help text written into txtHelp. The button captions and keys quoted inside it are plain
	/// text, so they must be kept in step with strNewGame, strOptions and strCancelGame by hand.
	/// </summary>
	private string[] strHelp = {
		"To start the game click \"NEW GAME\" or press F2 on the keyboard. Move the square to the sides using the keys on your keyboard - \"Right Arrow\", \"Left Arrow\" or \"D\", \"A\". To temporarily increase the speed of a moving square down, press \"Down Arrow\" or \"S\". Periodically, you can use a parachute that slows the movement (key \"Space\"). You can also control the game using the joystick. Place a moving square so that it is one box with the appropriate number to him, such as a square with \"2x2\" inscription, must be placed in the box with the \"4\" on it. When You completely fill all the squares of the active line, the next line of the table will become active. If You make a mistake, the line will be re-created. To win the game you need to fill in all lines of the table in game mode \"One cycle\", or to obtain the necessary number of points in the game mode \"Points to win\". Clicking on the \"SETTINGS\" button (or press F3) you can select various game options, such as to increase the speed of the game or to keep only part of lines of the table. At any time you can cancel a game started by clicking on \"CLOSE GAME\" or pressing F2.",
		"Чтобы начать игру нажмите кнопку \"НОВАЯ ИГРА\" или клавишу F2 на клавиатуре. Перемещайте движущийся квадрат в стороны с помощью клавиш на клавиатуре - \"Стрелка Вправо\", \"Стрелка Влево\" или \"D\", \"A\". Чтобы временно увеличить скорость движущегося квадрата вниз, используйте клавиши \"Стрелка Вниз\" или \"S\". Периодически можно использовать парашют, который замедлит скорость движения (клавиша \"Пробел\"). Управлять игрой можно также используя джойстик. Расположите движущийся квадрат так чтобы он находился в одном квадрате с подходящим ему примером или результатом, например квадрат с надписью \"2х2\", нужно расположить в квадрате с надписью \"4\". Когда Вы решите все примеры очередной линии, то активной станет следующая линия таблицы. Если Вы допустите ошибку, то линия с примерами будет создана заново. Чтобы победить в игре, нужно заполнить все линии таблицы в режиме игры \"Один цикл\", или набрать нужное количество баллов в режиме игры \"Баллы для победы\". Нажав на кнопку \"НАСТРОЙКИ\" (или клавишу F3) можно выбрать различные параметры игры, например увеличить скорость игры или оставить только часть линий таблицы. В любой момент можно отменить начатую игру нажав на кнопку \"ЗАВЕРШИТЬ ИГРУ\" или нажав клавишу F2.",
		"Um das Spiel zu starten klicken Sie auf die Schaltfläche \"NEUES SPIEL\" oder die Taste F2 auf der Tastatur. Verschieben Sie das Quadrat an den Seiten mit Hilfe der Tasten auf der Tastatur \"Pfeil Rechts\", \"Pfeil Links\" oder \"D\", \"A\". Um vorübergehend erhöhen die Geschwindigkeit des sich bewegenden Quadrat nach unten, verwenden Sie die \"Pfeil nach Unten\" oder \"S\". In regelmäßigen Abständen können Sie mit einem Fallschirm, verlangsamt die Bewegung (Leertaste). Sie können auch Steuern Sie das Spiel mithilfe des Joysticks. Positionieren Sie ein sich bewegendes Quadrat so damit befand er sich in einem Quadrat mit einer geeigneten Zahl ihm, zum Beispiel ein Quadrat mit der Aufschrift \"2x2\", im Quadrat zu platzieren mit der Aufschrift \"4\". Wenn Sie voll füllen Sie alle quadrate einer aktiven Gewinnlinie, folgende Zeile der Tabelle wird der aktive. Wenn Sie einen Fehler machen, dann Linie wird neu erstellt. Um das Spiel zu gewinnen, müssen Sie füllen Sie alle Linien der Tabelle im Spielmodus \"Ein Zyklus\", oder sich die erforderliche Anzahl von Punkten im Spielmodus \"Punkte zu gewinnen\". Indem Sie auf die Schaltfläche \"OPTIONEN\" (oder Taste F3) können Sie verschiedene Parameter des Spiels, zum Beispiel erhöhen die Geschwindigkeit des Spiels oder lassen Sie nur einen Teil der linien der Tabelle. Sie können jederzeit Abbrechen begonnene Spiel durch klicken auf die Schaltfläche \"ABBRECHEN SPIEL\" oder durch drücken der Taste F2.",
		"Pour démarrer le jeu, cliquez sur le bouton \"NOUVEAU JEU\" ou sur la touche F2 de votre clavier. Déplacez le carré à part à l'aide des touches du clavier \"Flèche Droite\", \"Flèche Gauche\" ou \"D\", \"A\". Pour augmenter temporairement la vitesse de mouvement du carré vers le bas, utilisez les touches \"Flèche vers le Bas\" ou \"S\". Périodiquement, vous pouvez utiliser un parachute qui ralentit le mouvement (touche \"Espace\"). Vous pouvez également contrôler le jeu en utilisant le joystick. Placez le pion carré pour qu'il se trouvait dans un carré convenable avec lui un certain nombre, par exemple le carré avec le nom \"2x2\", doit être placé dans le carré avec l'inscription \"4\". Lorsque Vous remplissez toutes les cases de la face active de la ligne, la prochaine ligne de la table devient actif. Si Vous faites une erreur, la ligne sera recréée. Pour gagner le jeu, vous devez remplir toutes les lignes de la table dans le mode de jeu \"Un cycle\", ou d'obtenir la bonne quantité de points dans le mode de jeu \"Points pour gagner\". En cliquant sur le bouton \"PARAMÈTRES\" (ou appuyez sur la touche F3), vous pouvez choisir des options de jeu, par exemple pour augmenter la vitesse de jeu ou de laisser seulement une partie des lignes de la table. Vous pouvez à tout moment annuler une partie qui a démarré en cliquant sur le bouton \"ANNULER LE JEU\" ou en appuyant sur la touche F2.",
		"Para iniciar el juego, haga clic en el botón \"NUEVO JUEGO\" o la tecla F2 en el teclado. Mueva el cuadrado de lado a lado, con la ayuda de las teclas - \"Flecha Derecha\", \"Flecha Izquierda\" o \"D\", \"A\". Para aumentar temporalmente la velocidad de movimiento del cuadrado hacia abajo, utilice las teclas \"Flecha hacia Abajo\" o \"S\". Periódicamente, usted puede utilizar un paracaídas que ralentiza el movimiento (tecla \"Espacio\"). También puede controlar el juego con un joystick. Coloque el movimiento del cuadrado de modo que quede un cuadrado es el adecuado para él un número, por ejemplo el cuadrado con la inscripción \"2x2\", se debe colocar en un cuadrado con la inscripción \"4\". Cuando Usted rellene todas las casillas de una línea de pago activa, la siguiente línea de la tabla se activa. Si Usted comete un error, entonces la línea se vuelve a crear. Para ganar el juego, es necesario llenar todas las líneas de la tabla en el modo de juego \"Un ciclo\", o para obtener el número requerido de puntos en el modo de juego \"Puntos para ganar\". Haciendo clic en el botón \"OPCIONES\" (o la tecla F3) puede elegir entre varias opciones de juego, como por ejemplo aumentar la velocidad del juego o dejar sólo una parte de las líneas de la tabla. En cualquier momento puede cancelar iniciado el juego haciendo clic en el botón \"ANULAR EL JUEGO\", o pulsando la tecla F2."
	};

	#endregion

    public Dropdown drdLangLocal; // выбор языка в настройках игры

	// элементы интерфейса, которые нужно локализовать
	public Text txtBtnNewGame, txtBtnOptions, txtBtnPause, txtBtnExit, 
		txtShuffle, txtSpeed, txtSpeedMin, txtSpeedMax,
		txtGameType;
	/// <summary>
	/// SetLangLocal overwrites its first two options in place, so it must already hold at least two
	/// entries.
	/// </summary>
	public Dropdown drdGType;
	/// <summary>
	/// Each volume slider has its own min and max Text, but all three pairs receive the same
	/// strings.
	/// </summary>
	public Text txtLNumbers, txtLTo, txtLFrom, txtLNmbrsInfo, 
		txtScrRes, 
		txtGVolume, txtGVolumeMin, txtGVolumeMax, 
		txtEffVol, txtEffVolMin, txtEffVolMax, 
		txtMusicVol, txtMusicVolMin, txtMusicVolMax, 
		txtGameMode;
	/// <summary>
	/// InitGModeOptions empties and refills this dropdown on every language change.
	/// </summary>
	public Dropdown drdGameMode;
	public Text txtLanguage, txtBtnOK, txtHelp, txtBtnAbout;

    //------------------------------------------------------------------------------

    public void InitLangOptions()
    { 
        // initialize list of languages
        foreach (string language in langNames)
        {
            // Each language name is shown in its own language, so the list stays readable whatever
            // language is currently active.
            Dropdown.OptionData data = 
                new Dropdown.OptionData(language);
            // Options are appended to whatever the dropdown already holds. Their positions equal
            // the langNames indices only if it starts empty and this method runs once.
            drdLangLocal.options.Add(data);
        }
        // Updates the caption, which would otherwise not show the newly added options.
        drdLangLocal.RefreshShownValue();
    }

    //------------------------------------------------------------------------------

    public int GetDefLangID()
    { 
        // detect system language at start and set it if exists

        int langID = 0;
        // Unlisted system languages keep the default of 0; for example, Italian or Japanese gives
        // English.
        switch (Application.systemLanguage)
        {
            // Russian, Belarusian and Ukrainian all map to the Russian tables.
            case SystemLanguage.Russian: langID = 1; break;
            case SystemLanguage.Belarusian: langID = 1; break;
            case SystemLanguage.Ukrainian: langID = 1; break;
            case SystemLanguage.German: langID = 2; break;
            case SystemLanguage.French: langID = 3; break;
            case SystemLanguage.Spanish: langID = 4; break;
            // Portuguese has no table of its own and falls back to Spanish at index 4.
            case SystemLanguage.Portuguese: langID = 4; break;
        }

        return langID;
    }

    //------------------------------------------------------------------------------

    public void SetLangLocal(int langID)
    { // set local language 

        // init game's UI
        txtBtnNewGame.text = strNewGame[langID];
        // Each line indexes its table directly; any langID outside 0 to 4 throws
        // IndexOutOfRangeException.
        txtBtnOptions.text = strOptions[langID];
        txtBtnPause.text = strPause[langID];
        txtBtnExit.text = strExit[langID];
        txtShuffle.text = strShuffle[langID];
        txtSpeed.text = strSpeed[langID];
        txtSpeedMin.text = strSpeedMin[langID];
        txtSpeedMax.text = strSpeedMax[langID];
        txtGameType.text = strGameType[langID];
        // Changes the text of options that already exist instead of rebuilding the list, so the
        // entries and their count stay the same.
        drdGType.options[0].text = strGTypeResByExp[langID];
        drdGType.options[1].text = strGTypeExpByRes[langID];
        // Needed because editing option text does not update the caption already shown.
        drdGType.RefreshShownValue();
        txtLNumbers.text = strLineNumbers[langID];
        txtLTo.text = strLTo[langID];
        txtLFrom.text = strLFrom[langID];
        txtLNmbrsInfo.text = strLNmbrsInfo[langID];
        txtScrRes.text = strScrRes[langID];
        txtGVolume.text = strGVolume[langID];
        // The same min and max strings go to all three volume controls here and in the lines
        // below.
        txtGVolumeMin.text = strVolumeMin[langID];
        txtGVolumeMax.text = strVolumeMax[langID];
        txtEffVol.text = strEffVol[langID];
        txtEffVolMin.text = strVolumeMin[langID];
        txtEffVolMax.text = strVolumeMax[langID];
        txtMusicVol.text = strMusicVol[langID];
        txtMusicVolMin.text = strVolumeMin[langID];
        txtMusicVolMax.text = strVolumeMax[langID];
        txtGameMode.text = strGameMode[langID];
        txtLanguage.text = strLang[langID];
        txtBtnOK.text = strBtnOK[langID];
        // Help text is swapped along with the labels, so the help panel follows the language
        // change at once.
        txtHelp.text = strHelp[langID];
        txtBtnAbout.text = strBtnAbout[langID];
        // init game's Game Mode options
        InitGModeOptions(langID);
    }

    //------------------------------------------------------------------------------

    public void InitGModeOptions(int langID)
    { 
        // clear previously installed options
        drdGameMode.ClearOptions();
        // add options of game mode
        Dropdown.OptionData data;
        // Produces the targets 100, 200, 300, 400 and 500, so the points options sit at indices 0
        // to 4.
        for (int i = 100; i <= 500; i += 100)
        {
            // The number and the suffix are joined directly; for langID 2 and i = 200 this gives
            // "200 Punkte zu gewinnen".
            data =
                new Dropdown.OptionData(i.ToString() +
                    strPtsToWin[langID]);
            drdGameMode.options.Add(data);
        }
        // "One cycle" is always added last, at index 5, after the five point targets.
        data = new Dropdown.OptionData(strGMOneCycle[langID]);
        drdGameMode.options.Add(data);
        // Refreshes the caption so the shown option uses the new language.
        drdGameMode.RefreshShownValue();
    }

    //------------------------------------------------------------------------------

	public string StrNewGame(int langID)
	{
		// None of the getters checks langID; a value outside 0 to 4 throws
		// IndexOutOfRangeException.
		return strNewGame[langID];
	}

    //------------------------------------------------------------------------------

	public string StrCancelGame(int langID)
	{
		// This is the only way strCancelGame is read.
		return strCancelGame[langID];
	}

    //------------------------------------------------------------------------------

	public string StrPause(int langID)
	{
		return strPause[langID];
	}

    //------------------------------------------------------------------------------

	public string StrErrCount(int langID)
	{
		// The caller appends the count after the returned prefix.
		return strErrCount[langID];
	}

    //------------------------------------------------------------------------------

	public string StrWin(int langID)
	{
		return strWin[langID];
	}

    //------------------------------------------------------------------------------

	public string StrLoss(int langID)
	{
		return strLoss[langID];
	}

    //------------------------------------------------------------------------------

	public string StrScore(int langID)
	{
		// Like StrErrCount, it returns a prefix that ends with ": ".
		return strScore[langID];
	}

    //------------------------------------------------------------------------------

	public string StrGTime(int langID)
	{
		return strGTime[langID];
	}

    //------------------------------------------------------------------------------

	public string StrTime(int langID)
	{
		return strTime[langID];
	}

    //------------------------------------------------------------------------------
}
