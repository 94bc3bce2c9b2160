/*
 * Stages of a background task: not started, running, then complete, canceled or failed.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate.Tasks
{
	internal enum BackgroundTaskState
	{
		NotStarted,
		InProgress,
		Complete,
		Canceled,
		Failed,
	}
}
