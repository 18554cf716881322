/*
 * Keeps a rolling text log in gamelog.txt under persistentDataPath. Awake sets the path, Start
 * loads any existing lines, and each WriteLine appends a timestamped entry, drops the oldest entry
 * once more than 100 are held, and rewrites the whole file.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class GameLogMgr : MonoBehaviour {

    public const int maxLogFileLines = 100;
    private string _textFilePath;
    List<string> logLines = new List<string>();

	// Functions ----------------------------------------------

    public void Awake() {
        _textFilePath = Application.persistentDataPath + "/gamelog.txt";
    }

    public void Start() {
        if ( File.Exists( _textFilePath ) ) {
            string line;
            StreamReader reader = new StreamReader( _textFilePath );
            while ( ( line = reader.ReadLine() ) != null ) {
                logLines.Add( line );
            }
            reader.Close();
        }
    }

	public void WriteLine( string message ) {
        // Each entry is the short date, " @ ", the long time, " > " and the message, with the date
        // and time formatted for the current culture.
        logLines.Add( string.Format ("{0} @ {1} > {2}",
            System.DateTime.Now.ToShortDateString(), 
            System.DateTime.Now.ToLongTimeString(), 
            message
		    )
        );

        if ( logLines.Count > maxLogFileLines ) {
            logLines.RemoveAt( 0 );
        }

        // CreateText replaces the file, so after each write it holds exactly the in-memory list.
        using ( StreamWriter sw = File.CreateText( _textFilePath ) ) {
            foreach ( string log in logLines ) {
                sw.WriteLine( log );
            }
        }
	}
}
