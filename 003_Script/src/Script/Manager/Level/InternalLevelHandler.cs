/*
 * Once login succeeds, points this handler's level root at the internal "adventure" level folder,
 * replacing the root set by the base login step.
 */
using Script.Manager.Config;
using Script.Manager.Level.LevelLoader;

namespace Script.Manager.Level
{
	public class InternalLevelHandler : LevelHandlerBase
	{
		private const string DIRECTORY = "adventure";

		protected override void OnLoginSuccess()
		{
			base.OnLoginSuccess();
			_levelDirectoryRootPath = GameConfigData.GetInternalLevelPath(DIRECTORY);
		}
	}
}
