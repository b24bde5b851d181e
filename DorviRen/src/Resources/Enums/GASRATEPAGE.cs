/*
 * Four stages in order: start, initial reading, stop, completed.
 */
namespace DorviRen.Resources.Enums
{
	public enum GASRATEPAGE
	{
		START,
		INITIALREADING,
		STOP,
		COMPLETED
	}
}
