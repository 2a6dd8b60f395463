/*
 * Decides from the local clock whether a dealer is inside a given time window. isRightTime tests
 * the current minute against a start and end time. The two isTime methods return true only when
 * the dealer's off window does not contain now but its Bi or Rg window does. Every error is logged
 * and answered with false.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using log4net;
namespace DorroTo
{
	public class SessionAllocation
	{
		private ILog log = LogManager.GetLogger(typeof(SessionAllocation));

		public bool isTimeForBidirection(Dealer info)
		{
			try
			{	
				if(!isRightTime(info.OffTimeFrom, info.OffTimeTo))
				{
					if(isRightTime(info.BiTimeFrom, info.BiTimeTo))
					{
						return true;
					}
				}
			}
			catch(Exception ex)
			{
				log.Error("Error in method isTimeForBidirection:" + DateTime.Now + ex.Message + ex.StackTrace);
			}
			return false;
		}

		public bool isTimeForReportExtraction(Dealer info)
		{
			try
			{	
				if(!isRightTime(info.OffTimeFrom, info.OffTimeTo))
				{
					if(isRightTime(info.RgTimeFrom, info.RgTimeTo))
					{
						return true;
					}
				}
			}
			catch(Exception ex)
			{
				log.Error("Error in method isTimeForReportExtraction:", ex);
			}
			return false;
		}

		/// <summary>
		/// Seconds are dropped and both bounds count, so 09:00 to 17:00 matches at 09:00 and
		/// 17:00:59 but not at 17:01, and equal start and end match that one minute; an unparsable
		/// bound gives false, and a null one reads as 00:00.
		/// </summary>
		public bool isRightTime(string startTime, string endTime)
		{
			try
			{	
				TimeSpan timeNow = new TimeSpan();
				String timeNowStr = DateTime.Now.ToString("HH:mm");
				timeNow = DateTime.ParseExact(timeNowStr,"HH:mm",null).TimeOfDay;		
				
				TimeSpan startTimeSpan = new TimeSpan();
				TimeSpan endTimeSpan = new TimeSpan();

				String start = "";
				String end = "";

				start = Convert.ToDateTime(startTime).ToString("HH:mm");
				end = Convert.ToDateTime(endTime).ToString("HH:mm");

				startTimeSpan = DateTime.ParseExact(start,"HH:mm",null).TimeOfDay;
				endTimeSpan = DateTime.ParseExact(end,"HH:mm",null).TimeOfDay;
				
				if(startTimeSpan <= timeNow && endTimeSpan >= timeNow)
				{
					return true;
				}
				// A start later than the end is a window that runs past midnight, e.g. 22:00 to 06:00.
				if(startTimeSpan > endTimeSpan && (startTimeSpan <= timeNow || endTimeSpan >= timeNow))
				{
					return true;
				}
			}
			catch(Exception ex)
			{
				log.Error("Error in method isRightTime:" + DateTime.Now + ex.Message + ex.StackTrace);
			}
			return false;
		}

	}
}
