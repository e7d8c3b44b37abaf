/*
 * Serializable data holders for the debug logger: one captured log entry with its text, type and
 * stack trace, and the logger's display settings with their default values.
 */
using UnityEngine;

[System.Serializable]
public class LogStorage{
	public string VisibleString; 
	public LogType StringType; 
	public string StackTrace;
	public LogStorage(string InVisibleString, LogType InStringType, string InStackTrace){
		VisibleString = InVisibleString;
		StringType = InStringType;
		StackTrace = InStackTrace;
	}
}

[System.Serializable]
public class LoggerSettings{
	public bool StartHidden = false;
	public bool AllowReopen = true;
	public int MaxLinesVisible = 20;
	public float LabelSpacing = 4;
	public int FontSize = 18;
	public int RepeatedMessageCutOff = 5;
}
