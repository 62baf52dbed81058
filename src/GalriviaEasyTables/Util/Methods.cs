using System;
using System.IO;

using System.Windows.Forms;
using System.Threading;

namespace Galrivia.EasyTables.Util
{
	public enum LoggerEventType
	{
		Info,
		Error
	}

	/// <summary>
	/// Утилита записи событий в лог
	/// </summary>
	public class Logger
	{
		#region private
		// версия приложения
		protected static String _applicationVersion = String.Empty;

		protected static String _userName = String.Empty;
		#endregion // private

		/// <summary>
		/// Constructor
		/// </summary>
		static Logger()
		{
			try
			{
				_applicationVersion = Application.ProductVersion;
			}
			catch
			{
			}
		}

		protected Logger()
		{

		}

		#region ++ Virtual methods ++
		/// <summary>
		/// запись данных в лог
		/// </summary>
		/// <param name="theLoggerEventType"></param>
		/// <param name="theEvent"></param>
		/// <param name="theInfo"></param>
		public virtual void toLog(LoggerEventType theLoggerEventType, String theEvent, String theInfo)
		{
		}

		/// <summary>
		/// запись события об ошибке
		/// </summary>
		/// <param name="theEvent"></param>
		/// <param name="theInfo"></param>
		public virtual void Error(String theEvent, String theInfo)
		{
			toLog(LoggerEventType.Error, theEvent, theInfo);
		}

		/// <summary>
		/// запись событий, не связанных с ошибкой
		/// выполнения приложения
		/// </summary>
		/// <param name="theEvent"></param>
		/// <param name="theInfo"></param>
		public virtual void Info(String theEvent, String theInfo)
		{
			toLog(LoggerEventType.Info, theEvent, theInfo);
		}
		#endregion // Virtual methods
	}

	/// <summary>
	/// Запись в файл
	/// </summary>
	public class LoggerInFile : Logger
	{
		#region private
		private String _fileName = "";
		#endregion // private

		/// <summary>
		/// запрещение создания объекта без параметров
		/// </summary>
		protected LoggerInFile()
		{

		}

		/// <summary>
		/// конструктор
		/// </summary>
		/// <param name="theFileName">см. FileName</param>
		public LoggerInFile(String theFileName)
		{
			_fileName = theFileName;
		}

		/// <summary>
		/// имя файла с логом
		/// </summary>
		public String FileName
		{
			get { return _fileName; }
		}

		/// <summary>
		/// запись данных в лог
		/// </summary>
		/// <param name="theLoggerEventType"></param>
		/// <param name="theEvent"></param>
		/// <param name="theInfo"></param>
		public override void toLog(LoggerEventType theLoggerEventType, String theEvent, String theInfo)
		{
			base.toLog(theLoggerEventType, theEvent, theInfo);

			try
			{
				// Opens the file for each entry and appends one tab-separated line with the time,
				// type, version, user, event and info.
				using (StreamWriter w = File.AppendText(FileName))
				{
					// Date					
					w.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}",
							DateTime.Now,
							theLoggerEventType.ToString(),
							_applicationVersion,
							_userName,
							theEvent,
							theInfo
					);

					// Flush
					w.Flush();
					// Close file
					w.Close();
				}
			}
			catch
			{
			}
		}
	}

	public class MmOneInstance
	{
		private static Mutex _mutex = null;

		/// <summary>
		/// Запуск приложения без открытия второй копии
		/// </summary>
		/// <param name="theName">
		/// Имя процесса
		/// </param>
		/// <returns>
		/// Признак наличия другого процесса (true - найден)
		/// </returns>
		public static bool findPrevInstance(String theName)
		{
			Boolean notFound = false;

			// test exists
			try
			{
				// попытка доступа к уже созданному объекту
				Mutex foundMutex = Mutex.OpenExisting(theName);
				// Only checking that the mutex exists, so the handle is released straight away.
				foundMutex.Close();
			}
			catch (WaitHandleCannotBeOpenedException)
			{
				// объект не найден - процесс не запущен
				notFound = true;
			}
			catch (UnauthorizedAccessException)
			{
				// процесс найден, доступ запрещен
			}

			if (!notFound)
			{
				// event found
				return true;
			}
			else
			{
				// create and block; another copy that created it since the check counts as found
				bool createdNew;
				_mutex = new Mutex(false, theName, out createdNew);
				return !createdNew;
			}
		}

		/// <summary>
		/// Safe to call when no mutex was created.
		/// </summary>
		public static void stopInstance()
		{
			if (_mutex != null)
			{
				_mutex.Close();
			}
		}
	}
}
