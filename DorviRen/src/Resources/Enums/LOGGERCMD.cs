/*
 * Logger commands, each carrying in its Description the text sent for it.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum LOGGERCMD
	{
		[Description("CMD*LOGGETSTATE \r\n")]
		GETCURRENTSTATUS,
		[Description("CMD*LOGGETINFO \r\n")]
		GETCURRENTLOGINFO,
		/// <summary>
		/// These SET texts end at '=' with no \r\n, unlike the complete commands, so a value has to
		/// follow.
		/// </summary>
		[Description("CMD*LOGSETDATE=")]
		SETCURRENTDATE,
		[Description("CMD*LOGSETTIME=")]
		SETCURRENTTIME,
		[Description("CMD*LOGSETINTERVAL=")]
		SETINTERVAL,
		[Description("CMD*LOGSETBOOK=")]
		SETENDLOGINDEX,
		[Description("CMD*LOGSTART \r\n")]
		START,
		[Description("CMD*LOGSTOP \r\n")]
		STOP,
		[Description("CMD*LOGCLEAR \r\n")]
		CLEAR,
		[Description("CMD*LOGGETDATA ALL \r\n")]
		GETALLLOGGEDDATASTART,
		[Description("CMD*LOGGETDATA STOP \r\n")]
		GETALLLOGGEDDATASTOP,
		/// <summary>
		/// Ends after a space with no line ending, unlike GETALLLOGGEDDATASTART, leaving room for
		/// an argument.
		/// </summary>
		[Description("CMD*LOGGETDATA ")]
		GETALLLOGGEDDATARESTART		
	}
}
