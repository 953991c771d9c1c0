/*
 * Checks that the module loads with a frame rate of 60 and that a room makes one MapSelectEntry
 * and a TaikoDrum from each of the two drum ids.
 */
using System.Linq;
using Celeste;
using Celeste.Mod.VSRGEngineHelper;
using Celeste.Mod.VSRGEngineHelper.Entities;
using Xunit;

namespace VSRGEngineHelper.Tests;

public class StartTests
{
	[Fact]
	public void ModuleLoadsAndRoomMakesEachEntityFromItsIds()
	{
		Level level = Host.Room(
			Host.Data("VSRGEngineHelper/MapSelectEntry", 160f, 120f),
			Host.Data("VSRGEngineHelper/TaikoDrum", 200f, 40f),
			Host.Data("FusionCollab2025/TaikoDrum", 240f, 40f));

		Assert.Equal(60, VSRGEngineHelperModule.Settings.FrameRate);
		Assert.Single(level.Entities.OfType<MapSelectEntry>());
		Assert.Equal(2, level.Entities.OfType<TaikoDrum>().Count());
	}
}
