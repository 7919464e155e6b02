/*
 * Keeps player settings and the last play result in a lazily created singleton. Values load once
 * from Net_ST's text store, and every change is written straight back. Booleans are stored as the
 * strings "true" and "false". Changing the notice option reschedules the weekly local reminders
 * through Local_Push.
 */
using UnityEngine;
using System;

public class STD
{
	private static STD instance;
	
	public string   m_myNick = string.Empty;               
	public string   m_myNewMail = "0";
	
	public string   m_skeleton_json = string.Empty; 
	
	public VIEW_STATE	m_isView_MainPolicy;
	public VIEW_STATE	m_isView_MainNotice;
	public VIEW_STATE	m_isView_MainAttendance;
	public VIEW_STATE	m_isView_MainOthergame;
	public int          m_attendanceCount			= 0;
	public int          m_server_app_ver			= 0;

	private bool m_isBGM        = true;
	private bool m_isFX	        = true;
	private bool m_isNOTI 		= true;
	// 마지막 플레잉 기록.
	private string 		m_textSTAGE	= string.Empty;
	private int 		m_textRANK 	= 0;
	private int 		m_textPOINT = 0;
	
	private STD() 
	{
		// A missing key defaults to true, and any stored text other than "true" reads as false.
		m_isBGM         = Net_ST.I.LOADTEXT("OPTION_BGM", "true") == "true"; 
		m_isFX          = Net_ST.I.LOADTEXT("OPTION_FX",  "true") == "true";
		m_isNOTI        = Net_ST.I.LOADTEXT("OPTION_NOTI",  "true") == "true";
		
		m_textSTAGE = Net_ST.I.LOADTEXT("PLAYING_STAGE",  "- / -");		
		// When nothing is saved, the defaults are stage "- / -", rank 0 and point 100.
		m_textRANK = int.Parse(Net_ST.I.LOADTEXT("PLAYING_RANK",  "0"));
		m_textPOINT = int.Parse(Net_ST.I.LOADTEXT("PLAYING_POINT",  "100"));
	}
	
	public static STD I
	{
		get 
		{
			// The singleton is created on first access, and its constructor reads the store, so
			// Net_ST must be ready by then.
			if (instance == null) instance = new STD(); 
			
			return instance;
		}
	}
	
	public bool MAINMENU_POLICY
	{
		// Not cached; every access reads the store again.
		get { return  Net_ST.I.LOADTEXT("MAINMENU_POLICY", "false") == "true"; }
		set { Net_ST.I.SAVETEXT("MAINMENU_POLICY", value ? "true" : "false"); }
	}
	
	public bool OPTION_BGM
	{
		get { return m_isBGM; }
		set { m_isBGM = value; Net_ST.I.SAVETEXT("OPTION_BGM", value ? "true" : "false"); }
	}
	
	public bool OPTION_FX
	{
		get { return m_isFX; }
		set { m_isFX = value; Net_ST.I.SAVETEXT("OPTION_FX", value ? "true" : "false");}
	}
	
	public bool OPTION_NOTI 
	{
		get { return m_isNOTI; }
		// Rescheduling runs after the save, so Local_Push sees the new value.
		set { m_isNOTI = value; Net_ST.I.SAVETEXT("OPTION_NOTI", value ? "true" : "false"); Local_Push(); }
	}
		
	public string PLAYING_STAGE
	{
		get { return m_textSTAGE; }
		set { m_textSTAGE = value; Net_ST.I.SAVETEXT("PLAYING_STAGE", value);}
	}

	public int PLAYING_RANK
	{
		get { return m_textRANK; }
		set { m_textRANK = value; Net_ST.I.SAVETEXT("PLAYING_RANK", value.ToString());}
	}

	public int PLAYING_POINT
	{
		get { return m_textPOINT; }
		set { m_textPOINT = value; Net_ST.I.SAVETEXT("PLAYING_POINT", value.ToString());}
	}
	
	public void Local_Push()
	{
		// Cancelling everything first means that switching notices off leaves no reminders, and
		// repeated calls do not stack them.
		STM.I.Local_PUSH_CancelAll();
		
		if (OPTION_NOTI == true)
		{
			// Weekend reminders fire at 12:30 and weekday reminders at 18:00, each under the id
			// "weekPush0" plus the day name.
			WeekendPush(DayOfWeek.Saturday, "Drill Crush", "우주에서 SOS메시지가 도착했습니다!");
			WeekendPush(DayOfWeek.Sunday, "Drill Crush", "우주에서 SOS메시지가 도착했습니다!");
			
			WeekPush(DayOfWeek.Monday, "Drill Crush", "지금 뚫어주세요! Drill 이 얼어 붙어가고 있습니다!!");
			WeekPush(DayOfWeek.Tuesday, "Drill Crush", "지금 뚫어주세요! Drill 이 얼어 붙어가고 있습니다!!");
			WeekPush(DayOfWeek.Wednesday, "Drill Crush", "지금 뚫어주세요! Drill 이 얼어 붙어가고 있습니다!!");
			WeekPush(DayOfWeek.Thursday, "Drill Crush", "지금 뚫어주세요! Drill 이 얼어 붙어가고 있습니다!!");
			WeekPush(DayOfWeek.Friday, "Drill Crush", "지금 뚫어주세요! Drill 이 얼어 붙어가고 있습니다!!");
		}
	}

	void WeekendPush(DayOfWeek dayofWeek, string title, string text)
	{
		DateTime _today = System.DateTime.Now;

		// On the target weekday at or after 12:30, the reminder moves a week ahead. Saturday 13:00
		// gives next Saturday 12:30, while Saturday 9:00 gives today 12:30. AddDays(7) keeps the
		// weekday, so the loop below leaves the date alone.
		if (_today.DayOfWeek == dayofWeek)
		{
			if (_today.Hour > 12)
			{
				_today = _today.AddDays(7);
			}
			else if (_today.Hour == 12)
			{
				if (_today.Minute >= 30)
				{
					_today = _today.AddDays(7);
				}
			}
		}
		
		while (_today.DayOfWeek != dayofWeek) _today = _today.AddDays(1);
		
		// Fixes the time of day after the loop has reached the target weekday.
		DateTime _date = new DateTime(_today.Year, _today.Month, _today.Day, 12, 30, 0);

		string _title = STM.I.Trans(title);
		string _text = STM.I.Trans(text);
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// On iOS the title is placed in front of the body text.
			_text = _title + "\r\n" + _text;
		}
		
		// The delay is the number of whole seconds from now to the fire time.
		STM.I.Local_PUSH("weekPush0" + dayofWeek, _title, _text,
			(int)(_date - System.DateTime.Now).TotalSeconds);
	}

	void WeekPush(DayOfWeek dayofWeek, string title, string text)
	{
		DateTime _today = System.DateTime.Now;

		// Same rule as the weekend reminders, with an 18:00 cutoff; 18:00 exactly already counts
		// as passed.
		if (_today.DayOfWeek == dayofWeek)
		{
			if (_today.Hour >= 18)
			{
				_today = _today.AddDays(7);
			}
		}

		while (_today.DayOfWeek != dayofWeek) _today = _today.AddDays(1);
		
		DateTime _date = new DateTime(_today.Year, _today.Month, _today.Day, 18, 0, 0);

		string _title = STM.I.Trans(title);
		string _text = STM.I.Trans(text);
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			_text = _title + "\r\n" + _text;
		}
		
		STM.I.Local_PUSH("weekPush0" + dayofWeek, _title, _text,
			(int)(_date - System.DateTime.Now).TotalSeconds);
	}

	void FourWeekPush(DayOfWeek dayofWeek)
	{
		DateTime _today = System.DateTime.Now;

		if (_today.DayOfWeek == dayofWeek)
		{
			if (_today.Hour > 12)
			{
				_today = _today.AddDays(7);
			}
			else if (_today.Hour == 12)
			{
				if (_today.Minute >= 30)
				{
					_today = _today.AddDays(7);
				}
			}
		}

		while (_today.DayOfWeek != dayofWeek) _today = _today.AddDays(1);
		
		DateTime _date = new DateTime(_today.Year, _today.Month, _today.Day, 12, 30, 0);

		string _title = "100 " + STM.I.Trans("별");
		string _text = STM.I.Trans("(Push) '환경설정'에서 ON/OFF 가능");
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			_text = _title + "\r\n" + _text;
		}
		
		STM.I.Local_PUSH("weekPush0" + dayofWeek, _title, _text,
						 (int)(_date - System.DateTime.Now).TotalSeconds);
		
		// One week is 604800 seconds. The four reminders fire at the same time on four consecutive
		// weeks under the ids weekPush0 to weekPush3.
		int _week_sec = 60 * 60 * 24 * 7;
		
		STM.I.Local_PUSH("weekPush1" + dayofWeek, _title, _text,
						 (int)(_date - System.DateTime.Now).TotalSeconds + _week_sec);
		
		STM.I.Local_PUSH("weekPush2" + dayofWeek, _title, _text,
						 (int)(_date - System.DateTime.Now).TotalSeconds + _week_sec * 2);
		
		STM.I.Local_PUSH("weekPush3" + dayofWeek, _title, _text,
						 (int)(_date - System.DateTime.Now).TotalSeconds + _week_sec * 3);
	}

}
