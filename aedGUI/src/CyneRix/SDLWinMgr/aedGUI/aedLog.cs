using System;
using System.IO;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// Log file for aedGUI.
	/// </summary>
	public class aedLog
	{
		//--------------------------------------------------//
		/// <summary>
		/// Get/Set the current log level.
		/// </summary>
		//--------------------------------------------------//
		public aedLogLevels LogLevel
		{
			get { return logLevel; }
			set { logLevel = value; }
		}
		
		aedLogLevels logLevel = aedLogLevels.All;
		
		
		/// <summary>
		/// The path is resolved once for each instance.
		/// </summary>
		string logfile = Utils.GetAbsoluteFilePath("aedgui.log");
		
		//--------------------------------------------------//
		/// <summary>
		/// Constructor.
		/// </summary>
		//--------------------------------------------------//
		public aedLog()
		{
			// Each new log instance starts a fresh file, deleting the output of earlier runs.
			if (File.Exists(logfile))
			{ File.Delete(logfile); }
		}
		
		//--------------------------------------------------//
		/// <summary>
		/// Log a message.
		/// </summary>
		/// <param name='type'>
		/// Type of message.
		/// </param>
		/// <param name='message'>
		/// Message to be logged.
		/// </param>
		//--------------------------------------------------//
		public void LogMessage(aedLogMessageType type, string message)
		{
			// check current log level first
			if (logLevel == aedLogLevels.NoticesOnly && type != aedLogMessageType.Notice)
			{ return; }
			// Level All still drops Debug messages and NoticesOnly keeps only Notice messages. Any
			// other level lets every type through.
			if (logLevel == aedLogLevels.All && type == aedLogMessageType.Debug)
			{ return; }
			
			// open massage format
			string msg = "[{0}] aedGUI {1} == {2}";
			
			// Push message through formatting
			string s = string.Format(msg,
			                         System.DateTime.Now.ToString(Constants.DateTimeFormat),
			                         type.ToString(),
			                         message);
			
			// if it's a debug message, do not output
			if (type != aedLogMessageType.Debug)
			{
				// Debug messages never reach the console but still go to the file when the level
				// allows them.
				Console.WriteLine(s);
			}
			
			// Output
			lock (this)
			{
				// The file is opened and closed for every message. The lock only serialises
				// writers sharing this instance.
				StreamWriter sw = File.AppendText(logfile);
				sw.WriteLine(s);
				sw.Close();
			}
		}
	}
}
