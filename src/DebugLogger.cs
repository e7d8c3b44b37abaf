using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class DebugLogger : MonoBehaviour
{
	public static DebugLogger Instance;
	public LoggerSettings Settings = new LoggerSettings();
	
	public bool IsVisible;
	
	private List<LogStorage> LogData = new List<LogStorage>();
	
	private string lastMessage = string.Empty;
	private string buttonString = string.Empty;
	private int buttonToggle = 0;
	
	private int repeatedMessageCounter;
	
	private bool targetingMessage;
	private int targetingMessageID = -1;
	
	private Texture2D lastScreenieTexture;
	
	private bool camerasHiden;
	private List<Camera> hiddenCameras = new List<Camera>();
	
	void Awake()
	{
		//We do not want this debugger to be deleted on a level load.
		DontDestroyOnLoad(this.gameObject);
		IsVisible = !Settings.StartHidden;
		if(!Instance)
		{
			Instance = this;
		} else
		{
			Destroy(this);
		}
	}
	
	void OnEnable()
	{
		//We must register this delegate when we are enabled to ensure that we get 
		RegisterLogCallback();
	}
	
	void xOnLevelWasLoaded()
	{
		RegisterLogCallback();		
	}
	
	void OnDisable()
	{
		//Unregister the delegate on disable.
		UnlinkLogCallback();
	}
	
	void RegisterLogCallback()
	{
		//Register with the main engine/runtime log.
		Application.logMessageReceived += HandleLog;		
	}
	
	void UnlinkLogCallback()
	{
		Application.logMessageReceived -= HandleLog;		
	}
	
	void HandleLog (string inCondition, string inStackTrace, LogType inType)
	{
		//Capture and compare strings. 
		if(lastMessage == inCondition)
		{
			//Yes, we've got a repeated message.
			repeatedMessageCounter++;
		} else 
		{
			repeatedMessageCounter = 0;
		}
		
		if(repeatedMessageCounter < Settings.RepeatedMessageCutOff)
		{
			targetingMessage = false;
			targetingMessageID = -1;
		
			if(inCondition.IndexOf("Editor:")!=0){// block some lines Unity spams the console with
				
				//Add a new log data entry containing all the information we need.
				LogData.Add(new LogStorage(inCondition, inType, inStackTrace));
					
			}
		
			if(LogData.Count > Settings.MaxLinesVisible)
			{
				LogData.RemoveAt(0);
			}
			
			//No clauses matched, add this entry for the next round of the comparison process.
			lastMessage = inCondition;
		}
	}
	
	void targetMessage(int inIndex)
	{
		targetingMessage = true;
		targetingMessageID = inIndex;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(IsVisible)
		{
			return;
		}
		
		if(Input.GetMouseButtonUp(0))
		{
			float x = Screen.width;
			float y = Screen.height;
			
			float touchPositionX = Input.mousePosition.x;
			float touchPositionY = Input.mousePosition.y;
			
			bool tmpLeftRight = false;
			bool tmpDownUp = false;
			
			if(touchPositionX>(x*.5f) && touchPositionX<(x*.75f))
			{
				tmpLeftRight = true;
			}
			
			if(touchPositionX>(x*.75f) && touchPositionX<(x*1f))
			{
				tmpLeftRight = false;
			}
			
			if(touchPositionY>(y*.75f) && touchPositionY<(y*1f))
			{
				tmpDownUp = false;
			}
			
			if(touchPositionY>(y*.5f) && touchPositionY<(y*.75f))
			{
				tmpDownUp = true;
			}
			
			if(tmpDownUp==false && tmpLeftRight==true)
			{
				buttonString+="1";
			}
			
			if(tmpDownUp==false && tmpLeftRight==false)
			{
				buttonString+="2";
			}
			
			if(tmpDownUp==true && tmpLeftRight==true)
			{
				buttonString+="3";
			}
			
			if(tmpDownUp==true && tmpLeftRight==false)
			{
				buttonString+="4";
			}
			
			//Keep to a length of 16 so we can't overbound.
			while(buttonString.Length>16)
			{
				buttonString = buttonString.Remove(0,1);
			}
			
			
			if(buttonString=="1234223432344234")
			{
				IsVisible = true;
				buttonString = string.Empty;
			}
		}	
	}
	
	void OnGUI()
	{
		if(!IsVisible)
		{
			return;
		}
		
		GUIStyle tmpStyle = new GUIStyle();
		tmpStyle.fontSize = Settings.FontSize;
		
		GUIStyle subStyle = new GUIStyle();
		subStyle.fontSize = Settings.FontSize;
		subStyle.normal.textColor = Color.white;
		
		//Overbound the default button style.
		GUIStyle tmpButtonStyle = new GUIStyle("button");
		tmpButtonStyle.fontSize = 30;
		
		//Provide an overlay over the whole screen to stop stacktrace display elements infringing on the visible screen.
		if(camerasHiden)
		{
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height),new GUIContent());
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height),new GUIContent());
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height),new GUIContent());
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height),new GUIContent());
		}		
		
		float tmpYPointer = Settings.LabelSpacing+60;
		
		//Label instructions.
		subStyle.normal.textColor = Color.blue;
		Rect backLabelPosition 		= new Rect(10, tmpYPointer, Screen.width-20, 20);
		Rect foreLabelPosition 		= new Rect(11, tmpYPointer+1, Screen.width-29, 20);
		string labelDisplay			= "Logger active. Click for detailed information.";
		GUI.Label(backLabelPosition, labelDisplay, tmpStyle);
		GUI.Label(foreLabelPosition, labelDisplay, subStyle);
				
				
		tmpYPointer += 20;
		
		//No point processing data if the stack is empty.
		if(LogData.Count>0)
		{
			for(int i =0; i<LogData.Count; i++)
			{
				//Calculate text block position.
				string tmpDisplayString = LogData[i].StringType.ToString()+" "+LogData[i].VisibleString;
					
				if(i%2 == 0)
				{
					//Flash to give style to the overlaying messages.
					tmpDisplayString = "**"+" "+tmpDisplayString;
				} else
				{
					tmpDisplayString = "xx"+" "+tmpDisplayString;				
				}
				
				Vector2 tmpTextBlockSize = GUI.skin.GetStyle(string.Empty).CalcSize(new GUIContent(tmpDisplayString));
			
				//Position the backing text boxes.
				Rect backLabelPos 		= new Rect(10, tmpYPointer, tmpTextBlockSize.x, tmpTextBlockSize.y);
				Rect foreLabelPos 		= new Rect(11, tmpYPointer+1, tmpTextBlockSize.x, tmpTextBlockSize.y);
				tmpYPointer += tmpTextBlockSize.y+Settings.LabelSpacing;
				//Apply colour values to the frontal most textbox.
				switch(LogData[i].StringType)
				{
					case LogType.Error:
					{
						subStyle.normal.textColor = Color.red;
						break;
					}
					
					case LogType.Exception:
					{
						subStyle.normal.textColor = Color.cyan;
						break;
					}
					
					case LogType.Log:
					{
						subStyle.normal.textColor = Color.green;
						break;
					}
					
					case LogType.Warning:
					{
						subStyle.normal.textColor = Color.yellow;
						break;
					}
					
					default:
					{
						subStyle.normal.textColor = (i%2==0 ? new Color(0.8f, 0.8f, 1f) : new Color(0.9f, 0.9f, 1));
						break;
					}
				}
				
				if(GUI.Button(backLabelPos, tmpDisplayString, tmpStyle))
				{
					targetMessage(i);
				}
				
				if(GUI.Button(foreLabelPos, tmpDisplayString, subStyle))
				{
					targetMessage(i);
				}
				
				if(targetingMessage && targetingMessageID == i)
				{
					tmpDisplayString = LogData[i].StackTrace;
					tmpTextBlockSize = GUI.skin.GetStyle(string.Empty).CalcSize(new GUIContent(tmpDisplayString));
				
					//Position the backing text boxes.
					backLabelPos 		= new Rect(10, tmpYPointer, tmpTextBlockSize.x, tmpTextBlockSize.y);
					foreLabelPos 		= new Rect(11, tmpYPointer+1, tmpTextBlockSize.x, tmpTextBlockSize.y);
					tmpYPointer += tmpTextBlockSize.y+Settings.LabelSpacing;
					
					subStyle.normal.textColor = new Color(0.8f, 0.8f, 1f);
					GUI.Label(backLabelPos, tmpDisplayString, tmpStyle);
					GUI.Label(foreLabelPos, tmpDisplayString, subStyle);
				}
				
			}
		}
		
		//If the counter is more than or equal to the setting value, show the overlay telling the user that the message is repeating.
		if(repeatedMessageCounter >= Settings.RepeatedMessageCutOff)
		{
			string repeatMessage 		= "Repeated message clamped! x "+Settings.RepeatedMessageCutOff; 
			Vector2 tmpTextBlockSize 	= GUI.skin.GetStyle(string.Empty).CalcSize(new GUIContent(repeatMessage));
			Rect backLabelPos 			= new Rect(10, tmpYPointer, Screen.width-20, tmpTextBlockSize.y);
			Rect foreLabelPos 			= new Rect(11, tmpYPointer+1, Screen.width-29, tmpTextBlockSize.y);
			tmpYPointer 				+= tmpTextBlockSize.y+Settings.LabelSpacing;
			subStyle.normal.textColor 	= new Color(0.6f, 1f, 1f);
			GUI.Label(backLabelPos, repeatMessage, tmpStyle);
			GUI.Label(foreLabelPos, repeatMessage, subStyle);
		}
		
		//Draw the control buttons.
		if(GUI.Button(new Rect(Screen.width-110, 60+buttonToggle, 100, 40),"Close", tmpButtonStyle))
		{
			if(camerasHiden)
			{
				showCameras();
			}
			
			if(Settings.AllowReopen)
			{
				IsVisible = false;
			} else
			{
				enabled = false;	
			}
		}
		
		if(GUI.Button(new Rect(Screen.width-220, 60+buttonToggle, 100, 40),"Clear", tmpButtonStyle))
		{
			LogData.Clear();
			repeatedMessageCounter = 0;
			targetingMessage = false;
		}
		
		//Add a unique button for hiding cameras.
		if(!camerasHiden)
		{
			if(GUI.Button(new Rect(Screen.width-330, 120+buttonToggle, 150, 40),"Hide Cam", tmpButtonStyle))
			{
				hideCameras();
			}
		} else
		{
			if(GUI.Button(new Rect(Screen.width-330, 120+buttonToggle, 150, 40),"Unhide", tmpButtonStyle))
			{
				showCameras();
			}
		}
		
		//Add a unique button for inter-scene screenshots 8).
		if(GUI.Button(new Rect(Screen.width-160, 120+buttonToggle, 150, 40),"Screenie", tmpButtonStyle))
		{
			StartCoroutine(doScreenie());
		}
		
		if(GUI.Button(new Rect(Screen.width-330, 60+buttonToggle, 100, 40),"Move", tmpButtonStyle))
		{
			buttonToggle = (buttonToggle==288) ? 0 : 288;
		}
	}
	
	System.Collections.IEnumerator doScreenie()
	{
		yield return new WaitForEndOfFrame();
		if(lastScreenieTexture != null)
		{
			Destroy(lastScreenieTexture);
		}
		lastScreenieTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		lastScreenieTexture.ReadPixels(new Rect(0,0,Screen.width, Screen.height), 0, 0);
		lastScreenieTexture.Apply();
		byte[] bytesies = lastScreenieTexture.EncodeToPNG();
		File.WriteAllBytes("/mnt/sdcard/DCIM/Images/DebugLogger_"+Random.value.ToString("F4")+".png", bytesies);
		
		Debug.Log("Screenie Attempted...");
	}
	
	void hideCameras()
	{
		Camera[] tmpCameraList = FindObjectsOfType<Camera>();
		
		//We want to store those cameras for re-access.
		hiddenCameras = new List<Camera>();
		
		foreach(Camera cameraLoop in tmpCameraList)
		{	
			hiddenCameras.Add(cameraLoop);
			//Exterminate!
			cameraLoop.gameObject.SetActive(false);
		}
		
		camerasHiden = true;	
	}
	
	public static void forceOpen()
	{
		if(Instance)
		{
			Instance.IsVisible = true;
		}
	}
	public static void forceHideCameras()
	{
		if(Instance)
		{
			Instance.hideCameras();
		}
	}
	
	void showCameras()
	{
		if(camerasHiden)
		{
			//Restore the ~dozen cameras
			foreach(Camera cameraLoop in hiddenCameras)
			{
				//Its possible for a camera to be destroyed and the array to still know about it.
				if(cameraLoop!=null)
				{
					cameraLoop.gameObject.SetActive(true);
				}
			}
		}
		camerasHiden = false;
	}
}
