/*
 * Gives a level a talk prompt that starts a rhythm round. Interacting freezes the player and
 * pausing, then runs a closing spotlight wipe; when the wipe ends it switches to a VSRGScene for
 * the configured song event and chart file, passing along the current level. The talking flag
 * keeps a second interaction from starting another routine while one runs.
 */
using Microsoft.Xna.Framework;
using Monocle;
using System.Collections;
using Celeste.Mod.Entities;
using Celeste.Mod.VSRGEngineHelper.Scenes;

namespace Celeste.Mod.VSRGEngineHelper.Entities;

[CustomEntity("VSRGEngineHelper/MapSelectEntry")]
public class MapSelectEntry : Entity
{
	private TalkComponent talk;
	private bool talking;
	private string songEvent;
	private string filePath;
	
	public MapSelectEntry(EntityData data, Vector2 offset)
		: base(data.Position + offset)
	{
		songEvent = data.Attr("songEvent", "event:/VSRGEngine/mononokes");
		AddTag(Tags.TransitionUpdate);
		filePath = data.Attr("filePath", "mononokes.bfly");
		AddTag(Tags.PauseUpdate);
		Add(talk = new TalkComponent(new Rectangle(-12, -8, 24, 8), new Vector2(0f, -24f), OnInteract));
		talk.PlayerMustBeFacing = false;
	}

	private void OnInteract(Player player)
	{
		if (!talking)
		{
			((Level)Scene).PauseLock = true;
			talking = true;
			
			Add(new Coroutine(InteractRoutine(player)));
		}
	}

	private IEnumerator InteractRoutine(Player player)
	{
		player.StateMachine.State = Player.StDummy;
		bool transitionDone = false;
		
		// The wipe focus point is in screen space, so the camera position is subtracted, then it
		// is moved 8 pixels above the player's position.
		SpotlightWipe.FocusPoint = player.Position - (Scene as Level).Camera.Position + new Vector2(0, -8f);
		new SpotlightWipe(Scene, wipeIn: false, () =>
			{
				Engine.Scene = new VSRGScene(Scene as Level, songEvent, filePath);
				transitionDone = true;
			});
		while (!transitionDone)
		{
			yield return null;
		}
		talking = false;
		((Level)Scene).PauseLock = false;
		
		player.StateMachine.State = Player.StNormal;
	}
}
