/*
 * Outcomes of getting a log: completed, cancelled, or a specific error.
 */
namespace DorviRen.Resources.Enums
{
	public enum GETLOGRETURNCODE
	{
		COMPLETED,
		ERROR,
		CANCELLED,
		EXTRACT_ERROR,
		NOT_DATA_AVAILABLE_ERROR,
		TIMEOUT_ERROR,
		SEND_ERROR,
		LOGGER_NOT_AVAILABLE
	}
}
