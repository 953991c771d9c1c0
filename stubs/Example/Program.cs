// The start: plays the host game's part (stand-in). Loads the module, gives the song event its length and builds one room.
using Celeste;
using Celeste.Mod.VSRGEngineHelper;
using Microsoft.Xna.Framework;
using Monocle;

Audio.EventLengths["event:/VSRGEngine/mononokes"] = 8000;
using Engine engine = new(new VSRGEngineHelperModule());
LevelData room = new() { Spawn = new Vector2(160f, 120f), HasCassetteBlocks = true };
room.Entities.Add(new EntityData { Name = "VSRGEngineHelper/MapSelectEntry", Position = room.Spawn });
room.Entities.Add(new EntityData { Name = "VSRGEngineHelper/TaikoDrum", Position = new Vector2(280f, 40f) });
Engine.Scene = new LevelLoader(new Session(room));
engine.Run();
